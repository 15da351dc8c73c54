// Stands in for the Obtanix SDK (Obtanix.DataAccess): names the application a device runs.
namespace Obtanix.DataAccess
{
    public class ApplicationIdentifier
    {
        readonly string _identifier;

        public ApplicationIdentifier(string identifier)
        {
            _identifier = identifier;
        }

        public override string ToString()
        {
            return _identifier;
        }
    }
}
