// Stands in for the Obtanix SDK (Obtanix.DataAccess): the client of the shared serial host that owns a serial port. Here the
// device at the other end of the line is in process, a function that answers each request (null: no answer); the
// host's events are raised on the synchronizing object the client was activated with.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Obtanix.DataAccess
{
    public class SharedSerialClient
    {
        readonly Func<byte[], byte[]> _device;
        readonly ISynchronizeInvoke _synchronizingObject;
        readonly HashSet<ushort> _aborted = new HashSet<ushort>();
        volatile bool _closed;

        public SharedSerialClient(Func<byte[], byte[]> device, ISynchronizeInvoke synchronizingObject)
        {
            _device = device;
            _synchronizingObject = synchronizingObject;
        }

        public event Action<ushort, byte[], DateTime> MessagesExchanged;
        public event Action Reconnecting;
        public event Action<DiagnosticEventEnum, string> DiagnosticEvent;
        public event Action OwnershipAcquired;

        /// <summary>
        /// Sends the request on a worker thread and raises MessagesExchanged with the reply. A request the device does
        /// not answer within the timeout is sent again up to retries times (255: without end), each a Retry
        /// diagnostic, and then completes with a null reply. An aborted exchange completes with nothing.
        /// </summary>
        public void ExchangeMessages(ushort exchangeId, byte[] request, float timeoutSeconds, byte retries, ushort priority)
        {
            lock (_aborted)
                _aborted.Remove(exchangeId);
            ThreadPool.QueueUserWorkItem(state =>
            {
                byte[] reply = _device(request);
                for (int attempt = 0; reply == null && !_closed && (retries == 255 || attempt < retries); attempt++)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(timeoutSeconds));
                    Raise(() => DiagnosticEvent?.Invoke(DiagnosticEventEnum.Retry, "No reply within " + timeoutSeconds + " s"));
                    reply = _device(request);
                }
                Raise(() =>
                {
                    lock (_aborted)
                        if (_aborted.Contains(exchangeId))
                            return;
                    MessagesExchanged?.Invoke(exchangeId, reply, DateTime.Now);
                });
            });
        }

        public void AbortMessageExchanges(ushort[] exchangeIds)
        {
            lock (_aborted)
                _aborted.UnionWith(exchangeIds);
        }

        /// <summary>Nothing is raised after the client is closed.</summary>
        public void Close()
        {
            _closed = true;
        }

        void Raise(Action raise)
        {
            if (_closed)
                return;
            try
            {
                _synchronizingObject.BeginInvoke(raise, null);
            }
            catch (InvalidOperationException)
            {
                // the synchronizing object (a form) is closed: nobody listens any more
            }
        }
    }
}
