using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Obtanix.DataAccess;
using Obtanix.Utility;

namespace Obtanix.Servlink.Tcp
{
    /// <summary>
    /// Carries message exchanges to a device over a connected socket: each request goes out as a
    /// Request packet, and the device answers the requests in the order they were sent. A request
    /// not answered in time fails the connection. The connect reply holds the device's largest
    /// request and reply (2 bytes each) and its application identifier (a string).
    /// </summary>
    public sealed class Connection : IConnection, Reader.IListener
    {
        const int ReplyTimeoutMillisec = 2000;
        const int LargeReplyTimeoutMillisec = 6000;
        const int TimeoutCheckMillisec = 100;

        readonly Socket _socket;
        readonly Stream _output;
        readonly Reader _reader;
        readonly ISynchronizeInvoke _synchronizingObject;
        readonly Queue<SentMessageExchange> _sentExchanges = new Queue<SentMessageExchange>();
        readonly Utility.Timer _timeoutTimer;
        bool _isDisposed;

        public event Action CommunicationFailed;
        public event Action ReconnectionStarted;

        Connection(Socket socket, int requestByteCountLimit, ApplicationIdentifier applicationIdentifier, ISynchronizeInvoke synchronizingObject)
        {
            _socket = socket;
            ApplicationIdentifier = applicationIdentifier;
            _synchronizingObject = synchronizingObject;
            var stream = new NetworkStream(socket, true);
            _output = new BufferedStream(stream, Math.Max(requestByteCountLimit, Packet.MinimumRequestPacketSize));
            _reader = new Reader(stream, this);
            _timeoutTimer = new Utility.Timer(CheckTimeout, null) { Interval = TimeoutCheckMillisec, SynchronizingObject = synchronizingObject };
            _timeoutTimer.Start();
        }

        /// <summary>
        /// Takes over the socket once the device has answered the connect packet.
        /// </summary>
        public static Connection CreateConnection(Socket socket, DataStream connectReply, ISynchronizeInvoke synchronizingObject)
        {
            int requestByteCountLimit = connectReply.ReadUInt16();
            connectReply.ReadUInt16();
            var applicationIdentifier = new ApplicationIdentifier(connectReply.ReadString());
            return new Connection(socket, requestByteCountLimit, applicationIdentifier, synchronizingObject);
        }

        public ApplicationIdentifier ApplicationIdentifier { get; }

        public void Send(IMessageExchange exchange)
        {
            Send(exchange, 250);
        }

        /// <summary>
        /// Requests go out in the order sent; the priority does not reorder them on one socket.
        /// </summary>
        public void Send(IMessageExchange exchange, int priority)
        {
            if (_isDisposed)
            {
                Trace.WriteLine(GetType() + ".Send() called after dispose().");
                return;
            }
            var sent = new SentMessageExchange(exchange, exchange.IsLarge ? LargeReplyTimeoutMillisec : ReplyTimeoutMillisec);
            try
            {
                lock (_sentExchanges)
                {
                    _sentExchanges.Enqueue(sent);
                    sent.Send(_output);
                }
            }
            catch (IOException e)
            {
                Trace.WriteLine(e, "Servlink.Tcp");
                IndicateCommunicationFailed();
            }
        }

        /// <summary>
        /// The device still answers an aborted request; its reply is read in turn and dropped.
        /// </summary>
        public void AbortMessageExchange(IMessageExchange exchange)
        {
            exchange.Abort();
        }

        public void AcceptConnect(DataStream serviceData)
        {
            // a connect reply after the connection is made is ignored
        }

        public void AcceptMessage(DataStream serviceData)
        {
            SentMessageExchange sent;
            lock (_sentExchanges)
            {
                if (_sentExchanges.Count == 0)
                {
                    Trace.WriteLine("Reply without a request.", "Servlink.Tcp");
                    return;
                }
                sent = _sentExchanges.Dequeue();
                sent.StoreReply(serviceData);
            }
            if (_synchronizingObject != null)
                _synchronizingObject.BeginInvoke((Action)sent.DeliverReply, new object[0]);
            else
                sent.DeliverReply();
        }

        public void AcceptTransportError()
        {
            Trace.WriteLine("Bad packet from the device.", "Servlink.Tcp");
        }

        void CheckTimeout()
        {
            SentMessageExchange oldest;
            lock (_sentExchanges)
                oldest = _sentExchanges.Count > 0 ? _sentExchanges.Peek() : null;
            if (oldest == null || !oldest.IsTimedout)
                return;
            Trace.WriteLine(oldest + " got no reply in time.", "Servlink.Tcp");
            IndicateCommunicationFailed();
        }

        void IndicateCommunicationFailed()
        {
            var handler = CommunicationFailed;
            Dispose();
            handler?.Invoke();
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            CommunicationFailed = null;
            ReconnectionStarted = null;
            _timeoutTimer.Dispose();
            _reader.Dispose();
            _socket.Close();
        }
    }
}
