// Stands in for the Obtanix SDK (Obtanix.DataAccess): the settings of a network, kept between runs by a store.
namespace Obtanix.DataAccess
{
    public interface INetworkProperties
    {
    }
}
