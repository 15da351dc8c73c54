// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the third legacy kind (one argument).
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction3Descriptor : FunctionDescriptorBase
    {
        public LegacyFunction3Descriptor(ParameterDescriptor invokeParameterDescriptor, TextValue invokeValue, IEnumerable<ParameterDescriptor> parameterDescriptors)
            : base(invokeParameterDescriptor, invokeValue, parameterDescriptors)
        {
        }
    }
}
