// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): what the kinds of function description share.
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public abstract class FunctionDescriptorBase : IFunctionDescriptor
    {
        public ParameterDescriptor InvokeParameterDescriptor { get; }

        public TextValue InvokeValue { get; }

        public IList<ParameterDescriptor> ParameterDescriptors { get; }
    }
}
