// Stand-in for the application server behind IKNmCaautWCF, which is another program: it keeps
// each session's user and company and a few providers of string rows, answers from what it is
// sent, and runs no SQL. Every call it handles writes one line to its console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCaautBD.ServiceReference;

namespace KNmCaautWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCaautWCF
    {
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        string user;
        object company;

        /// <summary>Opens a host of this service on net.tcp://{server}/{service}, server being host:port.</summary>
        public static ServiceHost Open(string server, string service)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmCaautWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        void Handle(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
                throw new FaultException("No hay ningún usuario conectado: ingrese primero");
        }

        static string First(object[] data)
        {
            return data == null || data.Length == 0 ? "" : Convert.ToString(data[0]);
        }

        static List<string> Rows(string provider)
        {
            List<string> rows;
            return providers.TryGetValue(provider, out rows) ? rows : new List<string>();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string name = First(pDataIN);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido: no se indicó el usuario";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Handle("AsignaEmpresa", (object)pDataIN);
            company = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Handle("Generic", (object)pDataIN);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Handle("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Handle("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            string suffix = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe" + suffix)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Handle("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Handle("EjecutarSQL", (object)pDataIN);
            if (First(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "No se indicó la sentencia SQL";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Handle("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<string>();
                providers[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Handle("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            string[] found;
            lock (providers)
                found = Rows(ProviderName).Where(row => row.Contains(CommandText)).Take(Count >= 0 ? Count : int.MaxValue).ToArray();
            RecsOut = found.Length;
            return string.Join("\n", found);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Handle("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (providers)
                OwnerData = Rows(ProviderName).RemoveAll(row => row.Contains(CommandText));
        }

        public object AS_GetProviderNames()
        {
            Handle("AS_GetProviderNames");
            lock (providers)
                return string.Join("\n", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Handle("AS_GetParams", ProviderName, OwnerData);
            lock (providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Handle("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (providers)
                return Rows(ProviderName).Contains(Convert.ToString(Row)) ? Row : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Handle("AS_DataRequest", ProviderName, Data);
            return string.Join("\n", Data);
        }
    }
}
