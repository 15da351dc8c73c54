// Stands in for the Obtanix SDK (Obtanix.DataAccess): a communication network that devices are found on.
using System;

namespace Obtanix.DataAccess
{
    public interface INetwork
    {
        event Action<Device> DeviceCreated;

        IParameterPollingGroup CreatePollingGroup();
    }
}
