using System;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Arguments: the symbol handle (4 bytes), the byte count (2 bytes) and the encoded value. No result.
    /// </summary>
    public class WriteValue : Request
    {
        readonly uint _handle;
        readonly byte[] _data;

        /// <summary>The data stream holds the value as the data type encodes it.</summary>
        public WriteValue(uint handle, DataStream data, IDataTypeDescriptor dataType, Action<Request> finished) : base(ServiceId.WriteValue, finished)
        {
            _handle = handle;
            data.Position = 0;
            _data = data.ReadBytes((int)data.Length);
        }

        protected override void WriteArguments(DataStream stream)
        {
            stream.WriteUInt32(_handle);
            stream.WriteUInt16((ushort)_data.Length);
            stream.WriteBytes(_data);
        }
    }
}
