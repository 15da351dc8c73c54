// Stands in for the Obtanix SDK (Obtanix.DataAccess): makes the parameter objects of a protocol's session.
namespace Obtanix.DataAccess
{
    public interface IParameterBuilder
    {
    }
}
