// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the data type of a parameter.
using Obtanix.Sid;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public interface IDataTypeDescriptor
    {
        /// <summary>Writes the value in the device encoding of this type.</summary>
        void WriteValueToStream(TextValue value, DataStream stream);

        /// <summary>Reads one value in the device encoding of this type.</summary>
        TextValue ReadValueFromStream(DataStream stream);
    }
}
