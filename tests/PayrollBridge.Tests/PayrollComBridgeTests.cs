using System;
using System.Runtime.InteropServices;
using PayrollBridge;
using PayrollService;
using Xunit;

namespace PayrollBridge.Tests
{
    /// <summary>
    /// Starts the payroll service stand-in in-process on the port of src/servers.xml, and connects
    /// bridges to it as the legacy client does.
    /// </summary>
    public class ServicioFixture : IDisposable
    {
        public const int Puerto = 8090;
        public PayrollServiceHost Servicio = new PayrollServiceHost();

        public ServicioFixture()
        {
            Servicio.Start(Puerto);
        }

        /// <summary>
        /// Returns a bridge already logged in as ana, which the caller must dispose. The assertion
        /// fails the calling test right here if the service does not answer the login.
        /// </summary>
        public PayrollComBridge Ingresar()
        {
            PayrollComBridge bridge = new PayrollComBridge();
            bridge.Set_Appserver("Nomina", "Desarrollo");
            object dataOut;
            string txtError;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out txtError));
            return bridge;
        }

        public void Dispose()
        {
            Servicio.Stop();
        }
    }

    public class PayrollComBridgeTests : IClassFixture<ServicioFixture>
    {
        ServicioFixture fixture;

        public PayrollComBridgeTests(ServicioFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ProgramLogin_LogsInAUserAndAnswersOneForAnEmptyUser()
        {
            using (PayrollComBridge bridge = new PayrollComBridge())
            {
                bridge.Set_Appserver("Nomina", "Desarrollo");
                object dataOut;
                string txtError;

                Assert.Equal(1, bridge.ProgramLogin(new object[] { "", "secreto" }, out dataOut, out txtError));
                Assert.Equal("Usuario no indicado", txtError);

                Assert.Equal(0, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out txtError));
                Assert.Equal(new object[] { "ana", "secreto" }, (object[])dataOut);
                Assert.Equal("", txtError);
            }
        }

        [Fact]
        public void ProgramLogin_WithoutArrayOrBeforeSetAppserver_ThrowsCOMException()
        {
            using (PayrollComBridge bridge = new PayrollComBridge())
            {
                object dataOut;
                string txtError;
                // Before Set_Appserver there is no server to call. The second case passes a plain
                // string where the test expects an array.
                Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());

                bridge.Set_Appserver("Nomina", "Desarrollo");
                Assert.Throws<COMException>(() => bridge.ProgramLogin("ana", out dataOut, out txtError));
            }
        }

        [Fact]
        public void DatasetCalls_TurnDBNullAndPlainValuesIntoArrays()
        {
            using (PayrollComBridge bridge = fixture.Ingresar())
            {
                int recsOut;
                object parametros = DBNull.Value;
                object ownerData = null;
                Assert.Equal(new object[] { "" }, (object[])bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parametros, ref ownerData));
                Assert.Equal("", parametros);
                Assert.Equal(1, recsOut);

                parametros = "Activos";
                Assert.Equal(new object[] { "Activos" }, (object[])bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData));

                int errorCount;
                Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("Empleados", null, 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);

                Assert.Equal(new object[] { "" }, (object[])bridge.AS_DataRequest("Cargos", DBNull.Value));
                // DBNull for Data is wrapped like Params, but a plain string is not. That case
                // surfaces as InvalidCastException, not COMException.
                Assert.Throws<InvalidCastException>(() => bridge.AS_DataRequest("Cargos", "Activos"));
            }
        }

        [Fact]
        public void DatasetCalls_AnswerFromWhatWasSent()
        {
            using (PayrollComBridge bridge = fixture.Ingresar())
            {
                object ownerData = "dueño";
                Assert.Equal("Empleados", bridge.AS_GetParams("Empleados", ref ownerData));
                Assert.Equal(new object[] { 7, "Ana" }, (object[])bridge.AS_RowRequest("Cargos", new object[] { 7, "Ana" }, 1, ref ownerData));

                object parametros = new object[] { 2026 };
                bridge.AS_Execute("Nomina", "CERRAR", ref parametros, ref ownerData);
                Assert.Equal(new object[] { 2026 }, (object[])parametros);
                Assert.Equal("dueño", ownerData);

                Assert.Equal("Empleados,Cargos,Nomina", bridge.AS_GetProviderNames());
            }
        }

        [Fact]
        public void PayrollOperations_ReturnWhatTheServiceComputed()
        {
            using (PayrollComBridge bridge = fixture.Ingresar())
            {
                object dataOut;
                string stError;
                object[] datos = new object[] { "E01", 30, 1500.5 };

                // DBNull is sent as { "" }, so Generic returns its length, 1, and dataOut echoes
                // it.
                Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, (object[])dataOut);
                Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                bridge.BuscarPathProgramaArreglo(datos, "p", "A", "ana", out dataOut);
                Assert.Equal(datos, (object[])dataOut);
                // datos has three items, so every call that returns the array's length gives 3.
                Assert.Equal(3, bridge.GenerarRMT(datos));
                bridge.AsignaEmpresa(datos);
                bridge.ActualizarSalidas("NM001");

                Assert.Equal(3, bridge.EjecutarSQL(datos, out dataOut, out stError));
                Assert.Equal(datos, (object[])dataOut);
                Assert.Equal("", stError);
                Assert.Equal(3, bridge.DiasTrabajados(datos, out dataOut, out stError));
                Assert.Equal(datos, (object[])dataOut);
                Assert.Equal(3, bridge.ValidarImgGnTexpr(datos, out dataOut, out stError));
                Assert.Equal(datos, (object[])dataOut);
            }
        }

        [Fact]
        public void DroppedSession_ReconnectsAndReplaysTheLogin()
        {
            using (PayrollComBridge bridge = fixture.Ingresar())
            {
                int recsOut;
                object parametros = "Activos";
                object ownerData = null;
                object dataOut;
                string stError;

                fixture.Servicio.Stop();
                fixture.Servicio.Start(ServicioFixture.Puerto);
                COMException error = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
                Assert.Equal(new object[] { "Activos" }, (object[])bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData));

                fixture.Servicio.Stop();
                fixture.Servicio.Start(ServicioFixture.Puerto);
                // After this restart the first call succeeds, returning the length, 1, of the
                // one-item array.
                Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out stError));

                // With the service down the replayed login fails, and so does the call.
                fixture.Servicio.Stop();
                try
                {
                    // With the listener stopped, the call throws, while a direct ProgramLogin
                    // answers 1 instead of throwing.
                    Assert.Throws<COMException>(() => bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData));
                    Assert.Equal(1, bridge.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out stError));
                }
                finally
                {
                    // Restarting here keeps the shared service up for the other tests even when an
                    // assertion above fails.
                    fixture.Servicio.Start(ServicioFixture.Puerto);
                }
            }
        }

        [Fact]
        public void ServiceFault_BecomesCOMExceptionWithItsText()
        {
            using (PayrollComBridge bridge = new PayrollComBridge())
            {
                bridge.Set_Appserver("Nomina", "Desarrollo");
                COMException error = Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[] { 1 }));
                Assert.Equal("Debe ingresar con ProgramLogin antes de llamar GenerarRMT", error.Message);
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            PayrollComBridge bridge = fixture.Ingresar();
            bridge.Dispose();
            // Once disposed, the bridge throws COMException on a call instead of answering.
            Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
        }
    }
}
