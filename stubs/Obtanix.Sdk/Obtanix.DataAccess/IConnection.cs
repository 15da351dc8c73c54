// Stands in for the Obtanix SDK (Obtanix.DataAccess): a connection to one device that carries message exchanges.
using System;

namespace Obtanix.DataAccess
{
    public interface IConnection : IDisposable
    {
        event Action CommunicationFailed;

        event Action ReconnectionStarted;

        void Send(IMessageExchange exchange);

        void Send(IMessageExchange exchange, int priority);

        void AbortMessageExchange(IMessageExchange exchange);
    }
}
