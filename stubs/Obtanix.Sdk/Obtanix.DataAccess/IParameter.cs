// Stands in for the Obtanix SDK (Obtanix.DataAccess): any parameter, of a device or of a settings file.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IParameter
    {
        ParameterName Name { get; }
    }
}
