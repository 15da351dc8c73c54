// Stands in for the Obtanix SDK (Obtanix.DataAccess): a communication session with one device.
using System;

namespace Obtanix.DataAccess
{
    public interface ISession
    {
        bool IsConnected { get; }

        event Action<ISession> Disposed;

        event Action<ISession> Reconnecting;
    }
}
