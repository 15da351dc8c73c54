// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a text value, sent as its UTF-8 length and bytes.
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class StringDescriptor : IDataTypeDescriptor
    {
        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            stream.WriteString(value.AsString());
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            return new TextValue(stream.ReadString());
        }
    }
}
