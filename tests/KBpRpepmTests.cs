/*
 * Exercises every public call of KBpRpepm against one ServidorPrueba that xUnit builds once for
 * the class through IClassFixture and passes to the constructor. Each test gets its own connected
 * client from Conectar, and Dispose closes it afterwards, so channels are never shared between
 * tests. The server's stored data is shared, though, so tests that read records first write them
 * under their own provider name. The assertions fix how arguments are packed, how DBNull and null
 * answers are mapped, and how failures become return codes or COMException.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBpRpepmBD.Tests
{
    /// <summary>
    /// One test for each job, through KBpRpepm against one stand-in server, and the rules that the
    /// jobs rest on.
    /// </summary>
    public class KBpRpepmTests : IClassFixture<ServidorPrueba>, IDisposable
    {
        /// <summary>
        /// Kept for its Puerto, so tests can point a freshly built KBpRpepm at the same server.
        /// </summary>
        readonly ServidorPrueba g_servidor;
        readonly KBpRpepm g_server;

        public KBpRpepmTests(ServidorPrueba pServidor)
        {
            g_servidor = pServidor;
            // xUnit constructs the class once per test, so each test gets a new connected client
            // here.
            g_server = pServidor.Conectar();
        }

        public void Dispose()
        {
            g_server.Dispose();
        }

        [Fact]
        public void Set_Appserver_points_the_calls_at_that_server()
        {
            KBpRpepm lServer = new KBpRpepm();
            object lDataOut;
            string lError;
            // A free port with nothing listening, so the login can only fail at the transport.
            lServer.Set_Appserver("localhost", ServidorPrueba.PuertoLibre());
            // No server listening: 0, p_data_out 0 and the error text, without throwing.
            Assert.Equal(0, lServer.ProgramLogin(new object[] { "ana" }, out lDataOut, out lError));
            Assert.Equal(0, lDataOut);
            Assert.NotEmpty(lError);

            // The same instance is redirected to the live port without being rebuilt, and the
            // echoed argument shows that the call reached the server.
            lServer.Set_Appserver("localhost", g_servidor.Puerto);
            Assert.Equal(1, lServer.ProgramLogin(new object[] { "ana" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "ana" }, lDataOut);
        }

        [Fact]
        public void ProgramLogin_returns_a_refused_login_as_0_and_the_server_text()
        {
            object lDataOut;
            string lError;
            // An empty user name is refused by this server; the refusal comes back as 0 with the
            // server's own text in the error out parameter, not as an exception.
            Assert.Equal(0, g_server.ProgramLogin(new object[] { "" }, out lDataOut, out lError));
            Assert.Contains("Usuario no valido", lError);
        }

        [Fact]
        public void AS_GetRecords_sends_Params_as_an_array_and_resets_them()
        {
            int lErrores, lRecs;
            object lOwnerData = null;
            // Stores "datos" under Registros first, since AS_GetRecords can only return what was
            // applied to the server.
            g_server.AS_ApplyUpdates("Registros", "datos", 0, out lErrores, ref lOwnerData);

            object lParams = DBNull.Value;
            // With DBNull Params and null command text, the server echoes text and params joined
            // by '|' into OwnerData, so "|" shows that both went as empty; Params comes back reset
            // to an empty string.
            Assert.Equal("datos", g_server.AS_GetRecords("Registros", -1, out lRecs, 0, null, ref lParams, ref lOwnerData));
            Assert.Equal(1, lRecs);
            Assert.Equal("|", lOwnerData);
            Assert.Equal("", lParams);

            lParams = 5;
            // A single scalar 5 is wrapped into a one-item array, which gives "sel|5".
            g_server.AS_GetRecords("Registros", -1, out lRecs, 0, "sel", ref lParams, ref lOwnerData);
            Assert.Equal("sel|5", lOwnerData);

            lParams = new object[] { 1, "a" };
            // A two-item array is sent as it is; lRecs follows the number of items sent, 1 for the
            // DBNull case above and 2 here.
            g_server.AS_GetRecords("Registros", -1, out lRecs, 0, "sel", ref lParams, ref lOwnerData);
            Assert.Equal(2, lRecs);
            Assert.Equal("sel|1,a", lOwnerData);
            Assert.Equal("", lParams);
        }

        [Fact]
        public void AS_ApplyUpdates_returns_a_null_answer_as_DBNull()
        {
            int lErrores;
            object lOwnerData = null;
            // The server answers with null, and the client hands that back as DBNull, with no
            // errors counted.
            Assert.Equal(DBNull.Value, g_server.AS_ApplyUpdates("Aplicar", "delta", 0, out lErrores, ref lOwnerData));
            Assert.Equal(0, lErrores);
        }

        [Fact]
        public void AS_DataRequest_sends_DBNull_as_an_empty_item()
        {
            // DBNull becomes one empty item, so only the separator follows the provider name.
            Assert.Equal("P|", g_server.AS_DataRequest("P", DBNull.Value));
            Assert.Equal("P|1,x", g_server.AS_DataRequest("P", new object[] { 1, "x" }));
            // A plain string is neither DBNull nor an array, and it is rejected with
            // InvalidCastException rather than wrapped in a COMException.
            Assert.Throws<InvalidCastException>(() => g_server.AS_DataRequest("P", "x"));
        }

        [Fact]
        public void AS_GetProviderNames_lists_the_providers_with_data()
        {
            int lErrores;
            object lOwnerData = null;
            g_server.AS_ApplyUpdates("Nombres", "delta", 0, out lErrores, ref lOwnerData);
            // The names come back as one comma-separated string; Contains is used because other
            // tests add providers to the same shared server.
            Assert.Contains("Nombres", ((string)g_server.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_forwards_the_call()
        {
            object lOwnerData = "od";
            // The forwarding tests check the server's echo of the arguments, joined by '|'.
            Assert.Equal("P|od", g_server.AS_GetParams("P", ref lOwnerData));
        }

        [Fact]
        public void AS_RowRequest_forwards_the_call()
        {
            object lOwnerData = "od";
            Assert.Equal("P|fila|2|od", g_server.AS_RowRequest("P", "fila", 2, ref lOwnerData));
        }

        [Fact]
        public void AS_Execute_forwards_the_call()
        {
            object lParams = "par";
            object lOwnerData = null;
            g_server.AS_Execute("P", "cmd", ref lParams, ref lOwnerData);
            // Nothing is returned here, so the echo is read back from OwnerData.
            Assert.Equal("P|cmd|par", lOwnerData);
        }

        [Fact]
        public void Generic_sends_DBNull_as_an_empty_item()
        {
            object lDataOut;
            // The return value is the item count: 1 for the single empty item sent for DBNull, and
            // 2 for the array.
            Assert.Equal(1, g_server.Generic(DBNull.Value, out lDataOut));
            Assert.Equal(new object[] { "" }, lDataOut);
            Assert.Equal(2, g_server.Generic(new object[] { 1, "b" }, out lDataOut));
            Assert.Equal(new object[] { 1, "b" }, lDataOut);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_clock()
        {
            // A window of one minute on each side of the local clock, since the server runs on
            // this machine.
            Assert.InRange(g_server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_session()
        {
            // Passes as long as no exception is raised, because there is no result to check.
            g_server.ActualizarSalidas("PROG");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_the_server_items()
        {
            object lDataOut;
            g_server.BuscarPathProgramaArreglo(new object[] { "prog" }, "p", "t", "u", out lDataOut);
            // The array and the three strings come back as one four-item array, in argument order.
            Assert.Equal(new object[] { "prog", "p", "t", "u" }, lDataOut);
        }

        [Fact]
        public void GenerarRMT_returns_the_server_result()
        {
            // The result equals the number of items sent, 3 here.
            Assert.Equal(3, g_server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_session()
        {
            g_server.AsignaEmpresa(new object[] { "empresa" });
        }

        [Fact]
        public void EjecutarSQL_returns_the_server_result()
        {
            object lDataOut;
            string lError;
            Assert.Equal(1, g_server.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "select 1" }, lDataOut);
        }

        [Fact]
        public void GenerarReporte_returns_the_server_result()
        {
            object lDataOut;
            string lError;
            Assert.Equal(2, g_server.GenerarReporte(new object[] { "rep", 7 }, out lDataOut, out lError));
            Assert.Equal(new object[] { "rep", 7 }, lDataOut);
        }

        [Fact]
        public void A_server_fault_reaches_the_caller_as_a_COMException_with_its_text()
        {
            // A new client that never called ProgramLogin; the server's fault text, which names
            // ProgramLogin, reaches the caller inside the COMException message.
            KBpRpepm lServer = new KBpRpepm();
            lServer.Set_Appserver("localhost", g_servidor.Puerto);
            int lErrores;
            object lOwnerData = null;
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => lServer.AS_ApplyUpdates("P", "d", 0, out lErrores, ref lOwnerData)).Message);
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => lServer.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            KBpRpepm lServer = g_servidor.Conectar();
            lServer.Dispose();
            // After Dispose, the ObjectDisposedException is not thrown as it is; its type name is
            // carried in the COMException message.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => lServer.BuscarFechaServidor()).Message);
        }
    }
}
