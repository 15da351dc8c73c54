using System;

namespace Obtanix.Can
{
    /// <summary>
    /// A frame read from the bus and when it was read.
    /// </summary>
    public class ReceivedFrameInfo
    {
        public ReceivedFrameInfo(CanIdentifier identifier, Byte[] data, DateTime timeStamp)
        {
            Identifier = identifier;
            Data = data;
            TimeStamp = timeStamp;
        }

        public CanIdentifier Identifier { get; private set; }

        public Byte[] Data { get; private set; }

        public DateTime TimeStamp { get; private set; }
    }
}
