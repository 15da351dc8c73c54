// Stands in for a network of the Obtanix SDK (Obtanix.DataAccess): the host adds devices to it, and its polling
// groups poll on timers.
using System;
using System.ComponentModel;

namespace Obtanix.DataAccess
{
    public class SimulatedNetwork : INetwork
    {
        readonly ISynchronizeInvoke _synchronizingObject;

        /// <summary>A null synchronizing object polls on timer threads.</summary>
        public SimulatedNetwork(ISynchronizeInvoke synchronizingObject)
        {
            _synchronizingObject = synchronizingObject;
        }

        public event Action<Device> DeviceCreated;

        public IParameterPollingGroup CreatePollingGroup()
        {
            return new ParameterPollingGroup(_synchronizingObject);
        }

        public bool CanConnect
        {
            get { return true; }
        }

        public INetworkProperties Properties
        {
            get { return null; }
        }

        public void AddDevice(Device device)
        {
            DeviceCreated?.Invoke(device);
        }
    }
}
