// Written for this build: Servlink's own LogicManagerParameterValueCache, the Servlink cache of a LogicManager parameter, missing from the first commit.
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    internal class LogicManagerParameterValueCache : ValueCache
    {
        public LogicManagerParameterValueCache(ISession session, LogicManagerDescriptor descriptor)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor,
                new ServlinkWriteOperation(descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, session))
        {
        }
    }
}
