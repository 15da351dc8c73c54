// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a structure parameter (a record of typed fields).
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class StructureParameterDescriptor : IParameterDescriptor
    {
        public ParameterName Name { get; }

        public CommunicationProperties CommunicationProperties { get; }

        public IDataTypeDescriptor DataTypeDescriptor { get; }

        public bool IsSetting { get; }
    }
}
