using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF hacia el servicio valueB del servidor de aplicaciones valueA (host:puerto)
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
