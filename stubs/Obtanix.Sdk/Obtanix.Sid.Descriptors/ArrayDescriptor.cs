// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): an array of elements of one device data type.
namespace Obtanix.Sid.Descriptors
{
    public class ArrayDescriptor : IArrayDescriptor
    {
        public ArrayDescriptor(DeviceDataType deviceDataType, int size)
        {
            DeviceDataType = deviceDataType;
            Size = size;
        }

        public int Size { get; }

        public DeviceDataType DeviceDataType { get; }
    }
}
