// Written for this build: Servlink's own StructureParameterValueCache, the Servlink cache of a StructureParameter parameter, missing from the first commit.
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    internal class StructureParameterValueCache : ValueCache
    {
        public StructureParameterValueCache(ISession session, StructureParameterDescriptor descriptor)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor,
                new ServlinkWriteOperation(descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, session))
        {
        }
    }
}
