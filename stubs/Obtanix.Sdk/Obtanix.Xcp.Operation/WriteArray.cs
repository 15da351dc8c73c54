// Stands in for the Obtanix SDK (Obtanix.Xcp.Operation): downloads consecutive array elements to device memory,
// in blocks of at most the connection's block size.
using System;
using System.Linq;
using System.Threading;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;

namespace Obtanix.Xcp.Operation
{
    public class WriteArray : XcpOperation
    {
        private readonly uint mAddress;
        private readonly bool mIsLittleEndian;
        private readonly int mMaximumBlockSize;
        private readonly int mMinimumBlockSeperationTime;
        private readonly IArrayDescriptor mDescriptor;

        public WriteArray(uint address, bool isLittleEndian, int maximumBlockSize, int minimumBlockSeperationTime, uint beginIndex,
                          TextValue[] values, IDataTypeDescriptor dataTypeDescriptor, Action<XcpOperation> finished) : base(finished)
        {
            mAddress = address;
            mIsLittleEndian = isLittleEndian;
            mMaximumBlockSize = maximumBlockSize;
            mMinimumBlockSeperationTime = minimumBlockSeperationTime;
            BeginIndex = beginIndex;
            Values = values;
            mDescriptor = (IArrayDescriptor)dataTypeDescriptor;
        }

        /// <summary>The index of the first element written.</summary>
        public uint BeginIndex { get; }

        public TextValue[] Values { get; }

        internal override bool Run(Connection connection)
        {
            var stream = new MemoryDataStream(mIsLittleEndian, true);
            try
            {
                foreach (TextValue value in Values)
                {
                    mDescriptor.DeviceDataType.WriteValueToStream(value, stream);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return false;
            }
            byte[] data = stream.EncodedData;
            for (int offset = 0; offset < data.Length; offset += mMaximumBlockSize)
            {
                if (offset > 0)
                {
                    Thread.Sleep(mMinimumBlockSeperationTime);
                }
                if (!connection.Download(mAddress + (uint)offset, data.Skip(offset).Take(mMaximumBlockSize).ToArray()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
