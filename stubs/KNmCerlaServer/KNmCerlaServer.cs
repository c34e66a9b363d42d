// Stand-in for the application server behind IKNmCerlaWCF: it answers each operation from the
// call's input and from what earlier calls of the session stored, so that KNmCerla can be run.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCerlaBD.ServiceReference;

namespace KNmCerlaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCerlaServer : IKNmCerlaWCF
    {
        /// <summary>One data packet for each provider name, shared by all sessions.</summary>
        private static readonly ConcurrentDictionary<string, object> packets = new ConcurrentDictionary<string, object>();

        private string user;
        private string company;
        private int statements;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(KNmCerlaServer));
            host.AddServiceEndpoint(typeof(IKNmCerlaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmCerlaWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Console.WriteLine("Listening at " + Open(int.Parse(args[0])).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Prints the call and refuses it when the session has not logged in.</summary>
        private void Received(string operation)
        {
            Console.WriteLine(operation + " (user " + user + ", company " + company + ")");
            if (user == null)
                throw new FaultException("La sesion no ha ingresado: llame primero a ProgramLogin");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates " + ProviderName);
            packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords " + ProviderName);
            object packet;
            RecsOut = packets.TryGetValue(ProviderName, out packet) ? 1 : 0;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest " + ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", packets.Keys.OrderBy(name => name));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams " + ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest " + ProviderName);
            return ProviderName + ":" + RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute " + ProviderName);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("AS_Execute sin CommandText");
            Params = ProviderName + " ejecuto " + CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            pDataOUT = null;
            pStError = "";
            var name = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "Debe ingresar el usuario";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic");
            pDataOUT = new object[] { user, company, string.Join(",", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(program => (object)(company + "/" + program + "?" + pStParams
                + "&tipo=" + pStTipUsua + "&usuario=" + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa");
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL");
            pDataOUT = null;
            pStError = "";
            var statement = pDataIN[0] as string;
            if (string.IsNullOrEmpty(statement))
            {
                pStError = "EjecutarSQL sin sentencia";
                return 1;
            }
            statements++;
            pDataOUT = new object[] { statement, statements, user + "@" + company };
            return 0;
        }
    }
}
