// Stands in for the Obtanix SDK: Obtanix.Sid.Descriptors.IParameterDescriptor, what every kind of parameter description has.
namespace Obtanix.Sid.Descriptors
{
    public interface IParameterDescriptor
    {
        ParameterName Name { get; }
    }
}
