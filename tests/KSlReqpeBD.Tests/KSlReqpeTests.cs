/*
 * Each test gets a new instance of this class, so every test runs against its own in-process
 * AppServerService on a fresh loopback port, with a KSlReqpe client already pointed at it and
 * disposed afterwards. Most tests log in first, because the server rejects any session call made
 * before ProgramLogin. The helpers reach the client's private channel by reflection to shorten its
 * timeout or to fault it, and swap the console to capture or slow the server's log lines.
 * RestartServer drops every server session while the static provider tables live on in the
 * process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using AppServer;
using KSlReqpeBD;
using Xunit;

namespace KSlReqpeBD.Tests
{
    // Drives KSlReqpe as a COM client does, against the stand-in app server hosted on localhost.
    public class KSlReqpeTests : IDisposable
    {
        /// <summary>
        /// Kept so that RestartServer can reopen the host on the same address the client already
        /// points to.
        /// </summary>
        readonly int port;
        ServiceHost host;
        readonly KSlReqpe client = new KSlReqpe();
        /// <summary>
        /// Passed by reference to every provider call in a test and reused from call to call; it
        /// starts as null.
        /// </summary>
        object ownerData;

        public KSlReqpeTests()
        {
            // Binding to port 0 makes the OS choose a free port. The listener is stopped before
            // the host opens, which leaves that port free for the host to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The server runs in this process, so its static provider rows outlive hosts and
            // tests. That is why each test writes to its own provider name.
            host = AppServerService.Start(port);
            client.Set_Appserver("localhost:" + port, "KSlReqpe");
        }

        public void Dispose()
        {
            client.Dispose();
            // Abort shuts the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            // The password is fixed; the server reads only the user name, and an empty name is the
            // one refusal (code 1).
            return client.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
        }

        void Login()
        {
            Assert.Equal(0, Login("ana", out _, out _));
        }

        // The channel gives up after 100 ms while the server's log holds each call for 500 ms, so
        // the answer times out after the server has run the call: it must not be sent again.
        void CallTimingOut(Action call)
        {
            ((IContextChannel)Channel(client)).OperationTimeout = TimeSpan.FromMilliseconds(100);
            // Trace: the client gives up at 100 ms, while the server's first log line keeps it
            // blocked until 500 ms, and only after that does it do the work. The shorter timeout
            // stays on the channel for the rest of the test.
            WithConsole(new SlowWriter(), () => Assert.Throws<COMException>(call));
        }

        // Runs the call with the console (where the in-process server logs) sent to output.
        static void WithConsole(TextWriter output, Action call)
        {
            // Restoring the writer in finally keeps a failed assertion from leaving later tests
            // writing to the swapped writer.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>
        /// Each line the server logs waits 500 ms and is then discarded.
        /// </summary>
        class SlowWriter : StringWriter
        {
            public override void WriteLine(string value)
            {
                Thread.Sleep(500);
            }
        }

        void RestartServer()
        {
            // All sessions are lost, including the server-side user and company, but the rows
            // stored in the static provider tables are kept.
            host.Abort();
            host = AppServerService.Start(port);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheRefusal()
        {
            Assert.Equal(0, Login("ana", out object dataOut, out _));
            Assert.Equal(new object[] { "ana" }, dataOut);

            Assert.Equal(1, Login("", out _, out string error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void MidasProviderCallsReachTheProvider()
        {
            Login();
            // The server returns null here; the client hands it back as DBNull.Value. The delta is
            // split on newlines into two rows.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("clientes", "ana;1\nluis;2", 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = DBNull.Value;
            // Count -1 means no limit, and the matching rows come back joined by newlines, so
            // recsOut is 2.
            Assert.Equal("ana;1\nluis;2", client.AS_GetRecords("clientes", -1, out int recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            parameters = new object[] { "p1" };
            // Only "ana;1" contains "ana", so recsOut becomes 1.
            Assert.Equal("ana;1", client.AS_GetRecords("clientes", -1, out recsOut, 0, "ana", ref parameters, ref ownerData));
            Assert.Equal("", parameters);

            Assert.Contains("clientes", ((string)client.AS_GetProviderNames()).Split(','));
            // Row numbers start at 1: row 2 is index 1, "luis;2". This depends on no other test
            // writing to "clientes".
            Assert.Equal("luis;2", client.AS_RowRequest("clientes", 2, 0, ref ownerData));

            // The server stores these parameters under the provider name, and AS_GetParams returns
            // them.
            object executeParams = "fecha=2026";
            client.AS_Execute("clientes", "UPDATE", ref executeParams, ref ownerData);
            Assert.Equal("fecha=2026", client.AS_GetParams("clientes", ref ownerData));

            // The result counts the items that are stored rows: "ana;1" is one and "otro" is not,
            // which gives 1.
            Assert.Equal(1, client.AS_DataRequest("clientes", new object[] { "ana;1", "otro" }));
            Assert.Equal(0, client.AS_DataRequest("clientes", DBNull.Value));

            CallTimingOut(() => client.AS_ApplyUpdates("pagos", "p1", 0, out _, ref ownerData));
            // The timed-out call still took effect: "pagos" holds exactly one row, "p1".
            Assert.Equal("p1", client.AS_GetRecords("pagos", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        }

        [Fact]
        public void GenericReturnsTheServersData()
        {
            Login();
            Assert.Equal(2, client.Generic(new object[] { "a", 5 }, out object dataOut));
            Assert.Equal(new object[] { "a", 5 }, dataOut);
            // A DBNull.Value input comes back as one empty string, and the length is 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersTime()
        {
            // No login is needed: this server call logs but does not check the session. Both
            // clocks are the same machine's clock.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQLRunsInTheAssignedCompany()
        {
            Login();
            // The company is held in the session and is echoed back by EjecutarSQL next to the SQL
            // text.
            client.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out _));
            Assert.Equal(new object[] { "SELECT 1", "EMP01" }, dataOut);

            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out _, out string error));
            Assert.Equal("SQL vacio", error);

            CallTimingOut(() => client.EjecutarSQL(new object[] { "DELETE FROM pagos" }, out _, out _));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServerInTheSession()
        {
            Login();
            var output = new StringWriter();
            // The server's log line includes the session user, so "ana" in the captured text shows
            // the call arrived in the logged-in session.
            WithConsole(output, () => client.ActualizarSalidas("NOM001"));
            Assert.Contains("ActualizarSalidas(NOM001, ana)", output.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathAProgram()
        {
            Login();
            // Each program becomes the user type, a backslash, the program name and ".exe".
            client.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "ADM", "ana", out object paths);
            Assert.Equal(new object[] { "ADM\\NOM001.exe", "ADM\\NOM002.exe" }, paths);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            Login();
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ExecRemoteFunctionReturnsTheFunctionsData()
        {
            Login();
            // The function name is put in front of the input items.
            Assert.Equal(0, client.ExecRemoteFunction("Calcular", new object[] { "a", 2 }, out object dataOut, out _));
            Assert.Equal(new object[] { "Calcular", "a", 2 }, dataOut);
        }

        [Fact]
        public void LostSessionIsRecoveredWithTheStoredLogin()
        {
            Login();
            client.AS_ApplyUpdates("salidas", "s1\ns2", 0, out _, ref ownerData);
            object parameters = DBNull.Value;
            RestartServer();
            // The new session started with no user, so this call only succeeds if the client
            // logged in again. The rows survived the restart in the static table.
            Assert.Equal("s1\ns2", client.AS_GetRecords("salidas", -1, out int recsOut, 0, null, ref parameters, ref ownerData));

            Login("", out _, out _);
            RestartServer();
            // The stored login is now the refused empty user, so the client's repeated login fails
            // and the refusal text reaches the caller.
            var error = Assert.Throws<COMException>(() => client.AS_GetRecords("salidas", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("Usuario requerido", error.Message);
        }

        [Fact]
        public void ServerErrorsReachTheCallerAsCOMException()
        {
            // Without a login the server throws a fault with this text, and the client turns it
            // into a COMException with the same message.
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { "a" })).Message);

            host.Abort();
            // The host is gone, so this text comes from the client side.
            var error = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
        }

        [Fact]
        public void DisposeClosesTheChannelEvenWhenFaulted()
        {
            Login();
            client.Dispose();
            Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { "a" }));

            var faulted = new KSlReqpe();
            faulted.Set_Appserver("localhost:" + port, "KSlReqpe");
            // The test passes if Dispose does not throw on the faulted channel.
            Fault(faulted);
            faulted.Dispose();
        }

        // Mono's client channel never enters Faulted by itself (.NET's does when its connection
        // breaks), so the test faults it as .NET would.
        static void Fault(KSlReqpe target)
        {
            // Reads the proxy's private "channel" field and invokes the protected
            // CommunicationObject.Fault on it.
            RealProxy proxy = RemotingServices.GetRealProxy(Channel(target));
            object channel = proxy.GetType().GetField("channel", hidden).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", hidden).Invoke(channel, null);
        }

        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        // The channel KSlReqpe holds in its private field.
        static object Channel(KSlReqpe target)
        {
            return typeof(KSlReqpe).GetField("com", hidden).GetValue(target);
        }
    }
}
