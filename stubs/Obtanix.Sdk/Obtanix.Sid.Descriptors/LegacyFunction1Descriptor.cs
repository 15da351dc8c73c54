// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the description of a device function of the first legacy kind (several arguments).
namespace Obtanix.Sid.Descriptors
{
    public class LegacyFunction1Descriptor : FunctionDescriptorBase
    {
    }
}
