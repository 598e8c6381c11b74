/*
 * Exposes a WCF service to COM clients: each call on the COM-visible class goes to an IKNmCtIncWCF
 * channel, with COM variants (object, DBNull) converted into the object[] arrays the contract
 * expects and service exceptions rethrown as COMException. Set_Appserver must run first because it
 * stores the server and port and builds the channel; until then every call fails on a null
 * channel. ProgramLogin records its input so that InicializaServer can later rebuild the channel
 * and replay the same login. Several methods react to a CommunicationException, and some to a
 * TimeoutException, by reconnecting and retrying the call once; the rest only convert the error.
 * Dispose closes the channel, or aborts it when it is faulted.
 */
using System.Runtime.InteropServices;
using System;
using System.ServiceModel;
using Midas;
using System.IO.Compression;
using KNmCtIncBD.ServiceReference;
using KactusDiscovery;

namespace KNmCtIncBD 
{
    /// <summary>
    /// The fixed GUID keeps the COM interface identity stable for clients that bind to it; the
    /// class below implements every member by forwarding to the same-named service operation.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("85764676-678A-41a4-8382-0691EA9673E9")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IKNmCtInc
    {
        /// <summary>
        /// Must be called before any other member, since it is what creates the service channel.
        /// </summary>
        void Set_Appserver(string server, string port);                  //[In, Out]

        int ProgramLogin(object p_data_in,
                         out object p_data_out,
                         out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }


    /// <summary>
    /// AutoDual exposes this class's public members, including the AS_ methods of IAppServer, to
    /// COM late and early binding under the ProgID shown.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("C3B56EFB-10A5-45A2-B971-05063FCBF42D")]
    [System.Runtime.InteropServices.ProgIdAttribute("KNmCtIncBD.KNmCtInc")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.AutoDual)]
    public class KNmCtInc : IKNmCtInc, IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel proxy; null until Set_Appserver runs and replaced by every later
        /// Set_Appserver call, including the one inside InicializaServer.
        /// </summary>
        IKNmCtIncWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can log in again with the
        /// same data after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login in InicializaServer; g_Txterror becomes the
        /// COMException text when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;


        /// <summary>
        /// Appended to the exception type name when a timeout or communication failure is reported
        /// to the COM client; it tells the user the inactivity time was exceeded and to log in
        /// again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        string g_server;
        string g_port;

        public KNmCtInc()
            : base()
        {
        }

