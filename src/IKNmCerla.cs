using System;
using System.Runtime.InteropServices;

namespace KNmCerlaBD
{
    /// <summary>
    /// The COM-facing contract for the non-AS_ members. Its members return values and out
    /// parameters to the COM caller as object or string.
    /// </summary>
    [ComVisible(true), Guid("7C156ABE-8338-42E4-AF3A-4C4CA5250EB0")]
    public interface IKNmCerla
    {

        /// <summary>
        /// Must be called first. The application server's host and port are passed through
        /// unchanged to ServiceWrapper to build the channel.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
