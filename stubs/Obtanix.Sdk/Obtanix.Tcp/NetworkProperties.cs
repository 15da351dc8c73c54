// Stands in for the Obtanix SDK (Obtanix.Tcp): the settings of a TCP/IP network: the devices it connects to.
namespace Obtanix.Tcp
{
    public class NetworkProperties
    {
        /// <summary>A device on the network: host name or address and TCP port.</summary>
        public class DeviceIdentifier
        {
            public DeviceIdentifier(string host, int port)
            {
                Host = host;
                Port = port;
            }

            public string Host { get; }

            public int Port { get; }

            public override string ToString()
            {
                return Host + ":" + Port;
            }
        }
    }
}
