// Stands in for the Obtanix SDK (Obtanix.DataAccess): asks the user for an account and password for the named connection; null means refused.
using System;
using Obtanix.DataAccess.Security;

namespace Obtanix.DataAccess
{
    public delegate void CredentialsRequiredDelegate(string connectionIdentifier, Action<AccountBasedSecurityCredentials> credentialsSupplied);
}
