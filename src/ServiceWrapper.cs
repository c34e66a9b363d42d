using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server: valueA is its host name and valueB its
    /// TCP port. The contract requires a session, hence NetTcpBinding; no security, since there are
    /// no Windows credentials to send.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly string valueA;
        private readonly string valueB;

        public ServiceWrapper(string valueA, string valueB)
        {
            this.valueA = valueA;
            this.valueB = valueB;
        }

        public T Channel
        {
            get
            {
                return new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name)).CreateChannel();
            }
        }
    }
}
