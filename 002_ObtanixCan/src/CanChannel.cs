using System;
using System.ComponentModel;

namespace Obtanix.Can
{
    /// <summary>
    /// Carries the channel so one handler can serve several channels.
    /// </summary>
    public delegate void CanMessageReceived(ICanChannel channel, ReceivedFrameInfo frameInfo);
    public delegate Boolean ContainsSessionDelegate(String sessionId);

    
    /// <summary>
    ///   Supports sending and receiving messages over the CAN bus.
    /// </summary>
    public interface ICanChannel : IDisposable
    {
        /// <summary>
        ///   Raised by listener when a CAN message is received.
        /// </summary>
        event CanMessageReceived MessageReceived;

        /// <summary>
        ///   Raised by listener when unrecoverable failure occurs.
        /// </summary>
        event Action<String> UnrecoverableError;

        /// <summary>
        /// This is only supported for RP1210 interfaces.
        /// </summary>
        void ReceiveFilterAllow(UInt32 idPattern, UInt32 mask, Boolean isExtended);

        /// <summary>
        /// Sends a CAN message.
        /// </summary>
        /// <param name="identifier">Identifier</param>
        /// <param name="data">8 bit unsigned byte array containing up to 8 unsigned bytes</param>
        void Send(CanIdentifier identifier, Byte[] data);

        /// <summary>
        /// Shown to users and used to tell channels apart; for Kvaser it includes channel number,
        /// rate and card serial.
        /// </summary>
        String Identifier { get; }
        Boolean IsDisposed { get; }
        /// <summary>
        /// Drops frames queued for sending and receiving on the channel.
        /// </summary>
        void Clear();
    }

    /// <summary>
    ///   Base of the CAN channels: raises MessageReceived and UnrecoverableError for the derived
    ///   channel, marks the channel disposed on Dispose (CheckDisposed throws after that) and keeps
    ///   the object that marshals calls onto the owner's thread.
    /// </summary>
    public abstract class CanChannel : ICanChannel
    {
        private readonly ISynchronizeInvoke _synchronizingObject;

        protected CanChannel(ISynchronizeInvoke synchronizingObject, ICanApplicationProtocolFactory applicationProtocolFactory)
        {
            _synchronizingObject = synchronizingObject;
        }

        public event CanMessageReceived MessageReceived;

        public event Action<String> UnrecoverableError;

        public abstract String Identifier { get; }

        public Boolean IsDisposed { get; private set; }

        /// <summary>
        ///   Marshals calls onto the owner's thread.
        /// </summary>
        protected ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
        }

        public abstract void ReceiveFilterAllow(UInt32 idPattern, UInt32 mask, Boolean isExtended);

        public abstract void Send(CanIdentifier identifier, Byte[] data);

        public abstract void Clear();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            IsDisposed = true;
        }

        protected void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        ///   Raises MessageReceived on the calling (receiving) thread.
        /// </summary>
        protected void OnMessageReceived(ReceivedFrameInfo frameInfo)
        {
            var handler = MessageReceived;
            if (handler != null)
            {
                handler(this, frameInfo);
            }
        }

        protected void SignalUnrecoverableError(String message)
        {
            var handler = UnrecoverableError;
            if (handler != null)
            {
                handler(message);
            }
        }
    }
}
