/*
 * Checks what KNmBecon does around its calls: a refused login, a lost connection, the reconnect
 * that follows RestartHost, service faults, and how arguments are converted. RestartHost opens a
 * new host on the same port, and its sessions have no logged-in user. A call that succeeds after
 * the restart therefore shows that KNmBecon opened a new channel and replayed ProgramLogin.
 * EjecutarSQL, AS_GetRecords and AS_ApplyUpdates are expected to do that. Generic and
 * BuscarFechaServidor are expected to throw with the Inactivity text, and AS_Execute is expected
 * to throw without a retry.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmBeconBD.Tests
{
    /// <summary>The login, reconnect, error and argument rules that the jobs rest on.</summary>
    public class RuleTests : ServerTest
    {
        /// <summary>
        /// The text that the COMException must contain when a method does not reconnect after the
        /// connection is lost.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void Login_refused_gives_1_and_the_server_text()
        {
            object data;
            string error;
            Assert.Equal(1, Becon.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void Login_on_a_lost_connection_gives_0_and_the_text_without_throwing()
        {
            Login();
            // The host is closed and not reopened, yet the login must still return 0, with 0 as
            // its data and the failure described in the error text instead of thrown.
            Host.Close();
            object data;
            string error;
            Assert.Equal(0, Becon.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Reconnect_replays_the_login_for_EjecutarSQL()
        {
            Login();
            RestartHost();
            object data;
            string error;
            Assert.Equal(0, Becon.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1" }, data);
        }

        [Fact]
        public void Reconnect_replays_the_login_for_AS_GetRecords()
        {
            Login();
            RestartHost();
            int count;
            object parameters = "", owner = null;
            // This provider name holds no rows, so after the replayed login the result is an empty
            // array.
            Assert.Empty((object[])Becon.AS_GetRecords("empty" + Port, -1, out count, 0, "", ref parameters, ref owner));
        }

        [Fact]
        public void Reconnect_replays_the_login_for_AS_ApplyUpdates()
        {
            Login();
            RestartHost();
            int errors;
            object owner = null;
            Assert.Equal(DBNull.Value, Becon.AS_ApplyUpdates(ProviderName, new object[0], 0, out errors, ref owner));
        }

        [Fact]
        public void Lost_connection_in_Generic_asks_to_log_in_again()
        {
            Login();
            RestartHost();
            object data;
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => Becon.Generic(new object[0], out data)).Message);
        }

        [Fact]
        public void Lost_connection_in_BuscarFechaServidor_asks_to_log_in_again()
        {
            Login();
            RestartHost();
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => Becon.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Lost_connection_in_AS_Execute_is_not_retried()
        {
            Login();
            RestartHost();
            object parameters = "", owner = null;
            Assert.Throws<COMException>(() => Becon.AS_Execute(ProviderName, "", ref parameters, ref owner));
        }

        [Fact]
        public void Service_fault_comes_back_as_COMException_without_reconnect()
        {
            object data;
            string error;
            var fault = Assert.Throws<COMException>(() => Becon.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal("No session is open: log in with ProgramLogin first", fault.Message);
        }

        [Fact]
        public void AS_GetRecords_sends_a_scalar_or_null_Params_as_an_array_and_hands_back_empty()
        {
            Login();
            StoreRows(RowA, RowB);
            int count;
            object owner = null, scalar = "k1", none = DBNull.Value;
            // The scalar "k1" goes out as a one-element array, which keeps only RowA. The ref
            // argument comes back as "".
            Becon.AS_GetRecords(ProviderName, -1, out count, 0, null, ref scalar, ref owner);
            Assert.Equal(1, count);
            Assert.Equal("", scalar);
            // DBNull goes out as empty, which sets no key filter, so both rows match. This
            // argument also comes back as "".
            Becon.AS_GetRecords(ProviderName, -1, out count, 0, null, ref none, ref owner);
            Assert.Equal(2, count);
            Assert.Equal("", none);
        }

        [Fact]
        public void AS_DataRequest_sends_null_as_empty_and_rejects_a_non_array()
        {
            Login();
            Assert.Equal(new object[] { "" }, Becon.AS_DataRequest(ProviderName, DBNull.Value));
            Assert.Throws<InvalidCastException>(() => Becon.AS_DataRequest(ProviderName, "x"));
        }
    }
}
