using System;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Arguments: the symbol handle (4 bytes), the first index (4 bytes) and the most entries wanted
    /// (2 bytes). Result: the entry count (2 bytes) and the entries in the structure's encoding. A
    /// first index past the end is answered with result code 2.
    /// </summary>
    public class ReadArray : Request
    {
        readonly uint _handle;
        readonly StructureDescriptor _entry;
        readonly int _beginIndex;
        readonly ushort _maxCount;

        public ReadArray(uint handle, StructureDescriptor entry, int beginIndex, ushort maxCount, Action<Request> finished) : base(ServiceId.ReadArray, finished)
        {
            _handle = handle;
            _entry = entry;
            _beginIndex = beginIndex;
            _maxCount = maxCount;
        }

        public TextValue[] Values { get; private set; }

        protected override void WriteArguments(DataStream stream)
        {
            stream.WriteUInt32(_handle);
            stream.WriteInt32(_beginIndex);
            stream.WriteUInt16(_maxCount);
        }

        protected override void ReadResult(DataStream stream)
        {
            var values = new TextValue[stream.ReadUInt16()];
            for (int i = 0; i < values.Length; i++)
                values[i] = _entry.ReadValueFromStream(stream);
            Values = values;
        }
    }
}
