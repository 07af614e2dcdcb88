using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;

// The tests swap Console.Out to read what the stand-in prints, and close their hosts.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmBeconBD.Tests
{
    /// <summary>
    /// Each test gets its own stand-in application server on a free loopback port and a KNmBecon
    /// created by its ProgId and connected to it, as the desktop client makes one.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        protected readonly int Port;
        /// <summary>A data provider of this test's own.</summary>
        protected readonly string ProviderName;
        protected static readonly object[] RowA = { "k1", "a" }, RowB = { "k2", "b" };
        protected ServiceHost Host;
        protected readonly KNmBecon Becon = (KNmBecon)Microsoft.VisualBasic.Interaction.CreateObject("KNmBeconBD.KNmBecon");

        protected ServerTest()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            ProviderName = "dsp" + Port;
            listener.Stop();
            Host = AppServer.Program.Open(Port);
            Becon.Set_Appserver("localhost", Port.ToString());
        }

        protected object[] Login()
        {
            object data;
            string error;
            Assert.Equal(0, Becon.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
            return (object[])data;
        }

        /// <summary>Cuts every session, as a server restart does.</summary>
        protected void RestartHost()
        {
            Host.Close();
            Host = AppServer.Program.Open(Port);
        }

        protected void StoreRows(params object[] rows)
        {
            int errors;
            object owner = null;
            Becon.AS_ApplyUpdates(ProviderName, rows, 0, out errors, ref owner);
        }

        public void Dispose()
        {
            Becon.Dispose();
            Host.Close();
        }
    }
}
