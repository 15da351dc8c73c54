// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): how a value is stored in device memory.
namespace Obtanix.Sid.Descriptors
{
    public class DeviceDataType
    {
        public static readonly DeviceDataType UInt8 = new DeviceDataType(1, false, false);
        public static readonly DeviceDataType Int8 = new DeviceDataType(1, true, false);
        public static readonly DeviceDataType UInt16 = new DeviceDataType(2, false, false);
        public static readonly DeviceDataType Int16 = new DeviceDataType(2, true, false);
        public static readonly DeviceDataType UInt32 = new DeviceDataType(4, false, false);
        public static readonly DeviceDataType Int32 = new DeviceDataType(4, true, false);
        public static readonly DeviceDataType Float32 = new DeviceDataType(4, true, true);

        private DeviceDataType(int byteCount, bool isSigned, bool isFloat)
        {
            ByteCount = byteCount;
            IsSigned = isSigned;
            IsFloat = isFloat;
        }

        public int ByteCount { get; }

        public bool IsSigned { get; }

        public bool IsFloat { get; }
    }
}
