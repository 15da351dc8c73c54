// Stands in for the Obtanix SDK (Obtanix.DataAccess): writes exported parameter values in some file format.
namespace Obtanix.DataAccess
{
    public interface IExportFormatter
    {
    }
}
