// Stands in for the Obtanix SDK (Obtanix.DataAccess): told why a save failed.
namespace Obtanix.DataAccess
{
    public delegate void SaveFailedDelegate(string error);
}
