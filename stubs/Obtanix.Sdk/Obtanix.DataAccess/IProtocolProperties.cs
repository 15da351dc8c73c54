// Stands in for the Obtanix SDK (Obtanix.DataAccess): the settings a protocol layer connects with.
namespace Obtanix.DataAccess
{
    public interface IProtocolProperties
    {
    }
}
