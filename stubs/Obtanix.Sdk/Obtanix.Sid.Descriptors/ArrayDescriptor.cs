// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): an array of elements of one device data type.
using System.Linq;
using Obtanix.Sid;
using Obtanix.Utility;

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

        /// <summary>The elements one after another, each in the element encoding (a single value: that one element).</summary>
        public void WriteValueToStream(TextValue value, DataStream stream)
        {
            foreach (TextValue element in value.Elements ?? new[] { value })
                DeviceDataType.WriteValueToStream(element, stream);
        }

        /// <summary>Elements are kept in device units (the SID gives no scaling), so the value is unchanged.</summary>
        public TextValue UserToDevice(TextValue value)
        {
            return value;
        }

        public TextValue ReadValueFromStream(DataStream stream)
        {
            return new TextValue(Enumerable.Range(0, Size).Select(i => DeviceDataType.ReadValueFromStream(stream)).ToArray());
        }
    }
}
