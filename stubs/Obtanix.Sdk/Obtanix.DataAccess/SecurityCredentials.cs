// Stands in for the Obtanix SDK (Obtanix.DataAccess): a password for a device security level.
namespace Obtanix.DataAccess
{
    public class SecurityCredentials
    {
        public SecurityCredentials(int securityLevel, string password)
        {
        }
    }
}
