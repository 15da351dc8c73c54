using System;
namespace Obtanix.Can
{
    /// <summary>
    ///   Provides information about a CAN channel, like its name.
    ///   Allows configuration and creation of a CanChannel.
    /// </summary>
    public interface ICanChannelBuilder
    {
        /// <summary>
        /// Creates a channel, called when the user selects the channel.
        /// </summary>
        ICanChannel CreateChannel(ICanApplicationProtocolFactory applicaitonProtocolFactory, BaudRateMode baudRate);
        /// <summary>
        /// Returns the channel name such as NI-CAN0.
        /// </summary>
        String CanChannelIdentifier { get; }
    }

}
