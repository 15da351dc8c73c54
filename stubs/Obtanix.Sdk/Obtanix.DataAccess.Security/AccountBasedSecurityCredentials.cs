// Stands in for the Obtanix SDK (Obtanix.DataAccess.Security): an account name and password for a device.
namespace Obtanix.DataAccess.Security
{
    public class AccountBasedSecurityCredentials
    {
        public AccountBasedSecurityCredentials(string name, string password)
        {
            Name = name;
            Password = password;
        }

        public string Name { get; }

        public string Password { get; }
    }
}
