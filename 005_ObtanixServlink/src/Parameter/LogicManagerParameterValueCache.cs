/*
 * Builds a ValueCache for a LogicManager descriptor that reads and writes the descriptor's
 * Servlink handle. Writes go straight out as a ServlinkWriteOperation, with no step before them.
 */
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// The Servlink cache of a LogicManager parameter.
    /// </summary>
    internal class LogicManagerParameterValueCache : ValueCache
    {
        public LogicManagerParameterValueCache(ISession session, LogicManagerDescriptor descriptor)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor,
                new ServlinkWriteOperation(descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, session))
        {
        }
    }
}
