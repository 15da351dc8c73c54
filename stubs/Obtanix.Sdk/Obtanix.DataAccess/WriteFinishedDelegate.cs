// Stands in for the Obtanix SDK (Obtanix.DataAccess): called when a requested write has finished.
namespace Obtanix.DataAccess
{
    public delegate void WriteFinishedDelegate(bool succeeded);
}
