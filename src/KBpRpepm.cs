/*
 * Exposes a COM class that passes each call from a COM client to a remote WCF service over one
 * session channel, held in com. Set_Appserver builds that channel and stores host and port, and
 * ProgramLogin stores the login payload, so that InicializaServer can rebuild the channel and log
 * in again. Forwarding methods turn service failures into COMException: a FaultException keeps
 * only its message, most other errors are prefixed with their full type name, and in most methods
 * timeouts and lost connections carry the prompt to log in again instead of the original text. A
 * few methods reconnect once and retry after a lost connection, and AS_GetRecords also after a
 * timeout. Some methods turn DBNull or single-value input into the object arrays the service
 * contract expects.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net.Security;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KBpRpepmBD
{
    /// <summary>
    /// AutoDual generates a dual class interface from the public members, so COM clients can bind
    /// early to its dispatch IDs; adding, removing or reordering public members changes that
    /// interface for clients already built against it.
    /// </summary>
    [Guid("819AE826-34BB-411D-AD8D-381DEE938541"),
    ProgId("KBpRpepmBD.KBpRpepm"),
    ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true)]

    public class KBpRpepm : IRemoteAppGateway, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Prompt appended to the full exception type name for timeouts and most lost connections,
        /// e.g. "System.TimeoutException" followed directly by this text in AS_ApplyUpdates, or
        /// with two spaces between in BuscarFechaServidor and the methods after it.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Proxy for the service; null until Set_Appserver runs, and replaced on each Set_Appserver
        /// call, including the one InicializaServer makes on reconnect. The contract requires a
        /// session, so each new channel starts a new server session, and InicializaServer logs in
        /// again on it.
        /// </summary>
        ServiceReference.IKBpRpepmWCF com;
        /// <summary>
        /// Login payload from the most recent ProgramLogin call, replayed by InicializaServer; it
        /// is stored before the call, so even a failed or malformed login replaces it.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Out values of the login that InicializaServer replays; only the error text is read, to
        /// build the COMException when that login returns 0.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Set by Set_Appserver and reused by InicializaServer to open the replacement channel.
        /// </summary>
        private string g_host;
        private string g_port;



        /// <summary>
        /// COM activation needs this public parameterless constructor; it opens no channel.
        /// </summary>
        public KBpRpepm()
        {

        }


        /// <summary>
        /// Forwards a delta to the server. A lost connection triggers one reconnect and one retry; a
        /// timeout does not, as the server may have applied the delta. If the retry throws, that
        /// exception reaches the client unwrapped, because a throw inside a catch block is not
        /// caught by the sibling catch blocks.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than Empty.
                if (objeto == null)
                {
                    return System.DBNull.Value;
                }
                else return objeto;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so its handler must come
                // before the CommunicationException one in every method; the reverse order does
                // not compile. Only the server's fault message reaches the client.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and logs in with the saved payload; if that login returns
                // 0, the COMException from InicializaServer leaves before any retry.
                InicializaServer();
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objeto == null)
                {
                    return System.DBNull.Value;
                }
                else return objeto;
            }
            catch (TimeoutException ex)
            {
                // Timeouts here are not retried: the server may have applied the delta. The client
                // gets the prompt to log in again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Text is the type name followed directly by the message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull becomes "" here and, not being an array, is wrapped below, so the service
            // gets { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] objParams;
            // An array is passed as is; any other value, including null, is wrapped as a
            // one-element array, e.g. 5 becomes { 5 }, to fit the object[] parameter of the
            // contract.
            if (Params is object[] && !(Params is DBNull))
            {
                objParams = (object[])Params;
            }
            else
            {
                objParams = new object[1];
                objParams[0] = Params;
            }


            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // Params is reset to "", so the client never gets back the array the server
                // returned through ref objParams.
                Params = "";
                return obj;
                }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
            catch (CommunicationException)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here is retried after a reconnect, just
                // like a lost connection.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e)
                {
                    throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            // Any non-DBNull value is cast to object[] before the try block, so a value that is
            // not an array raises an InvalidCastException that is not turned into a COMException;
            // null passes through as a null array.
            if (!(Data is DBNull))
            {
                objData = (object[])Data;
            }
            else
            {
                // DBNull is sent as { "" }.
                objData = new object[1];
                objData[0] = "";
            }
            try
            {
            return com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Retried once on a fresh channel; AS_GetProviderNames, AS_GetParams and
                // AS_RowRequest below do the same.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row goes to the service unchanged, with no DBNull handling.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other AS_ methods, a lost connection is not retried here, and the
                // client gets only the exception's message, with no type name or prompt.
                throw new COMException(e.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Metodos de interface IRemoteAppGateway

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] val = (object[])p_data_in;
                object[] auxOut;
                int lRes = com.ProgramLogin(val, out auxOut, out p_txtError);
                p_data_out = auxOut;
                return lRes;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException e)
            {
                // Connection and timeout failures are reported through the return value 0 and the
                // error text, not by throwing. InicializaServer treats 0 as a failure, so such a
                // failure during a reconnect ends in a COMException.
                p_data_out =0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0; 
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Other errors, such as a failed cast of a non-array payload, keep only their
                // message, with no type name.
                throw new COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objData;
            // DBNull is sent as { "" }; any other value is cast to object[] before the try block,
            // so a failed cast there is not turned into a COMException.
            if (pDataIN is System.DBNull)
            {
                objData = new object[1];
                objData[0] = "";
            }
            else
            {
                objData = (object[])pDataIN;
            }
            try
            {
                object[] auxOut;
                int lRes = com.Generic(objData, out auxOut);
                pDataOUT = auxOut;
                return lRes;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException e)
            {
                // Neither a lost connection nor a timeout is retried here or in the methods below,
                // except for the lost connection in EjecutarSQL; the client gets the type name and
                // the prompt to log in again.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor(); 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException e)
            {
                // From here on, the type name and the text are separated by two spaces.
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
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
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
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] auxOut;
                // The cast is inside the try, so a non-array argument ends as a COMException from
                // the last handler; the same holds for the casts in the methods below.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out auxOut);
                pDataOUT = auxOut;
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                int lRes = com.GenerarRMT(objData);
                return lRes;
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                com.AsignaEmpresa(objData);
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
        /// Retried once after a reconnect, like AS_ApplyUpdates, but not after a timeout. The input
        /// is cast again inside each handler because the variable from the try block is out of
        /// scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                object[] auxOut;
                int lRes = com.EjecutarSQL(objData, out auxOut, out pStError);

                pDataOUT = auxOut;
                return lRes;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] objData = (object[])pDataIN;
                object[] auxOut;
                int lRes = com.EjecutarSQL(objData, out auxOut, out pStError);

                pDataOUT = auxOut;
                return lRes;
            }
            catch (TimeoutException e)
            {
                // Not retried: the server may have run the statement already.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarReporte(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] objData = (object[])pDataIn;
                object[] auxOut;
                int lRes = com.GenerarReporte(objData, out auxOut, out pStError);
                pDataOut = auxOut;
                return lRes;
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

        private void InicializaServer()
        {
            // Set_Appserver aborts the old channel before opening the new one, so a reconnect does
            // not reuse the channel that failed.
            Set_Appserver(g_host, g_port);
            // A FaultException from this login has already become a COMException inside
            // ProgramLogin and leaves from here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 0)
            {
                // A login result of 0 is a rejected login. The server's error text becomes the
                // COM error.
                throw new COMException(g_Txterror);
            }
        }

        

        /// <summary>
        /// Replaces the channel with a new one to the server at host and port. Set_Appserver must be
        /// called before any other method.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Stored before the channel is built, so InicializaServer reuses these values even if
            // building the channel throws.
            g_host = host;
            g_port = port;
            if (com != null)
            {
                // The replaced channel is aborted so that its connection is not left open.
                ((IClientChannel)com).Abort();
            }
            // The wrapper's Channel becomes the proxy all forwarding methods use; the wrapper
            // itself is not kept.
            ServiceWrapper<ServiceReference.IKBpRpepmWCF> lService = new ServiceWrapper<ServiceReference.IKBpRpepmWCF>(host, port);
            com = lService.Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }


        public void Dispose()
        {
            // Without a prior Set_Appserver there is no channel and nothing to release.
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead; in
                // any other state Close shuts the session down in order.
                switch (((IClientChannel)com).State)
                {
                    case CommunicationState.Faulted:
                        ((IClientChannel)com).Abort();
                        break;
                    default:
                        ((IClientChannel)com).Close();
                        break;
                }
            }
        }
    }
}
