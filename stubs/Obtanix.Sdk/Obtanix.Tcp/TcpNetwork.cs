// Stands in for the Obtanix SDK (Obtanix.Tcp): the TCP/IP network, named "TCP/IP": sessions with devices on it are
// made by the protocol its properties select.
using System;
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.Tcp
{
    public class TcpNetwork : INetwork, IDisposable
    {
        public const string Name = "TCP/IP";
        readonly ISynchronizeInvoke _synchronizingObject;

        public TcpNetwork(NetworkProperties properties, ISynchronizeInvoke synchronizingObject)
        {
            Properties = properties;
            _synchronizingObject = synchronizingObject;
        }

        public event Action<Device> DeviceCreated;

        public INetworkProperties Properties { get; }

        /// <summary>Every machine has a TCP/IP stack.</summary>
        public bool CanConnect
        {
            get { return true; }
        }

        public IParameterPollingGroup CreatePollingGroup()
        {
            return new ParameterPollingGroup(_synchronizingObject);
        }

        public void Dispose()
        {
            DeviceCreated = null;
        }
    }
}
