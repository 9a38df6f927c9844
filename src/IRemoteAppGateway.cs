/*
 * Declares the COM-visible interface, under a fixed GUID, that KBpRpepm implements; each member
 * there forwards to the matching service operation, taking loosely typed object parameters that
 * the implementation casts to object arrays.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KBpRpepmBD
{
    [Guid("D6B77C8C-DCB3-47A9-B942-207B6E65B7D7"), ComVisible(true)]
    public interface IRemoteAppGateway
    {
        /// <summary>
        /// Its implementation opens the channel all other members use.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int GenerarReporte(object pDataIn, out object pDataOut, out string pStError);
    }
}
