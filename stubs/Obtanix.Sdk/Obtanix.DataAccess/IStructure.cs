// Stands in for the Obtanix SDK (Obtanix.DataAccess): one entry of an event list, a structure of attribute values.
namespace Obtanix.DataAccess
{
    public interface IStructure
    {
    }
}
