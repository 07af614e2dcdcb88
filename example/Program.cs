using System;
using KNmBeconBD;
using Microsoft.VisualBasic;

namespace Example
{
    /// <summary>
    /// Plays the desktop client: Set_Appserver, ProgramLogin, the server's time and a statement.
    /// Usage: HOST PORT USER PASSWORD [STATEMENT]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // Created by its ProgId, as the desktop client creates it.
            using (var becon = (KNmBecon)Interaction.CreateObject("KNmBeconBD.KNmBecon"))
            {
                becon.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int result = becon.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: {0} {1} {2}", result, error, Show(dataOut));
                if (result != 0) return;
                Console.WriteLine("BuscarFechaServidor: {0}", becon.BuscarFechaServidor());
                if (args.Length > 4)
                {
                    result = becon.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
                    Console.WriteLine("EjecutarSQL: {0} {1} {2}", result, error, Show(dataOut));
                }
            }
        }

        static string Show(object data)
        {
            var array = data as object[];
            return array == null ? Convert.ToString(data) : "{" + string.Join(", ", array) + "}";
        }
    }
}
