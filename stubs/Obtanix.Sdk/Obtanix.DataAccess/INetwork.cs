// Stands in for the Obtanix SDK (Obtanix.DataAccess): a communication network that devices are found on.
using System;

namespace Obtanix.DataAccess
{
    public interface INetwork
    {
        event Action<Device> DeviceCreated;

        IParameterPollingGroup CreatePollingGroup();

        /// <summary>True when the network's adapter is present, so sessions can be made on it.</summary>
        bool CanConnect { get; }

        /// <summary>The network's settings: which devices and protocol a session uses.</summary>
        INetworkProperties Properties { get; }
    }
}
