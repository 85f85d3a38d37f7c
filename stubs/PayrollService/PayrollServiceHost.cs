// Stand-in for the payroll WCF service, which can't be had here. It speaks the wire format of
// NetTcpBinding(SecurityMode.None) itself, since no WCF server package is served for .NET:
// - a TcpListener on 127.0.0.1, one session and one PayrollServiceStandIn per connection;
// - framing: the preamble records Version 0x00, Mode 0x01, Via 0x02, KnownEncoding 0x03 and
//   PreambleEnd 0x0C, answered with PreambleAck 0x0B; then SizedEnvelope 0x06 both ways; End
//   0x07 is answered with 0x07 and closes the connection. A length is 7 bits a byte, low first;
// - messages in the binary session encoding, dispatched by Action to the IPayrollService method
//   and answered with its ReplyAction; a FaultException goes back as a SOAP fault;
// - a session that is not logged in gets a fault for every operation but ProgramLogin.
// It prints one line per request: the operation and the session's user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using PayrollBridge.ServiceReference;

namespace PayrollService
{
    /// <summary>
    /// A request whose Action no operation of IPayrollService declares makes Despachar throw
    /// outside its try. The exception ends that session's task and closes the connection with no
    /// reply. A WCF service would instead answer with an ActionNotSupported fault.
    /// </summary>
    public class PayrollServiceHost
    {
        static string Namespace = typeof(IPayrollService).GetCustomAttribute<ServiceContractAttribute>().Namespace;

        TcpListener listener;
        List<TcpClient> sesiones = new List<TcpClient>();

        public static void Main(string[] args)
        {
            new PayrollServiceHost().Start(int.Parse(args[0]));
            Console.WriteLine("Servicio de nómina (stand-in) en net.tcp://127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            TcpListener escucha = listener;
            Task.Run(() => Aceptar(escucha));
        }

        /// <summary>
        /// Closes the listener and every open session.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            lock (sesiones)
            {
                sesiones.ForEach(s => s.Close());
                sesiones.Clear();
            }
        }

        private void Aceptar(TcpListener escucha)
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    lock (sesiones)
                    {
                        sesiones.Add(cliente);
                    }
                    Task.Run(() => Atender(cliente));
                }
            }
            catch (SocketException)
            {
                // Stop closed the listener.
            }
        }

        private void Atender(TcpClient cliente)
        {
            PayrollServiceStandIn servicio = new PayrollServiceStandIn();
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
            try
            {
                using (cliente)
                {
                    Stream red = cliente.GetStream();
                    while (true)
                    {
                        switch (red.ReadByte())
                        {
                            // The values of the Version, Mode, Via and KnownEncoding records are
                            // read and ignored. A WCF service checks them and can answer an
                            // unsupported version, mode, address or encoding with a fault record.
                            case 0x00: Leer(red, 2); break;
                            case 0x01: case 0x03: Leer(red, 1); break;
                            case 0x02: Leer(red, LeerLongitud(red)); break;
                            case 0x0C: red.WriteByte(0x0B); break;
                            case 0x06:
                                Message pedido = encoder.ReadMessage(new ArraySegment<byte>(Leer(red, LeerLongitud(red))), buffers);
                                ArraySegment<byte> respuesta = encoder.WriteMessage(Despachar(servicio, pedido, encoder.MessageVersion), int.MaxValue, buffers);
                                red.WriteByte(0x06);
                                EscribirLongitud(red, respuesta.Count);
                                red.Write(respuesta.Array, respuesta.Offset, respuesta.Count);
                                break;
                            case 0x07: red.WriteByte(0x07); return;
                            default: return;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                // The client or Stop closed the connection.
            }
        }

        private static Message Despachar(PayrollServiceStandIn servicio, Message pedido, MessageVersion version)
        {
            MethodInfo metodo = typeof(IPayrollService).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == pedido.Headers.Action);
            OperationContractAttribute operacion = metodo.GetCustomAttribute<OperationContractAttribute>();
            Type[] conocidos = metodo.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(a => a.Type).ToArray();
            ParameterInfo[] parametros = metodo.GetParameters();
            object[] argumentos = new object[parametros.Length];
            Console.WriteLine(metodo.Name + " " + servicio.Usuario);

            using (XmlDictionaryReader cuerpo = pedido.GetReaderAtBodyContents())
            {
                cuerpo.ReadStartElement(metodo.Name, Namespace);
                foreach (ParameterInfo p in parametros.Where(p => !p.IsOut))
                {
                    argumentos[p.Position] = Serializador(p.ParameterType, p.Name, conocidos).ReadObject(cuerpo);
                }
            }

            Message respuesta;
            try
            {
                if (servicio.Usuario == null && metodo.Name != "ProgramLogin")
                {
                    throw new FaultException("Debe ingresar con ProgramLogin antes de llamar " + metodo.Name);
                }
                object resultado = metodo.Invoke(servicio, argumentos);
                respuesta = Message.CreateMessage(version, operacion.ReplyAction, new Cuerpo(escritor =>
                {
                    escritor.WriteStartElement(metodo.Name + "Response", Namespace);
                    if (metodo.ReturnType != typeof(void))
                    {
                        Serializador(metodo.ReturnType, metodo.Name + "Result", conocidos).WriteObject(escritor, resultado);
                    }
                    foreach (ParameterInfo p in parametros.Where(p => p.ParameterType.IsByRef))
                    {
                        Serializador(p.ParameterType, p.Name, conocidos).WriteObject(escritor, argumentos[p.Position]);
                    }
                    escritor.WriteEndElement();
                }));
            }
            catch (Exception ex) when ((ex.InnerException ?? ex) is FaultException)
            {
                FaultException falla = (FaultException)(ex.InnerException ?? ex);
                respuesta = Message.CreateMessage(version, falla.Code, falla.Message, operacion.ReplyAction);
            }
            respuesta.Headers.RelatesTo = pedido.Headers.MessageId;
            return respuesta;
        }

        private static DataContractSerializer Serializador(Type tipo, string nombre, Type[] conocidos)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Namespace, conocidos);
        }

        private static byte[] Leer(Stream red, int cantidad)
        {
            byte[] datos = new byte[cantidad];
            red.ReadExactly(datos);
            return datos;
        }

        private static int LeerLongitud(Stream red)
        {
            int valor = 0;
            for (int desplazamiento = 0; ; desplazamiento += 7)
            {
                int b = red.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                valor |= (b & 0x7F) << desplazamiento;
                if ((b & 0x80) == 0)
                {
                    return valor;
                }
            }
        }

        private static void EscribirLongitud(Stream red, int valor)
        {
            while (valor >= 0x80)
            {
                red.WriteByte((byte)(valor | 0x80));
                valor >>= 7;
            }
            red.WriteByte((byte)valor);
        }

        private class Cuerpo : BodyWriter
        {
            Action<XmlDictionaryWriter> escribir;

            public Cuerpo(Action<XmlDictionaryWriter> escribir) : base(true)
            {
                this.escribir = escribir;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                escribir(writer);
            }
        }
    }
}
