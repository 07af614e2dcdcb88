using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the session channel to the application server: valueA is its host name, valueB its
    /// TCP port. The contract requires a session, so the channel goes over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            var factory = new ChannelFactory<T>(binding, address);
            KnownTypesBehavior.AddTo(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }
}
