// Stands in for the Obtanix SDK (Obtanix.Xcp.Operation): turns values into device bytes and back.
using System;
using System.Globalization;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Xcp.Operation
{
    internal static class ValueCoding
    {
        /// <summary>The value's bytes; throws FormatException or OverflowException when the text does not fit the type.</summary>
        public static byte[] Encode(TextValue value, DeviceDataType type, bool isLittleEndian)
        {
            int bitCount = type.ByteCount * 8;
            long bits;
            if (type.IsFloat)
            {
                bits = BitConverter.ToInt32(BitConverter.GetBytes(float.Parse(value.AsString(), NumberStyles.Float, value.Culture)), 0);
            }
            else
            {
                bits = long.Parse(value.AsString(), NumberStyles.Integer, value.Culture);
                long min = type.IsSigned ? -(1L << (bitCount - 1)) : 0;
                long max = type.IsSigned ? (1L << (bitCount - 1)) - 1 : (1L << bitCount) - 1;
                if (bits < min || bits > max)
                {
                    throw new OverflowException(value.AsString() + " does not fit in " + type.ByteCount + " bytes");
                }
            }
            byte[] bytes = new byte[type.ByteCount];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[isLittleEndian ? i : bytes.Length - 1 - i] = (byte)(bits >> (8 * i));
            }
            return bytes;
        }

        public static TextValue Decode(byte[] data, int offset, DeviceDataType type, bool isLittleEndian)
        {
            int count = type.ByteCount;
            long bits = 0;
            for (int i = 0; i < count; i++)
            {
                bits |= (long)data[offset + (isLittleEndian ? i : count - 1 - i)] << (8 * i);
            }
            if (type.IsFloat)
            {
                return new TextValue(BitConverter.ToSingle(BitConverter.GetBytes((int)bits), 0).ToString("R", CultureInfo.InvariantCulture));
            }
            if (type.IsSigned && bits >= 1L << (count * 8 - 1))
            {
                bits -= 1L << (count * 8);
            }
            return new TextValue(bits.ToString(CultureInfo.InvariantCulture));
        }
    }
}
