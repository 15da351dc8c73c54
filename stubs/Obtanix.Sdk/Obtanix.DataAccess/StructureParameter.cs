// Stands in for the Obtanix SDK (Obtanix.DataAccess): a structure parameter (a record of typed fields): its description and the protocol cache that holds its value.
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class StructureParameter
    {
        readonly IBasicParameterValueCache _cache;

        public StructureParameter(IBasicParameterValueCache cache, StructureParameterDescriptor descriptor, ParameterWriteScheduler writeScheduler)
        {
            _cache = cache;
            Descriptor = descriptor;
        }

        public StructureParameterDescriptor Descriptor { get; }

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
    }
}
