// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a device function: argument parameters, and the parameter written with the invoke value to run it.
using System.Collections.Generic;

namespace Obtanix.Sid.Descriptors
{
    public interface IFunctionDescriptor
    {
        ParameterDescriptor InvokeParameterDescriptor { get; }

        TextValue InvokeValue { get; }

        IList<ParameterDescriptor> ParameterDescriptors { get; }
    }
}
