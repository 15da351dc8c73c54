// Stands in for the Obtanix SDK (Obtanix.DataAccess): what a view shows about a parameter's value.
namespace Obtanix.DataAccess
{
    public enum ParameterStatus
    {
        Inactive,
        Valued,
        ReadRestricted
    }
}
