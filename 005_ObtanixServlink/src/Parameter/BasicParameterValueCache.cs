/*
 * Passes the descriptor's Servlink handle and data type to ValueCache for reads. Unlike the
 * LogicManager and structure caches, it takes the write operation from its caller.
 */
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Servlink.Parameter
{
    /// <summary>
    /// The Servlink cache of a single parameter.
    /// </summary>
    internal class BasicParameterValueCache : ValueCache
    {
        public BasicParameterValueCache(DataAccess.ISession session, ParameterDescriptor descriptor, IWriteOperation writeOperation)
            : base(session, descriptor.CommunicationProperties.ServlinkHandle.Value, descriptor.DataTypeDescriptor, writeOperation)
        {
        }
    }
}
