// Plain stand-in for the application server, a separate program that can't be had here: it hosts
// the IKNmBeconWCF contract so that KNmBecon's calls have a session to reach.
using System;
using System.ServiceModel;
using System.Threading;
using KNmBeconBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Hosts the service on net.tcp://localhost:{port}/IKNmBeconWCF. Closing the returned host
        /// cuts every session; the tests do that to make KNmBecon reconnect.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppService));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmBeconWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmBeconWCF");
            KactusDiscovery.KnownTypesBehavior.AddTo(endpoint.Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
