// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the named values of an enumeration.
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class EnumerationDescriptor
    {
        public class EnumerationElement
        {
            public EnumerationElement(string name, int value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }

            public int Value { get; }
        }

        public EnumerationDescriptor(IEnumerable<EnumerationElement> elements)
        {
            Elements = new List<EnumerationElement>(elements);
        }

        public IList<EnumerationElement> Elements { get; }
    }
}
