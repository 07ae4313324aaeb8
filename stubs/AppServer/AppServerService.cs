// Stand-in for the Kactus application server, a whole host program that is not rebuilt here.
// `AppServer.exe PORT` hosts the contract of Reference.cs at net.tcp://localhost:PORT/KSlReqpe,
// one instance per session; every answer is computed from the call's input or from what
// earlier calls stored. Providers are in-memory tables of text rows shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KSlReqpeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<string>> Rows = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();
        string user, company;

        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KSlReqpe");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            using (Start(int.Parse(args[0])))
            {
                Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/KSlReqpe");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        static string Show(object arg) => arg is object[] items ? "[" + string.Join(", ", items.Select(Show)) + "]" : Convert.ToString(arg);

        void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null) throw new FaultException("Sesion no iniciada");
        }

        static List<string> RowsOf(string provider)
        {
            if (!Rows.ContainsKey(provider)) Rows[provider] = new List<string>();
            return Rows[provider];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            string name = Convert.ToString(pDataIN[0]);
            pDataOUT = name == "" ? null : new object[] { user = name };
            pStError = name == "" ? "Usuario requerido" : "";
            return name == "" ? 1 : 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            RowsOf(ProviderName).AddRange(Convert.ToString(Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            string[] rows = RowsOf(ProviderName).Where(row => row.Contains(CommandText)).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = rows.Length;
            return string.Join("\n", rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            List<string> rows = RowsOf(ProviderName);
            return Data.Count(item => rows.Contains(item));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Rows.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            return ProviderParams.TryGetValue(ProviderName, out object stored) ? stored : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            return RowsOf(ProviderName)[Convert.ToInt32(Row) - 1];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            ProviderParams[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg, user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "\\" + program + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = sql == "" ? null : new object[] { sql, company };
            pStError = sql == "" ? "SQL vacio" : "";
            return sql == "" ? 1 : 0;
        }

        public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("ExecRemoteFunction", FunctionName, pDataIn);
            pDataOut = new object[] { FunctionName }.Concat(pDataIn).ToArray();
            pStError = "";
            return 0;
        }
    }
}
