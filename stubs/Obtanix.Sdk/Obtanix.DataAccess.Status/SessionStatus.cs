// Stands in for the Obtanix SDK (Obtanix.DataAccess.Status): the state a session's connection is in.
namespace Obtanix.DataAccess.Status
{
    public enum SessionStatus
    {
    }
}
