// Stands in for the Obtanix SDK (Obtanix.DataAccess): tells which network a tool currently uses.
using System;

namespace Obtanix.DataAccess
{
    public interface INetworkProvider
    {
        event Action<INetwork> NetworkChanged;
    }
}
