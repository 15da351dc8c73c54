// Stands in for the Obtanix SDK (Obtanix.DataAccess): told when the parameters of a device become available.
namespace Obtanix.DataAccess
{
    public interface IParameterDocumentUser
    {
        void ParametersAvailable(IParameterDocument paramDocument, IParameterPollingGroup pollingGroup);
    }
}
