/*
 * Runs KNmCaaut against an AppServer host opened in the same process over net.tcp, with a fresh
 * host for each test. The constructor finds a free loopback port, opens the host there and points
 * the client at it with Set_Appserver. Dispose releases the client, then aborts the host. Login
 * asserts a successful login, and RestartHost drops the host to simulate a lost connection. The
 * tests check return codes and out arrays, that server faults and closed channels surface as
 * COMException, and which calls fail or succeed after a restart.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCaautWCF;
using Xunit;

namespace KNmCaautBD.Tests
{
    // One class, so its tests run one at a time: each opens the stand-in server on its own port.
    public class KNmCaautTests : IDisposable
    {
        const string Service = "KNmCaautWCF";
        readonly string server;
        ServiceHost host;
        readonly KNmCaaut appServer = new KNmCaaut();

        public KNmCaautTests()
        {
            // Port 0 lets the OS pick a free port, for example 52311, which gives server
            // "localhost:52311". The listener is stopped at once so the host can bind that same
            // port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            server = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Open(server, Service);
            appServer.Set_Appserver(server, Service);
        }

        public void Dispose()
        {
            // Disposing the client may throw CommunicationException when its channel is already
            // broken or disposed; it is swallowed so the host is still aborted.
            try { appServer.Dispose(); } catch (CommunicationException) { }
            host.Abort();
        }

        /// <summary>
        /// Expects result 0 and an empty error, and returns the out value as object[]. With the
        /// AppServer host, that array holds only the user name.
        /// </summary>
        object[] Login(string user)
        {
            object dataOut;
            string error;
            Assert.Equal(0, appServer.ProgramLogin(new object[] { user }, out dataOut, out error));
            Assert.Equal("", error);
            return (object[])dataOut;
        }

        void RestartHost(bool reopen)
        {
            // Abort drops the host and its sessions at once, while the client keeps its old
            // channel. A reopened host on the same address starts with no user logged in.
            host.Abort();
            if (reopen)
                host = AppServer.Open(server, Service);
        }

        [Fact]
        public void ProgramLogin_AcceptsUser_RefusesEmptyOne_AndNeedsAnArray()
        {
            Assert.Equal(new object[] { "ana" }, Login("ana"));

            object dataOut;
            string error;
            Assert.Equal(1, appServer.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Contains("Usuario no válido", error);

            // A bare string instead of an object array must throw COMException rather than return
            // an error code.
            Assert.Throws<COMException>(() => appServer.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void Generic_CarriesUserCompanyAndInput()
        {
            Login("ana");
            appServer.AsignaEmpresa(new object[] { "EMP01" });

            object dataOut;
            Assert.Equal(2, appServer.Generic(new object[] { "consulta", 5 }, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "consulta", 5 }, (object[])dataOut);

            // DBNull.Value as input is expected to reach the server as one empty string, so the
            // count is 1 and the out array ends with "".
            Assert.Equal(1, appServer.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerClock()
        {
            DateTime before = DateTime.Now;
            DateTime date = appServer.BuscarFechaServidor();
            // The date is read on the server during the call, so on the same machine it must fall
            // between the two local readings.
            Assert.InRange(date, before, DateTime.Now);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathPerProgram()
        {
            Login("ana");
            object dataOut;
            appServer.BuscarPathProgramaArreglo(new object[] { "NMLIQUID", "NMREPORT" }, "/p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NMLIQUID.exe /p", "NMREPORT.exe /p" }, (object[])dataOut);
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer()
        {
            Login("ana");
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // The AppServer host runs in this process and logs each call to the console, so its
            // output is captured here. The original writer is restored in finally even if the call
            // throws.
            Console.SetOut(output);
            try { appServer.ActualizarSalidas("NMLIQUID"); }
            finally { Console.SetOut(console); }
            Assert.Contains("ActualizarSalidas(NMLIQUID)", output.ToString());
        }

        [Fact]
        public void GenerarRMT_ReturnsServerCount()
        {
            Login("ana");
            Assert.Equal(3, appServer.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsData_OrErrorForEmptyStatement()
        {
            Login("ana");
            object dataOut;
            string error;
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 7 }, (object[])dataOut);

            Assert.Equal(1, appServer.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Contains("sentencia SQL", error);
        }

        [Fact]
        public void Providers_WriteReadAndDeleteRows()
        {
            Login("ana");
            object owner = null;
            int errors;
            foreach (string row in new[] { "1;ana", "2;luis", "3;ana maria" })
            {
                // Each delta is appended as a row of provider "clientes". The server returns null,
                // which the caller is expected to receive as DBNull.Value.
                Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("clientes", row, 0, out errors, ref owner));
                Assert.Equal(0, errors);
            }

            int records;
            object parameters = DBNull.Value;
            // Count -1 means no limit, and rows are kept when they contain "ana": "1;ana" and
            // "3;ana maria" match, "2;luis" does not.
            Assert.Equal("1;ana\n3;ana maria", appServer.AS_GetRecords("clientes", -1, out records, 0, "ana", ref parameters, ref owner));
            Assert.Equal(2, records);
            Assert.Equal("", parameters);
            parameters = "x";
            // A null filter is expected to match every row, and Count 1 keeps only the first one.
            Assert.Equal("1;ana", appServer.AS_GetRecords("clientes", 1, out records, 0, null, ref parameters, ref owner));
            Assert.Equal(1, records);
            Assert.Equal("", parameters);

            Assert.Contains("clientes", ((string)appServer.AS_GetProviderNames()).Split('\n'));
            // AS_GetParams gives the provider's row count: 3 before the delete, 1 after it.
            Assert.Equal(3, appServer.AS_GetParams("clientes", ref owner));
            Assert.Equal("2;luis", appServer.AS_RowRequest("clientes", "2;luis", 0, ref owner));
            Assert.Null(appServer.AS_RowRequest("clientes", "9;nadie", 0, ref owner));
            Assert.Equal("a\nb", appServer.AS_DataRequest("clientes", new object[] { "a", "b" }));

            // AS_Execute removes the rows containing "ana" and returns the removed count through
            // OwnerData: 2 here, which leaves only "2;luis".
            appServer.AS_Execute("clientes", "ana", ref parameters, ref owner);
            Assert.Equal(2, owner);
            Assert.Equal(1, appServer.AS_GetParams("clientes", ref owner));
        }

        [Fact]
        public void Dispose_ReleasesChannel()
        {
            Login("ana");
            appServer.Dispose();
            // After Dispose, calls are expected to fail with COMException rather than open a new
            // channel.
            Assert.Throws<COMException>(() => appServer.BuscarFechaServidor());
        }

        [Fact]
        public void ServerFault_ReachesCallerAsCOMException()
        {
            // No login was made on this channel, so the server faults with its message. That fault
            // is expected to reach the caller as a COMException carrying the same text.
            var fault = Assert.Throws<COMException>(() => appServer.GenerarRMT(new object[] { "a" }));
            Assert.Contains("No hay ningún usuario", fault.Message);
        }

        // Under Mono the first call after the host is lost fails with TimeoutException and later
        // ones with IOException, so each case below is the first call on a live channel.
        [Fact]
        public void LostConnection_TimedOutWritesAreNotResent_GetRecordsRetries()
        {
            Login("ana");
            object dataOut;
            string error;
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

            // A timed-out statement or delta may have been applied: it fails, and the next call
            // finds the session logged in again.
            RestartHost(true);
            Assert.Throws<COMException>(() => appServer.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);

            RestartHost(true);
            int errors, records;
            object parameters = "", owner = null;
            Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("pedidos", "1;ana", 0, out errors, ref owner));

            RestartHost(true);
            // AS_GetRecords only reads, so after a lost connection it is expected to succeed. The
            // empty provider "vacio" yields an empty string and zero records.
            Assert.Equal("", appServer.AS_GetRecords("vacio", -1, out records, 0, "", ref parameters, ref owner));
            Assert.Equal(0, records);
        }

        [Fact]
        public void LostConnection_ExecuteAndGenericThrow_ProgramLoginReportsIt()
        {
            Login("ana");
            RestartHost(true);
            object parameters = "", owner = null;
            // AS_Execute changes rows, so after the restart it is expected to fail rather than be
            // sent again.
            Assert.Throws<COMException>(() => appServer.AS_Execute("clientes", "x", ref parameters, ref owner));

            // After each failure the address is set again and the user logs in anew, so the next
            // case starts on a live channel.
            appServer.Set_Appserver(server, Service);
            Login("ana");
            RestartHost(true);
            object dataOut;
            Assert.Throws<COMException>(() => appServer.Generic(new object[] { "x" }, out dataOut));

            appServer.Set_Appserver(server, Service);
            Login("ana");
            RestartHost(false);
            string error;
            // With the host gone for good, ProgramLogin is expected to report the failure as
            // return code 1 with a message rather than throw.
            Assert.Equal(1, appServer.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }
    }
}
