// Stands in for the Obtanix SDK (Obtanix.DataAccess): registers its parameter document users with a registry.
namespace Obtanix.DataAccess
{
    public interface IParameterDocumentUserRegistryUser
    {
        void Register(ParameterDocumentUserRegistry registry, ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider);

        void Unregister(ParameterDocumentUserRegistry registry);
    }
}
