namespace KactusDiscovery
{
using System.ServiceModel;

#region [C] ServiceWrapper

/// <summary>
/// Builds the session channel to the application server. pStServidor is the server's host:port and
/// pStServicio the service path; the contract requires a session, which net.tcp gives.
/// </summary>
public class ServiceWrapper<T>
{
    public T Channel { get; private set; }

    public ServiceWrapper(string pStServidor, string pStServicio)
    {
        var binding = new NetTcpBinding(SecurityMode.None);
        var factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
        Channel = factory.CreateChannel();
    }
}

#endregion
}
