// Stands in for the Obtanix SDK (Obtanix.DataAccess): an object tied to one device by name.
namespace Obtanix.DataAccess
{
    public interface IDeviceAssociate
    {
        DeviceName DeviceName { get; set; }
    }
}
