// Stands in for the Obtanix SDK (Obtanix.Sid): a SID as a session uses it: how settings are saved and which functions the application has.
using System.Collections.Generic;
using System.Linq;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Sid
{
    public class SidDocument
    {
        public SidDocument(NonVolatileProtocolType nonVolatileProtocol, IEnumerable<IFunctionDescriptor> functionDescriptors)
        {
            NonVolatileProtocol = nonVolatileProtocol;
            FunctionDescriptors = functionDescriptors.ToDictionary(function => function.InvokeParameterDescriptor.Name);
        }

        public NonVolatileProtocolType NonVolatileProtocol { get; }

        /// <summary>The functions, keyed by the name of their invoke parameter.</summary>
        public Dictionary<ParameterName, IFunctionDescriptor> FunctionDescriptors { get; }

        /// <summary>
        /// The function run for a non-volatile group before one of its settings is written
        /// (reset-flag protocol); null when the application has none.
        /// </summary>
        public FunctionDescriptor NonVolatileGroupPrepareFunction { get; set; }
    }
}