        /// <summary>
        /// Reconnects: builds a new channel from the stored server and port, then replays the
        /// stored login. A return of 1 raises a COMException with the server's error text. A
        /// communication failure or timeout during the replay makes ProgramLogin return 0, so it
        /// passes this check and surfaces instead in the retried call that follows.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_server, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string server, string port)
        {
            this.g_server = server;
            this.g_port = port;
            this.com = new ServiceWrapper<IKNmCtIncWCF>(server, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A CommunicationException triggers one reconnect and retry; an exception from the retry
        /// is thrown from inside the catch block, so it reaches the caller as is, without
        /// COMException wrapping. Timeouts are not retried.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes COM inputs before the call: a null CommandText becomes "", and DBNull Params
        /// becomes "" and then a one-element array. For example, DBNull gives pars = [""], while
        /// object[]{1, 2} is passed through unchanged. Both communication failures and timeouts
        /// lead to one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] pars;
            if (Params is object[] && !(Params is DBNull))
            {
                pars = (object[])Params;
            }
            else
            {
                pars = new object[1];
                pars[0] = Params;
            }
            try
            {
                {
                    dynamic sds = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  pars, ref  OwnerData);
                    // The caller's Params is reset to "" after the call; any values the service
                    // writes back into pars are not returned to the COM client.
                    Params = "";
                    return sds;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                dynamic sds = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  pars, ref  OwnerData);
                Params = "";
                return sds;
            }
            catch (TimeoutException e)
            {
                this.InicializaServer();
                dynamic sds = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  pars, ref  OwnerData);
                Params = "";
                return sds;
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Any non-DBNull Data must already be an object[]. The cast sits outside the try, so an
        /// InvalidCastException reaches the caller unwrapped. DBNull becomes [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pars;

            if (!(Data is DBNull))
            {
                pars = (object[])Data;
            }
            else
            {
                pars = new object[1];
                pars[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, pars);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, pars);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Retried once after a reconnect on a communication failure; timeouts become a
        /// COMException.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// No retry in any case: a communication failure becomes a COMException with only its
        /// message. Params and OwnerData are passed by ref, so values written by the service flow
        /// back to the COM caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref  Params, ref  OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Same pattern as AS_GetParams: one reconnect and retry on a communication failure, and
        /// OwnerData passed by ref to the service.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// A null result is replaced by DBNull.Value, which COM interop marshals as a Null variant
        /// instead of Empty. Communication failures and timeouts both lead to one reconnect and
        /// retry, with the same null mapping.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object ob = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (ob == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ob;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                object ob = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (ob == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ob;
                }
            }
            catch (TimeoutException e)
            {
                this.InicializaServer();

                object ob = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);
                if (ob == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ob;
                }
            }
            catch (System.Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        #region ServidorWCF
        /// <summary>
        /// Returns the service's result code. Communication failures and timeouts do not throw;
        /// they return 0 with p_data_out set to 0 and the message in p_txtError. InicializaServer
        /// relies on this when it replays the login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out,
                out string p_txtError)
        {
            try
            {
                // Almacena el valor para inicializar el Server
                g_data_in = p_data_in;

                object[] pars;
                // The cast is inside the try, so input that is not an array becomes a COMException
                // through the general catch.
                pars = (object[])p_data_in;

                // The same local is used for input and output; after the call, pars holds the
                // service's output array, not the input.
                int salida = this.com.ProgramLogin(pars, out pars, out p_txtError);
                p_data_out = pars;

                return salida;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes [""]; other input must be an object[], and that cast sits outside
        /// the try. No reconnect: both communication failures and timeouts become a COMException
        /// carrying Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pars;
            if (pDataIN is DBNull)
            {
                pars = new object[1];
                pars[0] = "";
            }
            else
            {
                pars = (object[])pDataIN;
            }
            try
            {
                int salida = this.com.Generic(pars, out pars);
                pDataOUT = pars;
                return salida;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// No retry; the error text separates the exception type from the message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Forwards the program code unchanged; failures are only converted, never retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// The input array is cast inside the try, so a wrong type becomes a COMException; the
        /// service's output array is handed back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] pars;
            try
            {
                pars = (object[])pArrPrograma;
                this.com.BuscarPathProgramaArreglo(pars, pStParams, pStTipUsua, pStCodUsua, out pars);
                pDataOUT = pars;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// The cast to object[] happens inside the try, so a non-array argument becomes a
        /// COMException; the service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Same conversion as GenerarRMT, with no return value.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A separate output array, pars2, keeps the input intact, so the retry paths can cast
        /// pDataIN again and resend it. Communication failures and timeouts each lead to one
        /// reconnect and retry; an error during the retry escapes unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pars, pars2;
 
            try
            {
                pars = (object[])pDataIN;
                int salida = this.com.EjecutarSQL(pars, out pars2, out pStError);
                pDataOUT = pars2;
                return salida;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                pars = (object[])pDataIN;
                int salida =  this.com.EjecutarSQL(pars, out pars2, out pStError);
                pDataOUT = pars2;
                return salida;
            }
           
            catch (System.TimeoutException e)
            {
                this.InicializaServer();
                pars = (object[])pDataIN;
                int salida = this.com.EjecutarSQL(pars, out pars2, out pStError);
                pDataOUT = pars2;
                return salida;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion ServidorWCF
        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel throws if closed, so it is aborted instead; otherwise Close shuts
        /// it down normally. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((System.ServiceModel.IClientChannel)(this.com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(this.com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)(this.com)).Close();
                }
            }
        }

        #endregion
    }
}
