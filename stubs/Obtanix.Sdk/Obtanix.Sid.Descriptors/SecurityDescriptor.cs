// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the security levels a device application defines.
namespace Obtanix.Sid.Descriptors
{
    public class SecurityDescriptor
    {
    }
}
