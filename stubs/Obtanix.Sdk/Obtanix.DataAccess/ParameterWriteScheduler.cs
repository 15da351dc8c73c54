// Stands in for the Obtanix SDK (Obtanix.DataAccess): orders the writes a parameter document makes.
namespace Obtanix.DataAccess
{
    public class ParameterWriteScheduler
    {
    }
}
