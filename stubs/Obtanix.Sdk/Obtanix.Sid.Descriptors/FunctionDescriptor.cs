// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function.
namespace Obtanix.Sid.Descriptors
{
    public class FunctionDescriptor : FunctionDescriptorBase
    {
    }
}
