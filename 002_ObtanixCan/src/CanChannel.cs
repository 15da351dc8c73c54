using System;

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
}
