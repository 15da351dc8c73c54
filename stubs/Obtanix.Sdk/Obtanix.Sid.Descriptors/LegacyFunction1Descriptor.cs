// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the first legacy kind (several arguments).
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction1Descriptor : FunctionDescriptorBase
    {
        public LegacyFunction1Descriptor(ParameterDescriptor invokeParameterDescriptor, TextValue invokeValue, IEnumerable<ParameterDescriptor> parameterDescriptors)
            : base(invokeParameterDescriptor, invokeValue, parameterDescriptors)
        {
        }
    }
}
