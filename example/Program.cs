using System;
using PayrollBridge;

namespace Example
{
    /// <summary>
    /// Plays the legacy client: connects to an application and environment, logs in as a user and,
    /// when logged in, asks for the server's date and one dataset.
    /// Uso: Example aplicacion ambiente usuario clave
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (PayrollComBridge bridge = new PayrollComBridge())
            {
                bridge.Set_Appserver(args[0], args[1]);
                object dataOut;
                string txtError;
                int respuesta = bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: " + respuesta + " " + txtError);
                if (respuesta == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
                    int recsOut;
                    object parametros = "Activos";
                    object ownerData = null;
                    object registros = bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                    Console.WriteLine("AS_GetRecords: " + string.Join(",", (object[])registros) + " (" + recsOut + " registros)");
                }
            }
        }
    }
}
