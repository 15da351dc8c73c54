// Stands in for the Obtanix SDK (Obtanix.DataAccess): a logic manager parameter (a device's configurable logic expression): its description and the protocol cache that holds its value.
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class LogicManagerParameter : ILogicManagerParameter
    {
        readonly IBasicParameterValueCache _cache;

        public LogicManagerParameter(IBasicParameterValueCache cache, LogicManagerDescriptor descriptor, ParameterWriteScheduler writeScheduler)
        {
            _cache = cache;
            Descriptor = descriptor;
        }

        public LogicManagerDescriptor Descriptor { get; }

        public ParameterName Name
        {
            get { return Descriptor.Name; }
        }

        public void WriteValue(LogicManagerValue value)
        {
            _cache.WriteValue(value, null, 250, null);
        }
    }
}
