// Stands in for the Obtanix SDK (Obtanix.DataAccess): how a device application saves settings to non-volatile memory.
namespace Obtanix.DataAccess
{
    public enum NonVolatileProtocolType
    {
        Servlink,
        ResetFlagWrite
    }
}
