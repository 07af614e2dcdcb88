using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the session channel to the application server at the given host and TCP port. The
    /// contract requires a session, so the channel goes over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            var factory = new ChannelFactory<T>(binding, address);
            KnownTypesBehavior.AddTo(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }
}
