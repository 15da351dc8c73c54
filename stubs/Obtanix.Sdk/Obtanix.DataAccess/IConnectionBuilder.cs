// Stands in for the Obtanix SDK (Obtanix.DataAccess): makes (and remakes) the connection to a device.
namespace Obtanix.DataAccess
{
    public interface IConnectionBuilder
    {
    }
}
