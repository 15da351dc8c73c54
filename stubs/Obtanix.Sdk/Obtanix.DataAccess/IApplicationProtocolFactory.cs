// Stands in for the Obtanix SDK (Obtanix.DataAccess): a protocol layer that builds sessions with devices on a network.
namespace Obtanix.DataAccess
{
    public interface IApplicationProtocolFactory
    {
    }
}
