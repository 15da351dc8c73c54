// Stands in for the Obtanix SDK (Obtanix.Utilities): its timer. 002 imports the namespace and steers the name Timer
// to System.Threading.Timer, so nothing of this class is called.
namespace Obtanix.Utilities
{
    public class Timer
    {
    }
}
