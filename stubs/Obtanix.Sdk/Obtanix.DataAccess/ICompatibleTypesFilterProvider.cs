// Stands in for the Obtanix SDK (Obtanix.DataAccess): tells which parameters an editor may offer.
namespace Obtanix.DataAccess
{
    public interface ICompatibleTypesFilterProvider
    {
    }
}
