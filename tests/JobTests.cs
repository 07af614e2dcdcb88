using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmBeconBD.Tests
{
    /// <summary>One test for each job in JOBS.md; reconnect and errors are in RuleTests.</summary>
    public class JobTests : ServerTest
    {
        /// <summary>
        /// Redirects Console.Out to a StringWriter while the call runs. The finally restores the
        /// saved writer even if the call throws, so a failing test cannot leave later output
        /// redirected.
        /// </summary>
        string Printed(Action call)
        {
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { call(); } finally { Console.SetOut(saved); }
            return output.ToString();
        }

        [Fact]
        public void Set_Appserver_makes_the_channel_that_later_calls_use()
        {
            var first = Login();
            // Reads KNmBecon's private field "com" by reflection to keep hold of the current
            // channel before Set_Appserver replaces it.
            var replaced = (ICommunicationObject)typeof(KNmBecon).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Becon);
            Becon.Set_Appserver("localhost", Port.ToString());
            // The second element of ProgramLogin's data is the server's session id, so two
            // different ids show that the second login went over a new session.
            Assert.NotEqual(first[1], Login()[1]);
            Assert.Equal(CommunicationState.Closed, replaced.State);
        }

        [Fact]
        public void ProgramLogin_opens_a_session()
        {
            object data;
            string error;
            Assert.Equal(0, Becon.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            Assert.Equal("ana", ((object[])data)[0]);
            Assert.NotEmpty((string)((object[])data)[1]);
            Assert.Equal("", error);
        }

        [Fact]
        public void Generic_gives_a_result_and_data()
        {
            Login();
            object data;
            Assert.Equal(2, Becon.Generic(new object[] { "a", 2 }, out data));
            Assert.Equal(new object[] { "a", 2 }, data);
        }

        [Fact]
        public void BuscarFechaServidor_gives_the_server_time()
        {
            Login();
            // A one-minute margin either side absorbs the time the call takes, since the server
            // shares this machine's clock.
            Assert.InRange(Becon.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            Login();
            // The user name in the printed line comes from the session opened by Login, so "ana"
            // shows that the call ran in that session.
            Assert.Contains("ana: exits of program NM001 recorded", Printed(() => Becon.ActualizarSalidas("NM001")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_gives_one_path_per_program()
        {
            Login();
            object paths;
            Becon.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "u1", out paths);
            // Each path is built as type/user/program?params, for example "A" + "/" + "u1" + "/" +
            // "NM001" + "?" + "p=1".
            Assert.Equal(new object[] { "A/u1/NM001?p=1", "A/u1/NM002?p=1" }, paths);
        }

        [Fact]
        public void GenerarRMT_gives_a_result()
        {
            Login();
            Assert.Equal(3, Becon.GenerarRMT(new object[] { 10, 11, 12 }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_server()
        {
            Login();
            Assert.Contains("ana: company 01", Printed(() => Becon.AsignaEmpresa(new object[] { "01" })));
        }

        [Fact]
        public void EjecutarSQL_gives_result_data_and_error_text()
        {
            Login();
            object data;
            string error;
            Assert.Equal(0, Becon.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetProviderNames_names_the_providers()
        {
            Login();
            StoreRows(RowA, RowB);
            // Only providers that hold at least one row are listed, which is why the rows are
            // stored first.
            Assert.Contains(ProviderName, ((string)Becon.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetRecords_gives_the_records_and_their_count()
        {
            Login();
            StoreRows(RowA, RowB);
            int count;
            object parameters = new object[] { "k2" }, owner = null;
            // A count of -1 takes every match. The first parameter "k2" keeps only rows whose
            // first element is "k2", so only RowB comes back and the count is 1.
            var records = Becon.AS_GetRecords(ProviderName, -1, out count, 0, "SELECT", ref parameters, ref owner);
            Assert.Equal(new object[] { RowB }, records);
            Assert.Equal(1, count);
        }

        [Fact]
        public void AS_ApplyUpdates_stores_the_delta_and_gives_DBNull_for_no_result()
        {
            Login();
            int errors, count;
            object owner = null, parameters = DBNull.Value;
            Assert.Equal(DBNull.Value, Becon.AS_ApplyUpdates(ProviderName, new object[] { RowA, RowB }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // Passing DBNull as the parameters sets no key filter, so both stored rows count and
            // the count is 2.
            Becon.AS_GetRecords(ProviderName, -1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(2, count);
        }

        [Fact]
        public void AS_Execute_keeps_the_params_that_AS_GetParams_gives()
        {
            Login();
            object parameters = new object[] { "x", 1 }, owner = null;
            Becon.AS_Execute(ProviderName, "UPDATE", ref parameters, ref owner);
            // AS_Execute stores the parameters under the provider name, and AS_GetParams returns
            // that stored value.
            Assert.Equal(new object[] { "x", 1 }, Becon.AS_GetParams(ProviderName, ref owner));
        }

        [Fact]
        public void AS_RowRequest_gives_the_row()
        {
            Login();
            StoreRows(RowA, RowB);
            object owner = null;
            // The row sent holds only the key, which is matched against the first element of each
            // stored row.
            Assert.Equal(RowB, Becon.AS_RowRequest(ProviderName, new object[] { "k2" }, 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest_gives_the_data()
        {
            Login();
            Assert.Equal(new object[] { "q", 1 }, Becon.AS_DataRequest(ProviderName, new object[] { "q", 1 }));
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            Login();
            Becon.Dispose();
            // After Dispose the failure comes back as a COMException whose message names
            // ObjectDisposedException.
            var error = Assert.Throws<COMException>(() => Becon.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", error.Message);
        }
    }
}
