// Stands in for the Obtanix SDK (Obtanix.DataAccess): an array parameter of a device.
namespace Obtanix.DataAccess
{
    public interface IArrayParameter : IBasicOrArrayParameter
    {
    }
}
