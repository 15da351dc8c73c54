// Stands in for the Obtanix SDK (Obtanix.Sid): a parameter description document (SID): the descriptions of a device application's parameters.
using System;
using System.Collections;
using Obtanix.DataAccess;

namespace Obtanix.Sid
{
    public interface ISidDocument : IDisposable
    {
        ApplicationIdentifier Identifier { get; }

        string Specification { get; }

        /// <summary>ParameterDescriptor values keyed by ParameterName.</summary>
        IDictionary ParameterDescriptors { get; }

        IDictionary ArrayDescriptors { get; }

        IDictionary LookupTableDescriptors { get; }

        IDictionary LogicManagerDescriptors { get; }

        IDictionary GroupDescriptors { get; }

        uint? IdentifierAddress { get; }

        bool IsMostSignificantByteFirst { get; }

        NonVolatileProtocolType NonVolatileProtocol { get; }
    }
}
