// Stands in for the Obtanix SDK (Obtanix.DataAccess): reports progress (count of total); returning true cancels.
namespace Obtanix.DataAccess
{
    public delegate bool ProgressDelegate(uint total, int count);
}
