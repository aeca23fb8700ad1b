using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal de sesión hacia el servidor de aplicaciones: net.tcp://servidor:puerto/ seguido del
    /// nombre del contrato.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var address = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
