/*
 * Exposes a COM-creatable object that forwards each call to a WCF service channel and turns WCF
 * failures into COMException for COM callers. Set_Appserver builds the channel and stores the host
 * and path. ProgramLogin stores its login input. With these stored values, InicializaServer can
 * rebuild the channel and log in again when some methods hit a lost connection or timeout. Variant
 * inputs that arrive as DBNull or as a single value are reshaped into the object arrays the
 * service contract expects. Which methods retry, which only reconnect and which just report
 * differs from method to method.
 */
namespace KNmDssinBD
{
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Description;
using KactusDiscovery;

#region [C] KNmDssin

/// <summary>
/// AutoDual makes COM generate a dual class interface, so both early-bound and late-bound clients
/// reach every public member, including the AS_ methods that IKNmDssin does not declare; the fixed
/// Guid and ProgId keep registration stable.
/// </summary>
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDual)]
[Guid("6EBF84FE-7607-426C-ACB4-470D8B79CE8E")]
[ProgId("KNmDssinBD.KNmDssin")]
public class KNmDssin : KNmDssinBD.IKNmDssin, Midas.IAppServer, IDisposable
{
    /// <summary>
    /// Proxy for the service session; null until Set_Appserver runs, and replaced by every
    /// reconnect. Each use goes through this field rather than a cached copy, so retries after
    /// InicializaServer reach the new channel.
    /// </summary>
    private KNmDssinBD.ServiceReference.IKNmDssinWCF com;

    /// <summary>
    /// g_data_in is the last input given to ProgramLogin and is replayed on reconnect; g_data_out
    /// only receives the output of that replay and is overwritten each time.
    /// </summary>
    private object g_data_in,g_data_out;
    /// <summary>
    /// g_Servidor and g_Servicio keep the last Set_Appserver arguments for reconnects; g_Txterror
    /// receives the error text of a replayed login.
    /// </summary>
    private string g_Txterror, g_Servidor, g_Servicio;
    /// <summary>
    /// Appended after the exception type name for timeouts and lost connections, so the user sees
    /// this text instead of the WCF detail; some methods insert two spaces between the two parts
    /// and others join them directly.
    /// </summary>
    private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    /// <summary>
    /// COM activation needs a public parameterless constructor; no channel exists until
    /// Set_Appserver is called.
    /// </summary>
    public KNmDssin()
    {
    }


    /// <summary>
    /// Reconnects by building a fresh channel and logging in again with the stored input, because
    /// the contract requires a session and a new channel starts a new one. It relies on
    /// Set_Appserver and ProgramLogin having stored their arguments first.
    /// </summary>
    private void InicializaServer()
    {
        Set_Appserver(g_Servidor, g_Servicio);
        // Only a return of 1 is raised as an error here; any other value, including the 0 that
        // ProgramLogin returns when the connection or a timeout fails, lets the caller go on to
        // its retry.
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        {
            throw new COMException(g_Txterror);
        }
    }

    #region [D] Set_Appserver
    /// <summary>
    /// Must be called before any other member. Calling it again aborts the previous channel and
    /// replaces it.
    /// </summary>
    public  void Set_Appserver(string pStServidor, string pStServicio)
    {
        g_Servidor = pStServidor;
        g_Servicio = pStServicio;
        // Abort ends the old channel at once without a close handshake, and unlike Close it does
        // not throw on a faulted channel.
        if (com != null)
        {
            ((IClientChannel)com).Abort();
        }
        com = new ServiceWrapper<KNmDssinBD.ServiceReference.IKNmDssinWCF>(pStServidor, pStServicio).Channel;       
       
    }
    #endregion

    private void OnChannelFaulted(object sender, EventArgs e)
    {
    }

    #region [D] IDisposable Support

