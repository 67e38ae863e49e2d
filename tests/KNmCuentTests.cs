/*
 * Each test runs against a host in this process that listens on net.tcp, and server faults come
 * back through the client's error path. The constructor and Restart share the port field, so the
 * same client can reach a restarted host after the old one is aborted. Tests that expect success
 * call Login first, since the service rejects other operations on a session that has not logged
 * in.
 */
namespace KNmCuentBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;
    using AppServer;
    using Midas;
    using Xunit;

    /// <summary>
    /// Each test drives KNmCuent through the interfaces its COM client binds to, against the stand-in
    /// server hosted in this process on a free loopback port.
    /// </summary>
    public class KNmCuentTests : IDisposable
    {
        private const string User = "ana";
        private const string Password = "secreto";
        private readonly int port;
        private readonly KNmCuent server = new KNmCuent();
        private readonly IKNmCuent client;
        private readonly IAppServer appServer;
        private AppServerHost host;

        public KNmCuentTests()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped at once
            // so the host can take that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // These two provider names are what AS_GetProviderNames later returns, joined with a
            // semicolon.
            this.host = AppServerHost.Start(this.port, User, Password, "Clientes", "Cuentas");
            // Both interface fields point at the same object, so a login made through client also
            // authorizes the IAppServer calls.
            this.client = this.server;
            this.appServer = this.server;
            this.client.Set_Appserver("localhost", this.port.ToString());
        }

        public void Dispose()
        {
            this.host.Abort();
        }

        private int Login(string password, out object dataOut, out string error)
        {
            return this.client.ProgramLogin(new object[] { User, password }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            // Checking for 0 here makes a bad login fail the test at once instead of as a later
            // session fault.
            Assert.Equal(0, this.Login(Password, out dataOut, out error));
        }

        private void Restart(string password)
        {
            this.host.Abort();
            // Reusing the port lets the same client reach the new host; passing another password
            // lets a test see the replayed login rejected.
            this.host = AppServerHost.Start(this.port, User, password, "Clientes");
        }

        [Fact]
        public void ProgramLogin_ReportsRightAndWrongPasswordAndLostServer()
        {
            object dataOut;
            string error;
            Assert.Equal(1, this.Login("mala", out dataOut, out error));
            Assert.Contains("clave", error);
            Assert.Equal(0, this.Login(Password, out dataOut, out error));
            Assert.Equal(new object[] { User }, (object[])dataOut);
            Assert.Equal("", error);
            this.host.Abort();
            // With the host gone the code is still 0; the failure shows only as a non-empty error.
            Assert.Equal(0, this.Login(Password, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheStatements()
        {
            this.Login();
            object dataOut;
            string error;
            // The server echoes the array, so the count is the number of statements: 2.
            Assert.Equal(2, this.client.EjecutarSQL(new object[] { "SELECT 1", "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "SELECT 2" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void Generic_RoundTripsArrayAndSendsDBNullAsEmptyString()
        {
            this.Login();
            object dataOut;
            Assert.Equal(2, this.client.Generic(new object[] { "NM01", 7 }, out dataOut));
            Assert.Equal(new object[] { "NM01", 7 }, (object[])dataOut);
            // A DBNull argument reaches the server as a one-element array holding an empty string,
            // hence the count of 1.
            Assert.Equal(1, this.client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerTime()
        {
            this.Login();
            Assert.InRange(this.client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArregloAndGenerarRMT_ReturnServerResults()
        {
            this.Login();
            object dataOut;
            this.client.BuscarPathProgramaArreglo(new object[] { "NMCUENT" }, "-p", "A", User, out dataOut);
            // The server appends parameters, user type and user code after the program array's
            // items.
            Assert.Equal(new object[] { "NMCUENT", "-p", "A", User }, (object[])dataOut);
            Assert.Equal(3, this.client.GenerarRMT(new object[] { "2026", "12", "01" }));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachServerBeforeAndAfterLogin()
        {
            // Before login the service faults with its no-session message, and the client rethrows
            // it as a COMException carrying that text.
            Assert.Contains("sesion", Assert.Throws<COMException>(() => this.client.ActualizarSalidas("NM01")).Message);
            Assert.Contains("sesion", Assert.Throws<COMException>(() => this.client.AsignaEmpresa(new object[] { "01" })).Message);
            this.Login();
            this.client.ActualizarSalidas("NM01");
            this.client.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void AppServer_ForwardsProviderCalls()
        {
            this.Login();
            Assert.Equal("Clientes;Cuentas", this.appServer.AS_GetProviderNames());
            object owner = "dueno";
            object parameters = DBNull.Value;
            int count;
            object records = this.appServer.AS_GetRecords("Clientes", 5, out count, 0, null, ref parameters, ref owner);
            // Empty second and third parts show that neither the null command text nor the DBNull
            // parameters reached the server as null.
            Assert.Equal("Clientes||", Encoding.UTF8.GetString((byte[])records));
            Assert.Equal(5, count);
            // The DBNull parameters come back through the ref argument as an empty string.
            Assert.Equal("", parameters);
            Assert.Equal("Cuentas|", Encoding.UTF8.GetString((byte[])this.appServer.AS_DataRequest("Cuentas", DBNull.Value)));
            Assert.Equal("Clientes", Encoding.UTF8.GetString((byte[])this.appServer.AS_GetParams("Clientes", ref owner)));
            Assert.Equal("Clientes|42", Encoding.UTF8.GetString((byte[])this.appServer.AS_RowRequest("Clientes", "42", 1, ref owner)));
            // The server returns null here, which the client hands back as DBNull.Value.
            Assert.Equal(DBNull.Value, this.appServer.AS_ApplyUpdates("Clientes", "delta", -1, out count, ref owner));
            Assert.Equal(0, count);
            this.appServer.AS_Execute("Clientes", "UPDATE CUENTAS", ref parameters, ref owner);
            Assert.Equal("dueno", owner);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            this.Login();
            this.server.Dispose();
            // Once disposed, the client has no channel, and the call fails with a COMException.
            Assert.Throws<COMException>(() => this.client.BuscarFechaServidor());
        }

        [Fact]
        public void Errors_BecomeCOMExceptions()
        {
            this.Login();
            object owner = null;
            Assert.Contains("Ventas", Assert.Throws<COMException>(() => this.appServer.AS_GetParams("Ventas", ref owner)).Message);
            object dataOut;
            string error;
            // Passing a string where an array is expected fails a cast, and the COMException
            // message begins with that exception's type name.
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => this.client.EjecutarSQL("SELECT 1", out dataOut, out error)).Message);
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => this.client.GenerarRMT("2026")).Message);
        }

        [Fact]
        public void LostServer_ReconnectsAndReplaysLogin()
        {
            this.Login();
            object dataOut;
            string error;
            this.Restart(Password);
            // The restarted host holds no session, so this call succeeds only because the client
            // reconnects and replays the earlier login.
            Assert.Equal(1, this.client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            this.Restart(Password);
            int errors;
            object owner = null;
            Assert.Equal(DBNull.Value, this.appServer.AS_ApplyUpdates("Clientes", "delta", -1, out errors, ref owner));
            this.Restart("otra");
            // With the new password the replayed login is refused, and the rejection text arrives
            // in a COMException.
            Assert.Contains("clave", Assert.Throws<COMException>(() => this.client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        }
    }
}
