/*
 * Covers how KBpRpepm behaves when its connection drops or the server stops answering. Each test
 * owns a fresh ServidorPrueba, because Reiniciar stops and restarts it on the same port and
 * Suspender holds it, which would break any tests sharing it. After a restart, calls that retry
 * rebuild the channel and replay the login. A timed-out delta or SQL call, and calls that do not
 * retry, end in a COMException instead.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KBpRpepmBD.Tests
{
    /// <summary>
    /// A lost connection or a timeout: each test has its own stand-in, which it kills and starts
    /// again on the same port, or holds.
    /// </summary>
    public class ReconexionTests : IDisposable
    {
        readonly ServidorPrueba g_servidor = new ServidorPrueba();

        public void Dispose()
        {
            g_servidor.Dispose();
        }

        void Reiniciar()
        {
            // Stopping and then starting drops every open channel but keeps the port, so clients
            // see a lost connection and not a new address.
            g_servidor.Detener();
            g_servidor.Iniciar();
        }

        [Fact]
        public void Retrying_calls_rebuild_the_channel_and_replay_the_login()
        {
            KBpRpepm lServer = g_servidor.Conectar();
            Reiniciar();
            int lErrores;
            object lOwnerData = null;
            // The restart faulted the old channel, so success here shows that the call rebuilt it
            // and logged in again before retrying.
            Assert.Equal(DBNull.Value, lServer.AS_ApplyUpdates("P", "d", 0, out lErrores, ref lOwnerData));

            // A second restart checks the same recovery for EjecutarSQL.
            Reiniciar();
            object lDataOut;
            string lError;
            Assert.Equal(1, lServer.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError));
            Assert.Equal(new object[] { "select 1" }, lDataOut);
        }

        [Fact]
        public void A_timed_out_delta_or_SQL_is_not_sent_again_and_asks_to_log_in_again()
        {
            KBpRpepm lServer = g_servidor.Conectar();
            // A second client, so that the SQL call does not meet a channel already faulted by the
            // first timeout.
            KBpRpepm lServerSQL = g_servidor.Conectar();
            // A one-second timeout on each channel: the held stand-in gets the request and never
            // answers it.
            foreach (KBpRpepm lCliente in new[] { lServer, lServerSQL })
                ((IContextChannel)typeof(KBpRpepm).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lCliente)).OperationTimeout = TimeSpan.FromSeconds(1);
            g_servidor.Suspender();

            int lErrores;
            object lOwnerData = null;
            // The held server has already received the delta, so it is not sent again; the caller
            // gets a COMException.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => lServer.AS_ApplyUpdates("P", "d", 0, out lErrores, ref lOwnerData)).Message);
            object lDataOut;
            string lError;
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => lServerSQL.EjecutarSQL(new object[] { "select 1" }, out lDataOut, out lError)).Message);
        }

        [Fact]
        public void A_refused_replayed_login_ends_in_a_COMException_with_its_text()
        {
            // Connects with an empty user name, so the login replayed after the restart is refused
            // with the server's text.
            KBpRpepm lServer = g_servidor.Conectar("");
            Reiniciar();
            int lErrores;
            object lOwnerData = null;
            Assert.Contains("Usuario no valido", Assert.Throws<COMException>(() => lServer.AS_ApplyUpdates("P", "d", 0, out lErrores, ref lOwnerData)).Message);
        }

        [Fact]
        public void A_call_that_does_not_retry_asks_to_log_in_again_and_Dispose_aborts_the_faulted_channel()
        {
            KBpRpepm lServer = g_servidor.Conectar();
            Reiniciar();
            string lMensaje = Assert.Throws<COMException>(() => lServer.BuscarFechaServidor()).Message;
            // The message starts with the ServiceModel exception's full type name, followed by the
            // text asking the user to log in again.
            Assert.StartsWith("System.ServiceModel.", lMensaje);
            Assert.Contains("El tiempo de inactividad", lMensaje);
            // The second failed call leaves the channel faulted.
            Assert.Throws<COMException>(() => lServer.BuscarFechaServidor());
            // Dispose must not throw on the faulted channel, which it aborts.
            lServer.Dispose();
        }
    }
}
