/*
 * Builds a ValueCache for a structure descriptor on its Servlink handle and data type. Writes go
 * directly through a ServlinkWriteOperation on the same handle.
 */
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// The Servlink cache of a StructureParameter parameter.
    /// </summary>
    internal class StructureParameterValueCache : ValueCache
    {
        public StructureParameterValueCache(ISession session, StructureParameterDescriptor descriptor)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor,
                new ServlinkWriteOperation(descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, session))
        {
        }
    }
}
