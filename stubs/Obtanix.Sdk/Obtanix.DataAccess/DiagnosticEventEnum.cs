// Stands in for the Obtanix SDK (Obtanix.DataAccess): kinds of trouble the shared serial host reports on a serial line.
namespace Obtanix.DataAccess
{
    public enum DiagnosticEventEnum
    {
        Retry,
        BadPacket,
        DeviceInitiatedRetry,
        FramingError
    }
}
