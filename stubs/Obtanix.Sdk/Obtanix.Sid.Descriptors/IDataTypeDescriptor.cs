// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): the data type of a parameter.
namespace Obtanix.Sid.Descriptors
{
    public interface IDataTypeDescriptor
    {
    }
}
