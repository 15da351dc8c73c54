// Stands in for the Obtanix SDK (Obtanix.DataAccess): the client of the shared serial host that owns a serial port; here the device at
// the other end of the line is a function that answers each request (null: no answer).
using System;
using System.Collections.Generic;

namespace Obtanix.DataAccess
{
    public class SharedSerialClient
    {
        readonly Func<byte[], byte[]> _device;
        readonly HashSet<ushort> _aborted = new HashSet<ushort>();

        public SharedSerialClient(Func<byte[], byte[]> device)
        {
            _device = device;
        }

        public event Action<ushort, byte[], DateTime> MessagesExchanged;
        public event Action Reconnecting;
        public event Action<DiagnosticEventEnum, string> DiagnosticEvent;
        public event Action OwnershipAcquired;

        /// <summary>
        /// Sends the request and raises MessagesExchanged with the reply on a worker thread. A
        /// request the device does not answer is sent again up to retries times (255: without end),
        /// each a Retry diagnostic, and then completes with a null reply.
        /// </summary>
        public void ExchangeMessages(ushort exchangeId, byte[] request, float timeoutSeconds, byte retries, ushort priority)
        {
            lock (_aborted)
                _aborted.Remove(exchangeId);
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                byte[] reply = _device(request);
                for (int attempt = 0; reply == null && (retries == 255 || attempt < retries); attempt++)
                {
                    DiagnosticEvent?.Invoke(DiagnosticEventEnum.Retry, "No reply within " + timeoutSeconds + " s");
                    reply = _device(request);
                }
                lock (_aborted)
                    if (_aborted.Contains(exchangeId))
                        return;
                MessagesExchanged?.Invoke(exchangeId, reply, DateTime.Now);
            });
        }

        public void AbortMessageExchanges(ushort[] exchangeIds)
        {
            lock (_aborted)
                _aborted.UnionWith(exchangeIds);
        }

        public void Close()
        {
            MessagesExchanged = null;
        }
    }
}
