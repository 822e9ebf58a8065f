namespace KNmDssinBD
{
using Midas;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

/// <summary>
/// COM-visible interface for the operations that IAppServer does not cover. Clients are bound to
/// this Guid and to the member order, so new members should be added at the end.
/// </summary>
[ComVisible(true), Guid("7A80EFE0-D34D-4A33-8FE7-12EDA42F560A")]
public interface IKNmDssin
{
    /// <summary>
    /// The server's host:port and the service path go unchanged to the service wrapper that builds
    /// the channel; they are also kept for reconnects.
    /// </summary>
    void Set_Appserver(string pStServidor, string pStServicio);
    #region [D] ProgramLogin
    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError); 
    #endregion 
 
    #region [D] Generic
    int Generic(object pDataIN, out object pDataOUT);
    #endregion

    #region [D] BuscarFechaServidor
    System.DateTime BuscarFechaServidor();
    #endregion

    #region [D] ActualizarSalidas
    void ActualizarSalidas(string pStCodProg);
    #endregion

    #region [D] BuscarPathProgramaArreglo
    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
    #endregion

    #region [D] GenerarRMT
    int GenerarRMT(object pDataIN);
    #endregion

    #region [D] AsignaEmpresa
    void AsignaEmpresa(object pDataIN);
    #endregion

    #region [D] EjecutarSQL
    int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    #endregion
}
}
