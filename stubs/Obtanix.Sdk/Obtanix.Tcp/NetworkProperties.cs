// Stands in for the Obtanix SDK (Obtanix.Tcp): the settings of a TCP/IP network: the protocols it offers, the one
// selected and the devices it last connected to with it.
using System.Collections.Generic;
using Obtanix.DataAccess;

namespace Obtanix.Tcp
{
    public class NetworkProperties : INetworkProperties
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

        /// <summary>The first protocol is selected.</summary>
        public NetworkProperties(IList<ITcpApplicationProtocolFactory> protocols)
        {
            Protocols = protocols;
            SelectedProtocol = protocols.Count > 0 ? protocols[0] : null;
            LastConnectedDeviceIdsForSelectedProtocol = new DeviceIdentifier[0];
        }

        public IList<ITcpApplicationProtocolFactory> Protocols { get; }

        public ITcpApplicationProtocolFactory SelectedProtocol { get; set; }

        /// <summary>The devices a session connects to, the first one first.</summary>
        public DeviceIdentifier[] LastConnectedDeviceIdsForSelectedProtocol { get; set; }
    }
}