    public void Dispose()
    {
        // Cleaning up the ICommunicationObject.
        if (com != null)
        {
            // Close on a faulted channel throws, so a faulted channel is aborted directly.
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
                ((IClientChannel)com).Abort();
            }

            else
            {
                try
                {
                    ((IClientChannel)com).Close();
                }
                catch (Exception)
                {
                    // A close that fails still has to release the channel.
                    ((IClientChannel)com).Abort();
                    // The original close failure still reaches the caller after the channel has
                    // been aborted.
                    throw;
                }
            }
        }

    }

    #endregion
    #region [D] AS_ApplyUpdates

    /// <summary>
    /// A lost connection triggers one reconnect and one retry. An exception from the retry is not
    /// converted and reaches the caller as it is. After a timeout the server may already have
    /// applied the delta, so it reconnects but does not resend it.
    /// </summary>
    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        object resultado;
        try
        {
            resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            // A null result becomes DBNull so the COM variant arrives as Null rather than Empty.
            if (resultado == null)
            {
                return System.DBNull.Value;
            }
            return resultado;
        }

        catch (FaultException ex)
        {
            // FaultException derives from CommunicationException, so this catch must come first;
            // otherwise server-side faults would trigger a reconnect and a resend. The fault
            // message is passed through without a type prefix.
            throw new COMException(ex.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();
            resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            if (resultado == null)
            {
                return System.DBNull.Value;
            }
            return resultado;
        }
        catch (TimeoutException ex)
        {
            InicializaServer();
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }

    #endregion

    #region [D] AS_GetRecords
    /// <summary>
    /// Unlike AS_ApplyUpdates, this read is re-sent after a timeout as well as after a lost
    /// connection, each time following one reconnect.
    /// </summary>
    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
    {
        //Parametros por defecto
        if (CommandText == null)
        {
            // A null CommandText is sent as an empty string.
            CommandText = "";
        }

        // Params is normalised to an object array: DBNull becomes a one-element array holding an
        // empty string, a scalar such as 5 becomes {5}, and an existing object array is passed as
        // it is.
        if (Params is System.DBNull)
        {
            Params = "";
        }

        object[] m_Params;
        if (Params is System.Object[])
        {
            m_Params = (object[])Params;
        }
        else
        {
            m_Params = new object[1];
            m_Params[0] = Params;
        }

        object resultado;
        try
        {


            // Values the server writes back into m_Params are not copied back; after a successful
            // call the caller's Params is always an empty string, while OwnerData is returned
            // directly by ref.
            resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Params, ref OwnerData);
            Params = "";
            return resultado;
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();
            resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Params, ref OwnerData);
            Params = "";
            return resultado;
        }
        catch (TimeoutException)
        {
            InicializaServer();
            resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref m_Params, ref OwnerData);
            Params = "";
            return resultado;

        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] AS_DataRequest
    /// <summary>
    /// Any Data that is not DBNull must be an object array. The cast runs before the try, so other
    /// input surfaces as an InvalidCastException rather than a COMException.
    /// </summary>
    public object AS_DataRequest(string ProviderName, object Data)
    {
        object[] inar;

        if (!(Data is System.DBNull))
        {
            inar = (object[])Data;
        }
        else
        {
            inar = new object[1];
            // DBNull is sent as a one-element array holding an empty string.
            inar[0] = "";
        }

        try
        {
            // A lost connection gets one reconnect and one retry; a timeout is only reported and
            // neither reconnects nor retries. AS_GetProviderNames, AS_GetParams and AS_RowRequest
            // follow the same pattern.
            return com.AS_DataRequest(ProviderName, inar);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException)
        {
            InicializaServer();
            return com.AS_DataRequest(ProviderName, inar);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] AS_GetProviderNames
    public object AS_GetProviderNames()
    {
        try
        {
            return com.AS_GetProviderNames();
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException)
        {
            InicializaServer();
            return com.AS_GetProviderNames();
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] AS_GetParams
    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        try
        {
            return com.AS_GetParams(ProviderName, ref OwnerData);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException)
        {
            InicializaServer();
            return com.AS_GetParams(ProviderName, ref OwnerData);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] AS_RowRequest
    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
        try
        {
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException)
        {
            InicializaServer();
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] AS_Execute
    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        try
        {
            // AS_Execute never reconnects; a lost connection is reported with the WCF message
            // alone, without the inactivity text.
            com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] ProgramLogin
    public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
    {
        try
        {
            // The input is stored before the call, so whatever was passed last, even if the login
            // fails, is what InicializaServer replays.
            g_data_in = p_data_in;
            // The cast sits inside the try, so non-array input ends in the generic catch and
            // becomes a COMException.
            object[] v_p_data_in = (object[])p_data_in;
            object[] v_p_data_out;
            int flag = this.com.ProgramLogin(v_p_data_in, out v_p_data_out, out p_txtError);
            p_data_out = v_p_data_out;
            return flag;
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }

        catch (CommunicationException ex)
        {
            // Connection and timeout failures are reported through the return value 0 and
            // p_txtError instead of throwing; p_data_out is then a boxed 0, not an array.
            p_data_out = 0;
            p_txtError = ex.Message;
            return 0;
        }
        catch (TimeoutException ex)
        {
            p_data_out = 0;
            p_txtError = ex.Message;
            return 0;
        }
        catch (Exception ex)
        {
            throw new COMException(ex.Message);
       }
    }
    #endregion

    #region [D] Generic
    public int Generic(object pDataIN, out object pDataOUT)
    {
        object[] lpDataIN;

        // DBNull becomes {""} and anything else must be an object array; this cast runs outside
        // the try.
        if (pDataIN is System.DBNull)
        {
            lpDataIN = new object[1];
            lpDataIN[0] = "";
        }
        else
        {
            lpDataIN = (object[])pDataIN;
        }
        try
        {
            object[] arrRespuesta;
            int res = com.Generic(lpDataIN, out arrRespuesta);
            pDataOUT = arrRespuesta;
            return res;

        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            // Generic never reconnects: a lost connection and a timeout both produce the type name
            // followed by Message, with no separator.
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
    }
    #endregion

    #region [D] BuscarFechaServidor
    public System.DateTime BuscarFechaServidor()
    {
        try
        {
            // Like ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa,
            // this call has no reconnect or retry; every failure is converted, with two spaces
            // between the type name and the text.
            return com.BuscarFechaServidor();
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }
    #endregion

    #region [D] ActualizarSalidas
    public void ActualizarSalidas(string pStCodProg)
    {
        try
        {
            com.ActualizarSalidas(pStCodProg);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }
    #endregion

    #region [D] BuscarPathProgramaArreglo
    public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
    {
        try
        {
            // Casting inside the try means non-array input is reported as a COMException carrying
            // the InvalidCastException type name.
            object[] lpArrPrograma = (object[])pArrPrograma;
            object[] pArrRespuesta;
            com.BuscarPathProgramaArreglo(lpArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrRespuesta);
            pDataOUT = pArrRespuesta;
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }
    #endregion

    #region [D] GenerarRMT
    public int GenerarRMT(object pDataIN)
    {
        try
        {
            object[] lpDataIN = (object[])pDataIN;
            return com.GenerarRMT(lpDataIN);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }

    #endregion

    #region [D] AsignaEmpresa
    public void AsignaEmpresa(object pDataIN)
    {
        try
        {
            object[] lpDataIN = (object[])pDataIN;
            com.AsignaEmpresa(lpDataIN);
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (TimeoutException ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }
    #endregion

    #region [D] EjecutarSQL
    /// <summary>
    /// Like AS_ApplyUpdates, this reconnects once and retries on a lost connection, and after a
    /// timeout reconnects without running the statement again. An exception from the retry is not
    /// converted to a COMException.
    /// </summary>
    public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
    {
        try
        {
            // The cast happens inside the try, so an invalid input is converted by the generic
            // catch before any server call.
            object[] lpDataIN = (object[])pDataIN;
            object[] lpDataOUT;
            int lpResultado = this.com.EjecutarSQL(lpDataIN, out lpDataOUT, out pStError);
            pDataOUT = lpDataOUT;
            return lpResultado;
        }
        catch (FaultException ex)
        {
            throw new COMException(ex.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            // lpDataIN is scoped to the try block, so the retry has to cast pDataIN again.
            object[] lpDataIN = (object[])pDataIN;
            object[] lpDataOUT;
            int lpResultado = this.com.EjecutarSQL(lpDataIN, out lpDataOUT, out pStError);
            pDataOUT = lpDataOUT;
            return lpResultado;

        }
        catch (TimeoutException ex)
        {
            // The reconnect restores a session for later calls, while the exception still tells
            // the caller that this statement's outcome is unknown.
            InicializaServer();
            throw new COMException(ex.GetType().FullName + "  " + this.Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
        }
    }
    #endregion
}// ****** Fin de Clase KNmDssinBD ******

#endregion

}
