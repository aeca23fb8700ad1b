// Stand-in for the application server: hosts IKNmIsapcWCF over net.tcp on this machine so that
// KNmIsapc can run. It is no rebuild of the real server: each answer is computed from the call's
// input or from what earlier calls of the session stored, and each call prints one line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmIsapcBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmIsapcWCF
    {
        static readonly Dictionary<string, byte[]> proveedores = new Dictionary<string, byte[]>();
        static readonly List<IContextChannel> sesiones = new List<IContextChannel>();
        static int ultimaSesion;

        bool logueado;
        object[] empresa = new object[0];
        object[] ultimoProceso = new object[0];

        public static ServiceHost Iniciar(int puerto)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmIsapcWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/" + typeof(IKNmIsapcWCF).Name);
            host.Open();
            return host;
        }

        /// <summary>Ends every open session, as a server does when its sessions time out.</summary>
        public static void CerrarSesiones()
        {
            lock (sesiones)
            {
                foreach (var canal in sesiones) canal.Abort();
                sesiones.Clear();
            }
        }

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/" + typeof(IKNmIsapcWCF).Name);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object valor)
        {
            if (valor == null) return "null";
            if (valor is string) return "\"" + valor + "\"";
            if (valor is byte[]) return "byte[" + ((byte[])valor).Length + "]";
            if (valor is object[]) return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
            return valor.ToString();
        }

        void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " " + string.Join(", ", argumentos.Select(Texto)));
            if (!logueado && operacion != "ProgramLogin")
                throw new FaultException("La sesión no ha iniciado con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío: ingreso rechazado";
                return 1;
            }
            if (!logueado)
                lock (sesiones) sesiones.Add(OperationContext.Current.Channel);
            logueado = true;
            pDataOUT = new object[] { pDataIN[0], Interlocked.Increment(ref ultimaSesion) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Llamada("procesar", pDataIn);
            ultimoProceso = pDataIn;
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        public int progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Llamada("progreso", pDataIn);
            pDataOut = ultimoProceso;
            pStError = "";
            return ultimoProceso.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)("/" + string.Join("/", empresa) + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            empresa = pDataIN;
        }

        static byte[] Paquete(string ProviderName)
        {
            lock (proveedores)
            {
                byte[] paquete;
                if (!proveedores.TryGetValue(ProviderName, out paquete))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                return paquete;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (proveedores) proveedores[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            var paquete = Paquete(ProviderName);
            RecsOut = paquete.Length;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (proveedores) return string.Join(",", proveedores.Keys.OrderBy(n => n));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + ": byte[" + Paquete(ProviderName).Length + "]";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Paquete(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Paquete(ProviderName);
            OwnerData = CommandText;
        }
    }
}
