// Stands in for the Obtanix SDK (Obtanix.DataAccess): an object tied to one parameter by name.
using Obtanix.Sid.Descriptors;

namespace Obtanix.DataAccess
{
    public interface IParameterAssociate
    {
        ParameterName ParameterName { get; set; }
    }
}
