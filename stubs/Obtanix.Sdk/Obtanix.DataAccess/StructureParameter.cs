// Stands in for the Obtanix SDK (Obtanix.DataAccess): a structure parameter (a record of typed fields): its description and the protocol cache that holds its value.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public class StructureParameter
    {
        public StructureParameter(IBasicParameterValueCache cache, StructureParameterDescriptor descriptor, ParameterWriteScheduler writeScheduler)
        {
        }
    }
}
