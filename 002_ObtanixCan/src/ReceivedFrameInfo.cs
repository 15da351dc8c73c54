/*
 * Holds one frame read from the bus, its identifier and data bytes, both set only by the
 * constructor.
 */
using System;

namespace Obtanix.Can
{
    /// <summary>
    /// A frame read from the bus.
    /// </summary>
    public class ReceivedFrameInfo
    {
        public ReceivedFrameInfo(CanIdentifier identifier, Byte[] data, DateTime timeStamp)
        {
            Identifier = identifier;
            // The array is stored as given, not copied, so later changes to it show through Data.
            Data = data;
        }

        public CanIdentifier Identifier { get; private set; }

        public Byte[] Data { get; private set; }
    }
}
