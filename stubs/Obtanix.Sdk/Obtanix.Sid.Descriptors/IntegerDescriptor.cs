// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a whole number of a given bit width, signed or not.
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
            string text = value.AsString();
            ulong bits = IsSigned ? unchecked((ulong)long.Parse(text, NumberStyles.Integer, value.Culture)) : ulong.Parse(text, NumberStyles.Integer, value.Culture);
            stream.WriteNumber(bits, BitCount / 8);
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
