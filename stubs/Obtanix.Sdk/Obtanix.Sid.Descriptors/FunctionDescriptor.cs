// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function.
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public class FunctionDescriptor : FunctionDescriptorBase
    {
        public FunctionDescriptor(ParameterDescriptor invokeParameterDescriptor, TextValue invokeValue, IEnumerable<ParameterDescriptor> parameterDescriptors)
            : base(invokeParameterDescriptor, invokeValue, parameterDescriptors)
        {
        }
    }
}
