// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): how a value is stored in device memory.
using System;
using System.Globalization;
using Obtanix.Sid;
using Obtanix.Utility;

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

        /// <summary>
        /// Writes the value in ByteCount bytes: a float as IEEE single, any other as a whole number (OverflowException
        /// when it does not fit).
        /// </summary>
        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            string text = value.AsString();
            ulong bits = IsFloat
                ? BitConverter.ToUInt32(BitConverter.GetBytes(float.Parse(text, NumberStyles.Float, value.Culture)), 0)
                : IntegerDescriptor.Bits(value, 8 * ByteCount, IsSigned);
            stream.WriteNumber(bits, ByteCount);
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            ulong bits = stream.ReadNumber(ByteCount);
            if (IsFloat)
                return new TextValue(BitConverter.ToSingle(BitConverter.GetBytes((uint)bits), 0).ToString("R", CultureInfo.InvariantCulture));
            if (IsSigned)
            {
                int unused = 64 - 8 * ByteCount;
                return new TextValue((((long)bits << unused) >> unused).ToString(CultureInfo.InvariantCulture));
            }
            return new TextValue(bits.ToString(CultureInfo.InvariantCulture));
        }
    }
}
