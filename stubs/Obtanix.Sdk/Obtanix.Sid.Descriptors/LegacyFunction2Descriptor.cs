// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the second legacy kind (one argument).
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction2Descriptor : FunctionDescriptorBase
    {
        public LegacyFunction2Descriptor(ParameterDescriptor invokeParameterDescriptor, TextValue invokeValue, IEnumerable<ParameterDescriptor> parameterDescriptors)
            : base(invokeParameterDescriptor, invokeValue, parameterDescriptors)
        {
        }
    }
}
