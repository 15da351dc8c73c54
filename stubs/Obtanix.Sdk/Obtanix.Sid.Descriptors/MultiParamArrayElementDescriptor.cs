// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): one element of an array made of separate device parameters.
using Obtanix.Sid.Descriptors.Addresses;

namespace Obtanix.Sid.Descriptors
{
    public class MultiParamArrayElementDescriptor
    {
        public CommunicationProperties CommunicationProperties { get; }

        public IDataTypeDescriptor DataType { get; }

        public uint? NonVolatileGroupId { get; }
    }
}
