// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a whole number of a given bit width, signed or not.
using System;
using System.Globalization;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class IntegerDescriptor : IDataTypeDescriptor
    {
        public IntegerDescriptor(int bitCount, bool isSigned)
        {
            BitCount = bitCount;
            IsSigned = isSigned;
        }

        public int BitCount { get; }

        public bool IsSigned { get; }

        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            stream.WriteNumber(Bits(value, BitCount, IsSigned), BitCount / 8);
        }

        /// <summary>
        /// The bits of the whole number in bitCount bits; OverflowException when it does not fit them.
        /// </summary>
        internal static ulong Bits(TextValue value, int bitCount, bool isSigned)
        {
            string text = value.AsString();
            if (isSigned)
            {
                long number = long.Parse(text, NumberStyles.Integer, value.Culture);
                if (bitCount < 64 && (number < -(1L << (bitCount - 1)) || number >= 1L << (bitCount - 1)))
                    throw new OverflowException(text + " does not fit a signed " + bitCount + "-bit integer.");
                return unchecked((ulong)number);
            }
            ulong unsignedNumber = ulong.Parse(text, NumberStyles.Integer, value.Culture);
            if (bitCount < 64 && unsignedNumber >> bitCount != 0)
                throw new OverflowException(text + " does not fit an unsigned " + bitCount + "-bit integer.");
            return unsignedNumber;
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            ulong bits = stream.ReadNumber(BitCount / 8);
            if (!IsSigned)
                return new TextValue(bits.ToString(CultureInfo.InvariantCulture));
            int unused = 64 - BitCount;
            return new TextValue((((long)bits << unused) >> unused).ToString(CultureInfo.InvariantCulture));
        }
    }
}
