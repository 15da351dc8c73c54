// Stands in for the Obtanix SDK (Obtanix.DataAccess): told when the parameters of a device become available, go away,
// or may be read or written otherwise (the session's security level changed).
namespace Obtanix.DataAccess
{
    public interface IParameterDocumentUser
    {
        void ParametersAvailable(IParameterDocument paramDocument, IParameterPollingGroup pollingGroup);

        void ParametersUnavailable(IParameterPollingGroup pollingGroup);

        void SecurityLevelChanged(IParameterPollingGroup pollingGroup);
    }
}
