using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a WCF client channel of contract T on the payroll app server at
    // net.tcp://server:port/T (the contract requires sessions, hence net.tcp).
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            // The binding has no security, and the host's binding must match it or the channel
            // fails.
            var binding = new NetTcpBinding(SecurityMode.None);
            // The path is the contract's simple type name, so the host must listen under that same
            // name.
            var address = new EndpointAddress($"net.tcp://{server}:{port}/{typeof(T).Name}");
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }

        public T Channel { get; }
    }
}
