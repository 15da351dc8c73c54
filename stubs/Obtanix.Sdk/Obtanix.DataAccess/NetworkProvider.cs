// Stands in for the Obtanix SDK (Obtanix.DataAccess): the host's choice of network.
using System;

namespace Obtanix.DataAccess
{
    public class NetworkProvider : INetworkProvider
    {
        public event Action<INetwork> NetworkChanged;

        public void SelectNetwork(INetwork network)
        {
            NetworkChanged?.Invoke(network);
        }
    }
}
