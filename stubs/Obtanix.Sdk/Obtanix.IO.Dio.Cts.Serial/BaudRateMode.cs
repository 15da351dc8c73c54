// Stands in for the Obtanix SDK (Obtanix.IO.Dio.Cts.Serial): the baud rate of a serial line.
namespace Obtanix.IO.Dio.Cts.Serial
{
    public enum BaudRateMode
    {
        AutoDetection,
        Baud_9600,
        Baud_19200,
        Baud_38400,
        Baud_57600,
        Baud_115200
    }
}
