// Stands in for the Obtanix SDK (Obtanix.DataAccess): the client of the shared serial host that owns a serial port. The
// host is not part of this build (SharedSerialHostActivation gives no client), so no client is made and nothing is exchanged.
using System;

namespace Obtanix.DataAccess
{
    public class SharedSerialClient
    {
        public event Action<ushort, byte[], DateTime> MessagesExchanged;
        public event Action Reconnecting;
        public event Action<DiagnosticEventEnum, string> DiagnosticEvent;
        public event Action OwnershipAcquired;

        public void ExchangeMessages(ushort exchangeId, byte[] request, float timeoutSeconds, byte retries, ushort priority)
        {
        }

        public void AbortMessageExchanges(ushort[] exchangeIds)
        {
        }

        public void Close()
        {
        }
    }
}
