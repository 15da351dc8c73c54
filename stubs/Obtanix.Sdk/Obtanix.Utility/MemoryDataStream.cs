// Stands in for the Obtanix SDK: Obtanix.Utility.MemoryDataStream, a DataStream that collects its bytes in memory.
using System.IO;

namespace Obtanix.Utility
{
    public class MemoryDataStream : DataStream
    {
        public MemoryDataStream(bool isLittleEndian, bool ownsStream) : base(new MemoryStream(), isLittleEndian, ownsStream)
        {
        }

        /// <summary>
        /// Every byte written so far, whatever the current position.
        /// </summary>
        public byte[] EncodedData
        {
            get { return ((MemoryStream)BaseStream).ToArray(); }
        }
    }
}
