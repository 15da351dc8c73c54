// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the second legacy kind (one argument).
namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction2Descriptor : FunctionDescriptorBase
    {
    }
}
