// Stands in for the Obtanix SDK (Obtanix.DataAccess): gives the passwords that unlock device security levels while
// an application is programmed.
namespace Obtanix.DataAccess
{
    public interface ISecurityPasswordProvider
    {
    }
}
