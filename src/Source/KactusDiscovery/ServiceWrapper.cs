using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF hacia el servicio del servidor de aplicaciones (servidor es host:puerto)
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string servidor, string servicio)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
