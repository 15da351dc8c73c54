// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a 32-bit whole number shown by the names of an enumeration; its text is the element name.
using System;
using System.Globalization;
using System.Linq;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class EnumeratedIntegerDescriptor : IDataTypeDescriptor
    {
        public EnumeratedIntegerDescriptor(EnumerationDescriptor enumeration)
        {
            Enumeration = enumeration;
        }

        public EnumerationDescriptor Enumeration { get; }

        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            var element = Enumeration.Elements.FirstOrDefault(e => e.Name == value.AsString());
            if (element == null)
                throw new FormatException("Not an element of the enumeration: " + value);
            stream.WriteInt32(element.Value);
        }

        /// <summary>A value with no element is given as its number.</summary>
        public TextValue ReadValueFromStream(DataStream stream)
        {
            int number = stream.ReadInt32();
            var element = Enumeration.Elements.FirstOrDefault(e => e.Value == number);
            return new TextValue(element != null ? element.Name : number.ToString(CultureInfo.InvariantCulture));
        }
    }
}
