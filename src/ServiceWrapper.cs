using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace KactusDiscovery
{
    /// <summary>
    /// Finds the server of an application and environment in servers.xml, beside the bridge
    /// assembly, and opens a channel of contract T to it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <param name="application">Aplicación (Corresponde a cada software)</param>
        /// <param name="environment">Ambiente (Producción, Prueba, Desarrollo)</param>
        public ServiceWrapper(string application, string environment)
        {
            string archivo = Path.Combine(Path.GetDirectoryName(typeof(ServiceWrapper<T>).Assembly.Location), "servers.xml");
            // An application and environment that the file does not hold fail here.
            string address = XDocument.Load(archivo).Root.Elements("server")
                .First(s => (string)s.Attribute("application") == application && (string)s.Attribute("environment") == environment)
                .Attribute("address").Value;
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address)).CreateChannel();
        }
    }
}
