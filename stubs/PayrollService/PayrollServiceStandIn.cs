/*
 * Answers the IPayrollService operations from their own input. The dataset calls record each
 * provider name once, in order of first use, for AS_GetProviderNames. Most payroll calls hand back
 * the array they got and return its length.
 */
using System;
using System.Collections.Generic;
using PayrollBridge.ServiceReference;

namespace PayrollService
{
    /// <summary>
    /// Stand-in for the payroll service, one object per session: ProgramLogin logs the session in
    /// as the first item of pDataIN, and every answer is computed from the request it gets.
    /// </summary>
    public class PayrollServiceStandIn : IPayrollService
    {
        /// <summary>
        /// The user logged in on this session; null until ProgramLogin succeeds.
        /// </summary>
        public string Usuario;
        List<string> proveedores = new List<string>();

        private object Usa(string ProviderName, object respuesta)
        {
            if (!proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
            return respuesta;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            return Usa(ProviderName, Delta);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Usa(ProviderName, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Usa(ProviderName, Data);
        }

        /// <summary>
        /// One comma-separated string, since the contract gives this operation no known types
        /// to carry an array.
        /// </summary>
        public object AS_GetProviderNames()
        {
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Usa(ProviderName, ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Usa(ProviderName, Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Usa(ProviderName, null);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            string usuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(usuario))
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            Usuario = usuario;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Generic(pDataIN, out pDataOUT, out pStError);
        }

        public int DiasTrabajados(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Generic(pDataIn, out pDataOut, out pStError);
        }

        public int ValidarImgGnTexpr(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Generic(pDataIn, out pDataOut, out pStError);
        }

        private int Generic(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            return Generic(pDataIN, out pDataOUT);
        }
    }
}
