// Stand-in for the application server: hosts the project's own IKNmDssinWCF contract over
// net.tcp, one session a client channel, with in-memory provider tables. Run with Mono:
// mono KNmDssinServer.exe [port]
namespace KNmDssinServer
{
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmDssinBD.ServiceReference;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, Namespace = "http://kactus")]
public class Servicio : IKNmDssinWCF
{
    // Provider tables, shared by all sessions.
    static readonly Dictionary<string, List<string>> Tablas = new Dictionary<string, List<string>>();
    string usuario;

    void Entrar(string operacion)
    {
        Console.WriteLine(operacion);
        if (usuario == null)
            throw new FaultException("Sesion sin login: " + operacion);
    }

    static string Texto(object[] datos) => datos == null ? "" : string.Join("|", datos);

    static List<string> Tabla(string proveedor)
    {
        if (!Tablas.TryGetValue(proveedor, out var filas))
            Tablas[proveedor] = filas = new List<string>();
        return filas;
    }

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        Console.WriteLine("ProgramLogin");
        var usr = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
        pDataOUT = new object[] { usr };
        pStError = "";
        if (usr == "")
        {
            pStError = "Usuario vacio";
            return 1;
        }
        usuario = usr;
        return 0;
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        Entrar("AS_ApplyUpdates");
        lock (Tablas) Tabla(ProviderName).Add(Convert.ToString(Delta));
        ErrorCount = 0;
        return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
        Entrar("AS_GetRecords");
        lock (Tablas)
        {
            var filas = Tabla(ProviderName);
            var salida = Count == -1 ? filas : filas.Take(Count).ToList();
            RecsOut = salida.Count;
            OwnerData = CommandText + "|" + Texto(Params);
            return string.Join("\n", salida);
        }
    }

    public object AS_DataRequest(string ProviderName, object[] Data)
    {
        Entrar("AS_DataRequest");
        return ProviderName + ":" + Texto(Data);
    }

    public object AS_GetProviderNames()
    {
        Entrar("AS_GetProviderNames");
        lock (Tablas) return string.Join("\n", Tablas.Keys.OrderBy(k => k));
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        Entrar("AS_GetParams");
        OwnerData = ProviderName;
        lock (Tablas) return Tabla(ProviderName).Count;
    }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
        Entrar("AS_RowRequest");
        OwnerData = RequestType;
        return ProviderName + ":" + Row;
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        Entrar("AS_Execute");
        OwnerData = ProviderName + ":" + CommandText + ":" + Params;
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
        Entrar("Generic");
        pDataOUT = pDataIN.Reverse().ToArray();
        return pDataIN.Length;
    }

    public DateTime BuscarFechaServidor()
    {
        Entrar("BuscarFechaServidor");
        return DateTime.Now;
    }

    public void ActualizarSalidas(string pStCodProg)
    {
        Entrar("ActualizarSalidas " + pStCodProg);
    }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
        Entrar("BuscarPathProgramaArreglo");
        pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
    }

    public int GenerarRMT(object[] pDataIN)
    {
        Entrar("GenerarRMT");
        return pDataIN.Length;
    }

    public void AsignaEmpresa(object[] pDataIN)
    {
        Entrar("AsignaEmpresa " + Texto(pDataIN));
    }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        Entrar("EjecutarSQL");
        pDataOUT = pDataIN.Select(d => (object)Convert.ToString(d).ToUpperInvariant()).ToArray();
        pStError = "";
        return pDataOUT.Length;
    }
}

// Mono's fault replies lack RelatesTo, so a .NET client never matches them; this sets it.
class ManejadorFallas : IErrorHandler, IServiceBehavior
{
    public bool HandleError(Exception error) => true;

    public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
    {
        var falla = MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message));
        fault = Message.CreateMessage(version, falla, "http://www.w3.org/2005/08/addressing/soap/fault");
        fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
    }

    public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
    {
        foreach (ChannelDispatcher despachador in host.ChannelDispatchers)
            despachador.ErrorHandlers.Add(this);
    }

    public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

    public void Validate(ServiceDescription description, ServiceHostBase host) { }
}

static class Program
{
    static void Main(string[] args)
    {
        var puerto = args.Length > 0 ? args[0] : "8090";
        var host = new ServiceHost(typeof(Servicio));
        host.AddServiceEndpoint(typeof(IKNmDssinWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/KNmDssin");
        host.Description.Behaviors.Add(new ManejadorFallas());
        host.Open();
        Console.WriteLine("KNmDssinServer abierto en net.tcp://127.0.0.1:" + puerto + "/KNmDssin");
        Thread.Sleep(Timeout.Infinite);
    }
}
}
