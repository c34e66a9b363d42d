using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server from its host name and TCP port. The
    /// contract requires a session, hence NetTcpBinding; no security, since there are no Windows
    /// credentials to send.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly string host;
        private readonly string port;

        public ServiceWrapper(string host, string port)
        {
            this.host = host;
            this.port = port;
        }

        public T Channel
        {
            get
            {
                return new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name)).CreateChannel();
            }
        }
    }
}
