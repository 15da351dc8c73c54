// Stands in for the Obtanix SDK (Obtanix.DataAccess): a parameter holding a device's list of events.
namespace Obtanix.DataAccess
{
    public interface IEventStatusParameter
    {
    }
}
