// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): an array whose elements are separate device parameters.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class MultiParameterArrayDescriptor : IDataTypeDescriptor
    {
        public ArrayList ElementDescriptors { get; }

        /// <summary>
        /// The limit for one element: an array limit gives its first element's value to every element.
        /// </summary>
        public RangeLimitDescriptor ElementRangeLimit(RangeLimitDescriptor arrayLimit)
        {
            if (arrayLimit == null || arrayLimit.Value.Elements == null)
                return arrayLimit;
            return new RangeLimitDescriptor(arrayLimit.Value.Elements[0]);
        }

        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            for (int i = 0; i < ElementDescriptors.Count; i++)
                ((MultiParamArrayElementDescriptor)ElementDescriptors[i]).DataType.WriteValueToStream(value.Elements[i], stream);
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            return new TextValue(ElementDescriptors.Cast<MultiParamArrayElementDescriptor>().Select(e => e.DataType.ReadValueFromStream(stream)).ToArray());
        }
    }
}
