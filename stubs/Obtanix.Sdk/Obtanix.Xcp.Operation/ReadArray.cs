// Stands in for the Obtanix SDK (Obtanix.Xcp.Operation): uploads a whole array from device memory.
using System;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Xcp.Operation
{
    public class ReadArray : XcpOperation
    {
        private readonly uint mAddress;
        private readonly IArrayDescriptor mDescriptor;

        public ReadArray(uint address, IDataTypeDescriptor dataTypeDescriptor, Action<XcpOperation> finished) : base(finished)
        {
            mAddress = address;
            mDescriptor = (IArrayDescriptor)dataTypeDescriptor;
        }

        /// <summary>The array read, its elements in Elements; null until the read has succeeded.</summary>
        public TextValue Value { get; private set; }

        internal override bool Run(Connection connection)
        {
            int byteCount = mDescriptor.DeviceDataType.ByteCount;
            byte[] data = connection.Upload(mAddress, mDescriptor.Size * byteCount);
            if (data == null)
            {
                return false;
            }
            TextValue[] elements = new TextValue[mDescriptor.Size];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = ValueCoding.Decode(data, i * byteCount, mDescriptor.DeviceDataType, connection.IsLittleEndian);
            }
            Value = new TextValue(elements);
            return true;
        }
    }
}
