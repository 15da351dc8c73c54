// Written for this build: Automation's own baud-rate enums, missing from the first commit. Their names match the
// network's own baud-rate enums (Obtanix.Can.BaudRateMode, the serial BaudRateMode), onto which they are mapped by name.
namespace Obtanix.Automation
{
    /// <summary>The baud rate of a CAN network.</summary>
    public enum CanBaudRate
    {
        AutoDetection,
        Baud_125KBit,
        Baud_250KBit,
        Baud_500KBit,
        Baud_1000KBit
    }

    /// <summary>The baud rate of a serial network.</summary>
    public enum SerialBaudRate
    {
        AutoDetection,
        Baud_9600,
        Baud_19200,
        Baud_38400,
        Baud_57600,
        Baud_115200
    }
}
