// Part of the stand-in application server (see Program.cs): one instance per session, answers
// computed from what it is sent. It runs no SQL; the data providers keep their rows in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmBeconBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmBeconWCF
    {
        static readonly Dictionary<string, List<object[]>> Rows = new Dictionary<string, List<object[]>>();
        static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();

        string user;
        object[] company;

        void RequireLogin()
        {
            if (user == null) throw new FaultException("No session is open: log in with ProgramLogin first");
        }

        static List<object[]> RowsOf(string providerName)
        {
            List<object[]> rows;
            if (!Rows.TryGetValue(providerName, out rows)) Rows[providerName] = rows = new List<object[]>();
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var name = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            var password = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (name == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "User and password are required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("{0}: exits of program {1} recorded", user, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            Console.WriteLine("{0}: RMT for orders {1}", user, string.Join(", ", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN;
            Console.WriteLine("{0}: company {1}", user, string.Join(", ", company));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            var statement = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "The statement is empty";
                return 1;
            }
            pDataOUT = new object[] { statement };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (Rows) RowsOf(ProviderName).AddRange(((object[])Delta).Cast<object[]>());
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            var key = Params.Length > 0 ? Params[0] : null;
            object[] found;
            lock (Rows) found = RowsOf(ProviderName).Where(r => key == null || "".Equals(key) || key.Equals(r[0]))
                .Take(Count == -1 ? int.MaxValue : Count).ToArray<object>();
            RecsOut = found.Length;
            return found;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (Rows) return string.Join(",", Rows.Where(p => p.Value.Count > 0).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            object stored;
            lock (Rows) return ProviderParams.TryGetValue(ProviderName, out stored) ? stored : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            var key = ((object[])Row)[0];
            lock (Rows) return RowsOf(ProviderName).FirstOrDefault(r => key.Equals(r[0]));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            lock (Rows) ProviderParams[ProviderName] = Params;
        }
    }
}
