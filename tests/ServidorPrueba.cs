using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using KBpRpepmBD;

namespace KBpRpepmBD.Tests
{
    /// <summary>
    /// The stand-in server, run with mono on a free loopback port until the tests are done.
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        public readonly string Puerto = PuertoLibre();
        Process g_proceso;

        public ServidorPrueba()
        {
            Iniciar();
        }

        public static string PuertoLibre()
        {
            TcpListener lLibre = new TcpListener(IPAddress.Loopback, 0);
            lLibre.Start();
            string lPuerto = ((IPEndPoint)lLibre.LocalEndpoint).Port.ToString();
            lLibre.Stop();
            return lPuerto;
        }

        /// <summary>
        /// Starts the stand-in and waits for the line that says it listens.
        /// </summary>
        public void Iniciar()
        {
            string lExe = Path.Combine(AppContext.BaseDirectory, "KBpRpepmWCF", "KBpRpepmWCF.exe");
            g_proceso = Process.Start(new ProcessStartInfo("mono", lExe + " " + Puerto) { RedirectStandardOutput = true });
            g_proceso.StandardOutput.ReadLine();
        }

        public void Detener()
        {
            g_proceso.Kill();
            g_proceso.WaitForExit();
        }

        /// <summary>
        /// Holds the stand-in with SIGSTOP: it takes the requests and answers none until it is killed.
        /// </summary>
        public void Suspender()
        {
            Process.Start("kill", "-STOP " + g_proceso.Id).WaitForExit();
        }

        /// <summary>
        /// A KBpRpepm pointed at the stand-in, as a host creates it, after a login as pUsuario.
        /// </summary>
        public KBpRpepm Conectar(string pUsuario = "usuario")
        {
            KBpRpepm lServer = new KBpRpepm();
            lServer.Set_Appserver("localhost", Puerto);
            object lDataOut;
            string lError;
            lServer.ProgramLogin(new object[] { pUsuario }, out lDataOut, out lError);
            return lServer;
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
