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

        public TextValue TextValue
        {
            get { return _cache.TextValue; }
        }

        public void UpdateValue(int priority)
        {
            _cache.UpdateValue(priority);
        }

        public void WriteValue(TextValue value, WriteFinishedDelegate writeFinished)
        {
            _cache.WriteValue(value, writeFinished, 250, null);
        }

        public void WriteValue(LogicManagerValue value)
        {
            _cache.WriteValue(value, null, 250, null);
        }
    }
}
