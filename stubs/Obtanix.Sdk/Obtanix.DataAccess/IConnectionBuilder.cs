// Stands in for the Obtanix SDK (Obtanix.DataAccess): makes (and remakes) the connection to a device.
using System;
using System.ComponentModel;
using Obtanix.DataAccess.Status;

namespace Obtanix.DataAccess
{
    public interface IConnectionBuilder
    {
        ISynchronizeInvoke SynchronizingObject { get; }

        string ConnectionIdentifier { get; }

        object Credentials { get; }

        void CreateConnection(Action<IConnection> finished, CredentialsRequiredDelegate credentialsRequired, Action<SessionStatus> statusChanged);

        void WaitForReconnect(Action<IConnection> finished, Action<SessionStatus> statusChanged);

        void Reconnect(Action<IConnection> finished, Action<SessionStatus> statusChanged);
    }
}
