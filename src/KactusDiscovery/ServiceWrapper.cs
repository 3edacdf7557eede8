using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of the contract T to the application server at net.tcp://host:port/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; }

        public ServiceWrapper(String host, String port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
