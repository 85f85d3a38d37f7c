/*
 * Declares the COM-visible interface, fixed by its Guid, that PayrollComBridge implements. Arrays
 * cross it as untyped object values, and several operations report status through an integer
 * result or an out error string.
 */
using System;
using System.Runtime.InteropServices;

namespace PayrollBridge
{
    [Guid("36A3F8D2-C98A-4A8F-9F71-F6F16935CC50"), ComVisible(true)]
    public interface IPayrollBridge
    {
        /// <summary>
        /// Must be called first, because the implementing class builds its service channel here.
        /// </summary>
        void Set_Appserver(string aplicacion, string ambiente);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int DiasTrabajados(object pDataIn, out object pDataOut, out string pStError);
        int ValidarImgGnTexpr(object pDataIn, out object pDataOut, out string pStError);
    }
}
