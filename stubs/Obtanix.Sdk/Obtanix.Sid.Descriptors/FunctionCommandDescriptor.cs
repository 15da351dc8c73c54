// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): a command a device function carries out.
namespace Obtanix.Sid.Descriptors
{
    public class FunctionCommandDescriptor
    {
    }
}
