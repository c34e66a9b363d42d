/*
 * Exposes a WCF service to COM clients. KNmCerla implements IKNmCerla and IAppServer by forwarding
 * each call over a session channel to IKNmCerlaWCF and turning failures into COMException.
 * Set_Appserver must run first to build the channel, and ProgramLogin next, because it stores the
 * login data that InicializaServer replays. Several methods use that replay to reconnect after a
 * lost connection or timeout and then retry their call once. The other methods report such
 * failures as COMException, most of them with the fixed inactivity message. Where a method adapts
 * COM arguments, DBNull is sent as a one-element array holding an empty string.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;




using Midas;
using System.ServiceModel;
using KNmCerlaBD.ServiceReference;

namespace KNmCerlaBD
{
    /// <summary>
    /// AutoDual makes COM generate a dual class interface over every public member, so clients
    /// bound to the class itself also reach the IAppServer methods and Dispose, through either
    /// IDispatch or the vtable.
    /// </summary>
    [ComVisible(true), Guid("CABDC058-4DBD-4D06-99F8-735D7974380B"), ProgId("KNmCerlaBD.KNmCerla"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmCerla: IKNmCerla, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced by each Set_Appserver and null until the first one. Any call before then raises
        /// a NullReferenceException, which the general catch clauses turn into a COMException; in
        /// most methods its text starts with the exception type name.
        /// </summary>
        private IKNmCerlaWCF com;

        /// <summary>
        /// Fixed text sent to the COM client after a timeout, and after a lost connection in the
        /// methods that do not reconnect. It tells the user that the inactivity time was exceeded
        /// and asks them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the latest ProgramLogin, kept so InicializaServer can log in again with the
        /// same data; g_data_out and g_Txterror only receive that replay's outputs.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint from the last Set_Appserver, kept so InicializaServer can build a new channel
        /// to the same server.
        /// </summary>
        private string g_host;
        private string g_port;

#region IAppServer
        /// <summary>
        /// Reconnects and retries once after a lost connection or a timeout. FaultException is
        /// caught first because it derives from CommunicationException; in any other order, a fault
        /// reported by the service would trigger a reconnect and a second apply instead of reaching
        /// the caller as a COMException with the fault text.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)   
        {
            try
            {
                object a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // VARIANT rather than an Empty one.
                if (a == null)
                {
                    return System.DBNull.Value;
                }
                else { return a; }

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // An exception from InicializaServer or from the retried call leaves the method as
                // it is thrown, because the sibling catch clauses do not handle exceptions raised
                // inside a catch block.
                InicializaServer();
                object b = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (b == null)
                {
                    return System.DBNull.Value;
                }
                else { return b; }
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object b = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (b == null)
                {
                    return System.DBNull.Value;
                }
                else { return b; }
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        } 

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes empty, and
        /// Params is always sent as an array. For example, DBNull becomes "" and then [""], the
        /// integer 5 becomes [5], and an object[] passes unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null){CommandText = "";}
            if (Params is System.DBNull){Params = "";}
            object[] ParamsItem;
            if (Params is object[] && !(Params is System.DBNull ))
                ParamsItem = (object[])Params;
            else
            {
                ParamsItem = new object[1];
                ParamsItem[0] = Params;
            }
            try
            {
                object a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsItem, ref OwnerData);
                // The caller's Params always comes back as the empty string; anything the service
                // writes into ParamsItem is not copied back.
                Params = "";
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsItem, ref OwnerData);
                Params = "";
                return b;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsItem, ref OwnerData);
                Params = "";
                return b;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once only after a lost connection; a timeout is reported with the
        /// inactivity message instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] l_data;
            // This mapping and cast run before the try block. A Data value that is neither DBNull
            // nor an object[] therefore reaches the caller as an InvalidCastException, not a
            // COMException.
            if (Data is System.DBNull)
            {
                l_data = new object[1];
                l_data[0] = "";
            }
            else
                l_data = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, l_data);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {               
                InicializaServer();
                return com.AS_DataRequest(ProviderName, l_data);
            }
            catch (System.TimeoutException ex)
            {
                // The text is the type name followed directly by the inactivity message, with no
                // separator, e.g. "System.TimeoutException" plus that message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same policy as AS_DataRequest: one reconnect and retry after a lost connection, the
        /// inactivity message after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {                
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by ref and carries back whatever the service returns. The
        /// failure handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {                
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row goes to the service as it arrives, with no DBNull mapping or cast. The failure
        /// handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {                
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A lost connection becomes a COMException with the exception's own
        /// message, and a timeout gets the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);              
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

#endregion

        /// <summary>
        /// Builds a new channel to the saved endpoint and replays the saved login, so the caller
        /// can retry on the new session. It depends on earlier Set_Appserver and ProgramLogin calls
        /// having filled g_host, g_port and g_data_in.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            // A refusal, a lost connection or a timeout during this login returns 1, and the
            // retried call does not run.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }



        public void Set_Appserver(string host, string port)
        {
            // Host and port are saved before the channel is built so InicializaServer can rebuild
            // it later. On the first call com is still null, so the Dispose step does nothing.
            g_host = host;
            g_port = port;
            // Each call releases the old channel as Dispose does and makes a new one. The
            // contract requires a session, so any server-side session state starts over.
            Dispose();
            com = new ServiceWrapper<IKNmCerlaWCF>(host, port).Channel;
        }

   
        /// <summary>
        /// The service's return code passes through unchanged, and InicializaServer treats 1 as a
        /// failed login. g_data_in is saved before the cast, so it is kept even when the input is
        /// not an object[]; that InvalidCastException reaches the caller as a COMException carrying
        /// only its message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {            
            try
            {
                this.g_data_in = p_data_in;
                object[] l_aux = (object[])p_data_in;
                object[] resul;
                int ret = com.ProgramLogin(l_aux, out resul, out p_txtError);
                p_data_out = resul;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {              
                // On a lost connection or timeout, this returns 1 with the exception message
                // instead of throwing, as for a refused login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }            
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }            
        }

        /// <summary>
        /// DBNull is sent as [""]. Any other input that is not an object[] fails the cast before
        /// the try block and is not wrapped. Lost connections and timeouts are not retried, and
        /// both report the exception type name followed directly by the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_aux;
            if (pDataIN is System.DBNull)
            {
                l_aux = new object[1];
                l_aux[0] = "";
            }
            else
                l_aux = (object[])pDataIN;

            try
            {
                object[] resul;
                int ret = com.Generic(l_aux, out resul);
                pDataOUT = resul;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }            
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }            
        }

        /// <summary>
        /// From here through AsignaEmpresa, the methods put two spaces between the exception type
        /// name and the message, e.g. "System.TimeoutException", two spaces, then the inactivity
        /// text. None of them reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program code goes to the service unchanged. A fault throws with the fault text, and
        /// any other failure throws with the type-name prefix.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try block, so a pArrPrograma that is not an object[] surfaces as
        /// a COMException whose text starts with "System.InvalidCastException". pDataOUT is set
        /// only on success, because every failure path throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] l_pArrPrograma = (object[])pArrPrograma;
                object[] resul;
                com.BuscarPathProgramaArreglo(l_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out resul);
                pDataOUT = resul;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }           
        }
        
        /// <summary>
        /// The service's integer result is returned unchanged. DBNull is not mapped here, unlike in
        /// Generic, so it fails the object[] cast and is reported as a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
           
            try
            {
                object[] l_aux = (object[])pDataIN;                
                return com.GenerarRMT(l_aux);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like GenerarRMT, this casts inside the try block, so a DBNull or non-array input is
        /// reported as a COMException, not sent.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] l_aux = (object[])pDataIN;
                com.AsignaEmpresa(l_aux);                
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once after a lost connection or a timeout, like AS_ApplyUpdates.
        /// The return code and pStError come from the service; a fault or any other error throws
        /// instead of filling them.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] l_aux = (object[])pDataIN;
                object[] resul;
                int ret = com.EjecutarSQL(l_aux, out resul, out pStError);
                pDataOUT = resul;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // l_aux and resul from the try block are out of scope here, so the input is cast
                // again for the retried call.
                object[] l_aux = (object[])pDataIN;
                object[] resul;
                int ret = com.EjecutarSQL(l_aux, out resul, out pStError);
                pDataOUT = resul;
                return ret;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] l_aux = (object[])pDataIN;
                object[] resul;
                int ret = com.EjecutarSQL(l_aux, out resul, out pStError);
                pDataOUT = resul;
                return ret;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }


        #region  Eventos
        private void OnChannelFaulted(object sender, EventArgs e)  {
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calling Close on a faulted channel throws, so a faulted channel is aborted instead. Both
        /// calls go through IClientChannel, which WCF channel proxies implement. com is not set to
        /// null, so until Set_Appserver replaces it, later calls reach the closed channel and fail
        /// through their catch clauses.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
            if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                ((System.ServiceModel.IClientChannel)this.com).Abort();
            else
                ((System.ServiceModel.IClientChannel)this.com).Close();
            }
        }
        #endregion

    }
}
