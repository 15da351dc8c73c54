// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a record of fields of given data types, encoded one after another.
using System.Linq;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class StructureDescriptor : IDataTypeDescriptor
    {
        readonly IDataTypeDescriptor[] _fields;

        public StructureDescriptor(IDataTypeDescriptor[] fields)
        {
            _fields = fields;
        }

        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            for (int i = 0; i < _fields.Length; i++)
                _fields[i].WriteValueToStream(value.Elements[i], stream);
        }

        /// <summary>A value whose elements are the fields.</summary>
        public TextValue ReadValueFromStream(DataStream stream)
        {
            return new TextValue(_fields.Select(field => field.ReadValueFromStream(stream)).ToArray());
        }
    }
}
