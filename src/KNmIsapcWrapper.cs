/*
 * Exposes a sessionful WCF service to COM clients. Each member forwards its call to the channel in
 * _KNmIsapc and turns WCF exceptions into COMException. Set_Appserver needs to run first to build
 * that channel. ProgramLogin needs to run next, because its input is kept so that InicializaServer
 * can rebuild the channel and replay the login after a lost connection. AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL retry once after such a reconnect; the other data calls retry only
 * on some errors or not at all, and report a lost session with the fixed Message text. COM
 * variants such as DBNull and scalars are reshaped into the object[] arrays the contract expects.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KNmIsapcBD.ServiceReference;


namespace KNmIsapcBD
{
    /// <summary>
    /// COM-visible contract for the operations KNmIsapc offers beyond IAppServer. Its Guid and
    /// member order are what registered early-bound clients bind to, so changing either changes the
    /// binary interface they see.
    /// </summary>
    [ComVisible(true),
 Guid("30A44208-27E4-4A7F-8C24-FBFFD27EA3E0")]
    public interface IKNmIsapc
    {
        void Set_Appserver(string pStServidor,string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int procesar(object pDataIn, out object pDataOut, out string pStError);
        int progreso(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// Forwards both IKNmIsapc and IAppServer members to the same channel. AutoDual also generates
    /// a class interface, so COM clients created through the ProgId can call members by dispatch as
    /// well as by vtable.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
ProgId("KNmIsapcBD.KNmIsapc"),
Guid("B7A5AF1F-002A-4AB1-B5AE-AD9E049AEECD")]
    [ComVisible(true)]
    public class KNmIsapc : IKNmIsapc, IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to an exception type name when a timeout or lost connection is reported as an
        /// expired session. It tells the user the idle time was exceeded and asks them to log in
        /// again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Current service channel. It is null until Set_Appserver runs, and is replaced by each
        /// later call to it, including the one inside InicializaServer.
        /// </summary>
        IKNmIsapcWCF _KNmIsapc;
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can send the same login again
        /// on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the outputs of a replayed login; of these, only g_Txterror is read, as the
        /// message thrown when the replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint of the last Set_Appserver call, reused by InicializaServer to rebuild an
        /// identical channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        public KNmIsapc()
        {
        }

        #region KNmIsapcWCF Implementation

        /// <summary>
        /// Rebuilds the channel and logs in again, because the contract requires a session and a
        /// new channel starts without one. A result of 1 throws with the server's error text.
        /// ProgramLogin itself returns 0 on a communication error or timeout, so in that case this
        /// method returns and the caller's retry runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Going through Set_Appserver means the previous channel is aborted before the login
            // is sent on the replacement.
            Set_Appserver(g_servidor,g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /*Asigna el servidor de aplicaciones*/
        public void Set_Appserver(string pStServidor,string pStPuerto)
        {
            // Saved before the channel is built, so a later reconnect targets the same server and
            // port.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            // Captured before the field is overwritten; on the first call the field is null, so
            // the cast yields null and nothing is aborted.
            var anterior = _KNmIsapc as ICommunicationObject;
            _KNmIsapc = new ServiceWrapper<IKNmIsapcWCF>(pStServidor, pStPuerto).Channel;
            // The replaced channel, often a lost one, is aborted so its session is released.
            if (anterior != null) anterior.Abort();
        }

        /// <summary>
        /// Sends an update delta, retrying once after a reconnect when the connection is lost or
        /// times out.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // Catch order matters: FaultException derives from CommunicationException, so it has
            // to be caught first. Otherwise a server-side fault would trigger a reconnect and
            // resend instead of reaching the caller as its message. TimeoutException is not a
            // CommunicationException and needs its own clause.
            try
            {
                object data = _KNmIsapc.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an Empty one.
                if (data == null) { return System.DBNull.Value; } else { return data; }
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so an exception it throws is not caught
                // by the later clauses and leaves the method unwrapped rather than as
                // COMException.
                InicializaServer();
                object data = _KNmIsapc.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null) { return System.DBNull.Value; } else { return data; }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = _KNmIsapc.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null) { return System.DBNull.Value; } else { return data; }
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Adapts COM variants to the typed contract before fetching records, and retries once
        /// after a reconnect on a lost connection or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                        string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string, and a DBNull Params becomes "". The ""
            // is then wrapped below like any other scalar.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            // The contract takes object[], so any non-array value is wrapped in a one-element
            // array. For example, DBNull becomes "" and then { "" }, while an object[] of three
            // items passes through unchanged.
            object[] _params;      if (Params is object[]) { _params = (object[])Params; } else
                                   { _params = new object[1]; _params[0] = Params; }            
            try
            {
                object data = _KNmIsapc.AS_GetRecords(ProviderName, Count, out RecsOut, Options,  CommandText, ref _params, ref OwnerData);
                // After every successful call the caller's Params is replaced by "", whatever the
                // service wrote back into _params.
                Params = "";
                return data;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object data = _KNmIsapc.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = _KNmIsapc.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Forwards a provider request with one retry, but only when the connection is lost; a
        /// timeout is reported as an expired session using Message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // A non-DBNull Data must already be an object[]. The cast runs before the try block,
            // so an InvalidCastException reaches the COM caller unwrapped. DBNull is sent as { ""
            // }.
            object[] _data;      if (!(Data is DBNull)) { _data = (object[])Data; } else
                                 { _data = new object[1]; _data[0] = "";  }             
                        
            try
            {
                return _KNmIsapc.AS_DataRequest(ProviderName, _data);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return _KNmIsapc.AS_DataRequest(ProviderName, _data);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_DataRequest: one reconnect and retry on a lost connection, and
        /// Message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return _KNmIsapc.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return _KNmIsapc.AS_GetProviderNames();
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Same retry rule as AS_DataRequest; OwnerData is passed through by reference, so the
        /// service's value for it flows back to the caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return _KNmIsapc.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return _KNmIsapc.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Same retry rule as AS_DataRequest; Row and RequestType are forwarded unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return _KNmIsapc.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return _KNmIsapc.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Never reconnects or retries: a lost connection is reported with its own message, and a
        /// timeout with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                _KNmIsapc.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and saves the input for later replays by
        /// InicializaServer.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so a later reconnect replays this login even if this call
                // throws.
                g_data_in = p_data_in;
                object[] _p_data_out;
                // The cast runs inside the try block, so a non-array input surfaces as a
                // COMException carrying only the cast's message.
                int a= _KNmIsapc.ProgramLogin((object[])p_data_in, out _p_data_out, out p_txtError);
                p_data_out = _p_data_out;
                return a;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                // A communication error or timeout does not throw here: the method returns 0, sets
                // p_data_out to the integer 0, and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException timeOutException)
            {
                p_data_out = 0;
                p_txtError =  timeOutException.Message;
                return 0;
            }
            catch (Exception other)
            {
                throw new COMException(other.Message);
            }
        }

        /// <summary>
        /// Runs the general-purpose service operation without any reconnect; every failure becomes
        /// a COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull is sent as { "" }; any other value must be an object[], and this cast runs
            // outside the try block.
            object[] _data; if (pDataIN is DBNull) { _data = new object[1]; _data[0] = ""; } else { _data = (object[])pDataIN; }
            try
            {
                object[] _pDataOUT; int a = _KNmIsapc.Generic(_data, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return a;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                // A lost connection is not retried but reported as an expired session, combining
                // the exception type name with Message.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + other.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. Failure messages here and in the methods below put
        /// two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return _KNmIsapc.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// Forwards a program code with no result and no retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                _KNmIsapc.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// The array cast is inside the try block, so a wrong input type is reported as
        /// COMException with its type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                _KNmIsapc.BuscarPathProgramaArreglo((object[])pArrPrograma,pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly; the input must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return _KNmIsapc.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// Forwards the array with no result and no retry; a lost session is reported with Message.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                _KNmIsapc.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// Runs a request through the service, retrying once after a reconnect on a lost connection
        /// or timeout, as AS_ApplyUpdates does.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try { 
                object[] _pDataOUT;
                int a= _KNmIsapc.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return a;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                    // The same pDataIN is sent again after the login replay; an exception from
                    // this second call leaves the method unwrapped.
                    InicializaServer();
                    object[] _pDataOUT;
                    int a = _KNmIsapc.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                    pDataOUT = _pDataOUT;
                    return a;
            }
            catch (TimeoutException)
            {
                    InicializaServer();
                    object[] _pDataOUT;
                    int a = _KNmIsapc.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                    pDataOUT = _pDataOUT;
                    return a;
            }
            catch (Exception other)
            {
                   throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }
        

        /// <summary>
        /// Forwards a processing request with no retry; output and error text come back through the
        /// out parameters.
        /// </summary>
        public int procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int a = _KNmIsapc.procesar((object[])pDataIn, out _pDataOUT, out pStError);
                pDataOut = _pDataOUT;
                return a;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        /// <summary>
        /// Same shape as procesar, but calls the service's progreso operation.
        /// </summary>
        public int  progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] _pDataOUT;
                int a = _KNmIsapc.progreso((object[])pDataIn, out _pDataOUT, out pStError);
                pDataOut = _pDataOUT;
                return a;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeOutException)
            {
                throw new COMException(timeOutException.GetType().FullName + "  " + Message);
            }
            catch (Exception other)
            {
                throw new COMException(other.GetType().FullName + "  " + other.Message);
            }
        }

        #endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Ends the current channel's session, if there is one, and leaves the field set.
        /// </summary>
        public void Dispose()
        {
            var client = _KNmIsapc as ICommunicationObject;
            if (client != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // Any other state gets a graceful Close that ends the session.
                if (client.State == CommunicationState.Faulted)
                    client.Abort();
                else
                    client.Close();
            }
        }
    }
}
