// Stands in for the Obtanix SDK (Obtanix.Servlink.Serial): a Servlink network on a serial port, reached through the
// shared serial host's client.
using System;
using System.ComponentModel;
using Obtanix.DataAccess;
using Obtanix.IO.Dio.Cts.Serial;

namespace Obtanix.Servlink.Serial
{
    public class ServlinkSerialNetwork : INetwork, IDisposable
    {
        /// <summary>The settings of a serial Servlink network.</summary>
        public class NetworkProperties : INetworkProperties
        {
            public BaudRateMode BaudRateMode { get; set; }
        }

        readonly ISynchronizeInvoke _synchronizingObject;

        public ServlinkSerialNetwork(string portName, SharedSerialClient client, ISynchronizeInvoke synchronizingObject)
        {
            Client = client;
            _synchronizingObject = synchronizingObject;
        }

        public event Action<Device> DeviceCreated;

        public SharedSerialClient Client { get; }

        public INetworkProperties Properties { get; } = new NetworkProperties();

        public bool CanConnect
        {
            get { return Client != null; }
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
