// Plain stand-in for the application server that KNmCuent talks to: the real one is not to be had.
// It hosts the project's own IKNmCuentWCF contract over net.tcp, checks the login of each session and
// builds every reply from its request; it holds no data of its own.
namespace AppServer
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using KNmCuentBD.ServiceReference;

    public class AppServerHost : ServiceHost
    {
        public AppServerHost(int port, string user, string password, string[] providers)
            : base(typeof(AppService))
        {
            this.User = user;
            this.Password = password;
            this.Providers = providers;
            this.AddServiceEndpoint(typeof(IKNmCuentWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + typeof(IKNmCuentWCF).Name);
        }

        public string User { get; private set; }
        public string Password { get; private set; }
        public string[] Providers { get; private set; }

        /// <summary>
        /// Opens and returns the host; the caller stops it with Abort.
        /// </summary>
        public static AppServerHost Start(int port, string user, string password, params string[] providers)
        {
            AppServerHost host = new AppServerHost(port, user, password, providers);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AppServer.exe PORT USER PASSWORD PROVIDER...");
                Environment.Exit(2);
            }
            AppServerHost host = Start(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmCuentWCF
    {
        private bool loggedIn;

        private static AppServerHost Host
        {
            get { return (AppServerHost)OperationContext.Current.Host; }
        }

        private static string Text(object value)
        {
            object[] array = value as object[];
            if (array != null)
            {
                return string.Join(",", array.Select(Text));
            }
            return value == null ? "null" : Convert.ToString(value);
        }

        private static byte[] Bytes(params object[] parts)
        {
            return Encoding.UTF8.GetBytes(string.Join("|", parts.Select(Text)));
        }

        /// <summary>
        /// Prints the call and refuses it on a session without a successful login.
        /// </summary>
        private void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " " + string.Join(" ", args.Select(Text)));
            if (!this.loggedIn)
            {
                throw new FaultException(operation + ": no ha iniciado sesion");
            }
        }

        private void Provider(string operation, string providerName, params object[] args)
        {
            this.Call(operation, new object[] { providerName }.Concat(args).ToArray());
            if (!Host.Providers.Contains(providerName))
            {
                throw new FaultException(operation + ": proveedor desconocido " + providerName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Text(pDataIN));
            this.loggedIn = pDataIN != null && pDataIN.Length == 2 && Host.User.Equals(pDataIN[0]) && Host.Password.Equals(pDataIN[1]);
            pDataOUT = this.loggedIn ? new object[] { Host.User } : new object[0];
            pStError = this.loggedIn ? "" : "Usuario o clave incorrectos";
            return this.loggedIn ? 0 : 1;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Call("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Call("AsignaEmpresa", (object)pDataIN);
        }

        public DateTime BuscarFechaServidor()
        {
            this.Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = (pArrPrograma ?? new object[0]).Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            this.Call("AS_GetProviderNames");
            return string.Join(";", Host.Providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Bytes(ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Provider("AS_DataRequest", ProviderName, (object)Data);
            return Bytes(ProviderName, Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Provider("AS_GetParams", ProviderName, OwnerData);
            return Bytes(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Bytes(ProviderName, Row);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
