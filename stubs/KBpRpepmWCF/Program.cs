// Stand-in for the application server that KBpRpepm calls. The real one is a whole ERP server
// and is not rebuilt here: this program hosts the same contract, IKBpRpepmWCF, and answers each
// call from what it received, so that the library's code runs against it. Run it with Mono as
// `mono KBpRpepmWCF.exe [port]` (port 8733 by default).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KBpRpepmBD.ServiceReference;

namespace KBpRpepmWCF
{
    /// <summary>
    /// Sends each exception of an operation to the client as a fault with its text. Mono's own fault
    /// reply fails here: it writes an empty fault code and no RelatesTo header, so the client never
    /// matches it to its request and waits until its timeout.
    /// </summary>
    class Fallas : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher lDispatcher in host.ChannelDispatchers)
                lDispatcher.ErrorHandlers.Add(this);
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
        }
    }

    /// <summary>
    /// One instance per client session. A session must log in before any other call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servicio : IKBpRpepmWCF
    {
        /// <summary>
        /// The data each provider received through AS_ApplyUpdates, shared by all sessions.
        /// </summary>
        static readonly Dictionary<string, object> g_datos = new Dictionary<string, object>();
        bool g_conectado;

        static void Main(string[] args)
        {
            string lPuerto = args.Length > 0 ? args[0] : "8733";
            ServiceHost lHost = new ServiceHost(typeof(Servicio));
            lHost.Description.Behaviors.Add(new Fallas());
            lHost.AddServiceEndpoint(typeof(IKBpRpepmWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + lPuerto + "/IKBpRpepmWCF");
            lHost.Open();
            Console.WriteLine("KBpRpepmWCF escuchando en net.tcp://localhost:" + lPuerto + "/IKBpRpepmWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Every operation but ProgramLogin is refused with a fault until the session logs in.
        /// </summary>
        void ValidaSesion()
        {
            if (!g_conectado)
                throw new FaultException("La sesion no ha iniciado: ejecute ProgramLogin primero");
        }

        static string Texto(object[] pItems)
        {
            return pItems == null ? "" : string.Join(",", pItems);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = null;
                pStError = "Usuario no valido: el usuario esta vacio";
                return 0;
            }
            g_conectado = true;
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            lock (g_datos)
                g_datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            RecsOut = Params == null ? 0 : Params.Length;
            OwnerData = CommandText + "|" + Texto(Params);
            object lDatos;
            lock (g_datos)
                g_datos.TryGetValue(ProviderName, out lDatos);
            return lDatos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return ProviderName + "|" + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            lock (g_datos)
                return string.Join(",", g_datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return ProviderName + "|" + Row + "|" + RequestType + "|" + OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            OwnerData = ProviderName + "|" + CommandText + "|" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int GenerarReporte(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            ValidaSesion();
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
