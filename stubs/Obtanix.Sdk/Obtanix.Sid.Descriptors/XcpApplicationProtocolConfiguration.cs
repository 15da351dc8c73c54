// Stands in for the Obtanix SDK (Obtanix.Sid.Descriptors): how a device application is reached over XCP.
namespace Obtanix.Sid.Descriptors
{
    public class XcpApplicationProtocolConfiguration
    {
    }
}
