// Written for this build: Servlink's own BasicParameterValueCache, the Servlink cache of a single parameter, missing from the first commit.
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    internal class BasicParameterValueCache : ValueCache
    {
        public BasicParameterValueCache(DataAccess.ISession session, ParameterDescriptor descriptor, IWriteOperation writeOperation)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, writeOperation)
        {
        }
    }
}
