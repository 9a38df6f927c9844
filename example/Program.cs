using System;
using KBpRpepmBD;

namespace Ejemplo
{
    /// <summary>
    /// Does what a desktop host does through COM: creates KBpRpepm, points it at the server, logs
    /// in and makes a few calls. Arguments: host, port and user (localhost, 8733, usuario).
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string lHost = args.Length > 0 ? args[0] : "localhost";
            string lPuerto = args.Length > 1 ? args[1] : "8733";
            string lUsuario = args.Length > 2 ? args[2] : "usuario";

            using (KBpRpepm lServer = new KBpRpepm())
            {
                lServer.Set_Appserver(lHost, lPuerto);
                object lDataOut;
                string lError;
                int lRes = lServer.ProgramLogin(new object[] { lUsuario }, out lDataOut, out lError);
                Console.WriteLine("ProgramLogin: " + lRes + " " + lError);
                if (lRes == 0)
                    return;

                int lErrores;
                object lOwnerData = null;
                lServer.AS_ApplyUpdates("Empleados", "Ana;Luis", 0, out lErrores, ref lOwnerData);
                Console.WriteLine("AS_ApplyUpdates Empleados: " + lErrores + " errores");
                Console.WriteLine("AS_GetProviderNames: " + lServer.AS_GetProviderNames());

                int lRecs;
                object lParams = DBNull.Value;
                Console.WriteLine("AS_GetRecords Empleados: " + lServer.AS_GetRecords("Empleados", -1, out lRecs, 0, null, ref lParams, ref lOwnerData));
                Console.WriteLine("BuscarFechaServidor: " + lServer.BuscarFechaServidor());
            }
        }
    }
}
