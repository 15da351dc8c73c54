// Stands in for the Obtanix SDK (Obtanix.DataAccess): where a host keeps the settings of its networks; networks ask
// for it through the host's IServiceProvider.
namespace Obtanix.DataAccess
{
    public interface INetworkPropertiesStore
    {
        /// <summary>The stored settings of the network, or defaultProperties when none are stored.</summary>
        INetworkProperties GetNetworkProperties(string networkName, INetworkProperties defaultProperties);
    }
}
