// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a true/false value, one byte on the device; its text is Boolean.TrueString or Boolean.FalseString.
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class BooleanDescriptor : IDataTypeDescriptor
    {
        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            stream.WriteUInt8(bool.Parse(value.AsString()) ? (byte)1 : (byte)0);
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            return new TextValue((stream.ReadUInt8() != 0).ToString());
        }
    }
}
