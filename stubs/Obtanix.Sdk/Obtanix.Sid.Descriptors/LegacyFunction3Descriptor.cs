// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the third legacy kind (one argument).
namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction3Descriptor : FunctionDescriptorBase
    {
    }
}
