// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the data type of an array parameter.
namespace Obtanix.Sid.Descriptors
{
    public interface IArrayDescriptor : IDataTypeDescriptor
    {
        /// <summary>Number of elements.</summary>
        int Size { get; }

        /// <summary>How one element is stored on the device.</summary>
        DeviceDataType DeviceDataType { get; }

        /// <summary>An element's value in device units, for WriteValueToStream.</summary>
        TextValue UserToDevice(TextValue value);
    }
}
