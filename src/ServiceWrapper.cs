using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal de sesión hacia el servidor de aplicaciones: net.tcp://valueA:valueB/ seguido del
    /// nombre del contrato. valueA es el nombre del servidor y valueB su puerto.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
