// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): one attribute of the entries of an event list.
namespace Obtanix.Sid.Descriptors
{
    public interface IEventAttributeDescriptor
    {
        /// <summary>A constant attribute is described, not read from the device.</summary>
        bool IsConstant { get; }

        IDataTypeDescriptor DataTypeDescriptor { get; }
    }
}
