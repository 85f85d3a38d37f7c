/*
 * Exposes the payroll WCF service to COM clients by forwarding each call over a single session
 * channel, converting COM values such as DBNull and untyped arrays into the object[] shapes the
 * service contract expects. Set_Appserver must run first because it creates that channel, and
 * ProgramLogin records the login data so a lost session can be rebuilt. On a communication error
 * in some methods, or a timeout in a few, InicializaServer reopens the channel, logs in again with
 * the stored data and retries the call once. Most other failures are rethrown as COMException, and
 * Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;

using System.Runtime.InteropServices;
using PayrollBridge.ServiceReference;
using Midas;

namespace PayrollBridge
{
    /// <summary>
    /// Registered for COM under this ProgId with an AutoDual class interface, so clients can create
    /// it by name and call its members either late-bound or through the vtable.
    /// </summary>
    [ComVisible(true), Guid("C0B5D2EA-23F0-4B6B-898D-63A31C197701"),ProgId("KNmRLiDeBD.KNmRLiDe"), ClassInterface(ClassInterfaceType.AutoDual)]

    public class PayrollComBridge : IPayrollBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Session-expired text appended after the exception type name when a communication error
        /// or timeout is reported instead of retried, telling the user to sign in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; //Colocar Mensaje de error de tiempo de conexion
        
        /// <summary>
        /// Session channel to the service. It stays null until Set_Appserver runs, and a call made
        /// before that fails with a NullReferenceException, which the general handlers wrap in a
        /// COMException.
        /// </summary>
        IPayrollService com;

        // metodos para reconexion cuando la sesión ha caido por tiempo
        object g_data_in;
        /// <summary>
        /// These fields, together with g_data_in above, keep the last login arguments and the
        /// connection target, so InicializaServer can rebuild the session without the COM caller
        /// supplying them again.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_aplicacion;
        string g_ambiente;

        /// <summary>
        /// Reconnects using the stored application and environment, then replays the last
        /// ProgramLogin input. Because ProgramLogin turns communication errors and timeouts into a
        /// result of 1 with error text, that text becomes the COMException message here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_aplicacion, g_ambiente);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) //Si manda error el inicio de Sesión
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Conecta con WCF
        /// </summary>
        /// <param name="aplicacion">Aplicación (Corresponde a cada software)</param>
        /// <param name="ambiente">Ambiente (Producción, Prueba, Desarrollo). Correspondientes a cada servidor que debe conectar</param>
        public void Set_Appserver(string aplicacion, string ambiente)
        {
            // Stored before the channel is built, so InicializaServer can repeat this call with
            // the same target.
            g_aplicacion = aplicacion;
            g_ambiente = ambiente;
            // Any previous channel is aborted before the new one replaces it, so neither a reconnect
            // nor a repeated call leaves its connection open.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The casts to IClientChannel in this class depend on Channel returning a WCF client
            // channel object.
            com = new ServiceWrapper<IPayrollService>(aplicacion, ambiente).Channel;
        }



        /// <summary>
        ////Implementacion de interfaz para AppServer
        /// </summary>

        #region Inicio IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its handler has to come
            // first. Otherwise an error reported by the service would trigger a reconnect and
            // retry instead of reaching the caller.
            try
            {
                object aplicarUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (aplicarUpdates == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return aplicarUpdates;
                }
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On a dropped connection the session is rebuilt and the update is sent once more.
                // This retry runs outside any handler, so a second failure reaches the COM caller
                // as thrown, without COMException wrapping.
                InicializaServer();
                object aplicarUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aplicarUpdates == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return aplicarUpdates;
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout also rebuilds the session and retries, as in AS_GetRecords and
                // EjecutarSQL; most other methods report a timeout with Message instead.
                InicializaServer();
                object aplicarUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aplicarUpdates == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return aplicarUpdates;
                }
            }
            catch (Exception ex)
            {
                // Any other exception becomes a COMException whose text is the exception type name
                // joined directly to its message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes CommandText and Params to the string and object[] the contract takes, then
        /// returns the service's record data. The caller's Params is reset to the empty string
        /// after each successful call.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull is first replaced by an empty string, so the wrapping below sends { "" }
            // instead of a DBNull element.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arrParams;
            // An object[] is passed through unchanged, and any other single value is wrapped. For
            // example, Params = 5 becomes { 5 }, and a null Params becomes { null }.
            if (Params is object[] && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[]{ Params };
            }

            try
            {
                object reporte = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Whatever the service returns through arrParams is not copied back; the COM
                // caller's Params is set to the empty string instead.
                Params = "";
                return reporte;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object reporte = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return reporte;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object reporte = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return reporte;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Data must be DBNull or an object[], and DBNull is sent as { "" }. The cast runs before
        /// the try block, so any other type raises InvalidCastException directly instead of a
        /// COMException, while a null Data casts to null and is passed on.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            if (!(Data is DBNull))
            {
                objData = (object[])Data;
            }
            else
            {
                objData = new object[]{ "" };
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a dropped connection is retried here; a timeout is reported with Message
                // without reconnecting.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion, unlike Data in AS_DataRequest, because this
        /// contract operation accepts a plain object.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only provider call with no reconnect path. A dropped connection is rethrown as a
        /// COMException carrying only the WCF message, and a timeout reports Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Changes the service makes to Params and OwnerData flow back to the COM caller
                // through these ref arguments.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion Fin IAppServer Members

        #region inicio Implementacion de metodos

        /// <summary>
        /// A dropped connection or a timeout is reported rather than thrown: the result is 1,
        /// p_txtError holds the exception message and p_data_out holds the integer 0.
        /// InicializaServer treats any result of 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so a later reconnect replays this input even
                // if this attempt fails.
                g_data_in = p_data_in;
                object[] v_data_in = (object[])p_data_in;
                object[] v_data_out;
                int respuesta = com.ProgramLogin(v_data_in, out v_data_out, out p_txtError);
                p_data_out = v_data_out;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }, and anything else must be an object[], cast outside the
        /// try. Neither a dropped connection nor a timeout is retried; both are reported with
        /// Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            if (pDataIN is DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0]="";
            }
            else
            {
                arrDataIN = (object[])pDataIN;
            }

            try
            {
                object[] arrDataOUT;
                int valorRetorno = com.Generic(arrDataIN,out arrDataOUT);
                pDataOUT = arrDataOUT;
                return valorRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. In this and the later methods, error texts join the
        /// exception type name and message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName  + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try, so any other type surfaces
        /// as a COMException naming InvalidCastException, and a null reference casts to null and is
        /// passed on.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrdtPrograma = (object[])pArrPrograma;
                object[] arrDataOUT;
                com.BuscarPathProgramaArreglo(arrdtPrograma, pStParams, pStTipUsua, pStCodUsua,out arrDataOUT);
                pDataOUT = arrDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; no reconnect is attempted for any
        /// failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                return com.GenerarRMT(arrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array and expects no reply data; failures are reported as COMException
        /// without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The one method of this group that rebuilds the session and retries once on both a
        /// dropped connection and a timeout. The input is cast again in each handler because
        /// variables declared in the try block are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int respuesta = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int respuesta = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return respuesta;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int respuesta = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return respuesta;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts the input, forwards it, copies the output array into pDataOut and returns the
        /// service's integer code, with no retry on any failure.
        /// </summary>
        public int DiasTrabajados(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIn;
                object[] arrDataOUT;
                int respuesta = com.DiasTrabajados(arrDataIN, out arrDataOUT, out pStError);
                pDataOut = arrDataOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +  Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int ValidarImgGnTexpr(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIn;
                object[] arrDataOUT;
                int respuesta = com.ValidarImgGnTexpr(arrDataIN, out arrDataOUT, out pStError);
                pDataOut = arrDataOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion fin Implementacion de metodos

        #region inicio Eventos del cliente

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion inicio Eventos del cliente
        #region inicio Dispose

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, because Close on it throws, so it is
        /// aborted; otherwise Close ends the session. com keeps the closed channel, so calls after
        /// Dispose fail until Set_Appserver builds a new one.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        #endregion fin Dispose
    }

}
