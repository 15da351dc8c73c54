// Stands in for the Obtanix SDK (Obtanix.IO.Dio.Cts.Serial): the baud rate of a serial line.
namespace Obtanix.IO.Dio.Cts.Serial
{
    public enum BaudRateMode
    {
        AutoDetection
    }
}
