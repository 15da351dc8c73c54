// Stands in for the Obtanix SDK (Obtanix.Xcp.Operation): uploads a whole array from device memory.
using System;
using System.IO;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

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
            byte[] data = connection.Upload(mAddress, mDescriptor.Size * mDescriptor.DeviceDataType.ByteCount);
            if (data == null)
            {
                return false;
            }
            Value = mDescriptor.ReadValueFromStream(new DataStream(new MemoryStream(data), connection.IsLittleEndian, true));
            return true;
        }
    }
}
