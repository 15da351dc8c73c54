// Written for this build: Automation's own baud-rate enums, missing from the first commit. SerialBaudRate's names
// match the serial network's own baud-rate enum (the serial BaudRateMode), onto which SerialNetwork maps it by name.
namespace Obtanix.Automation
{
    /// <summary>The baud rate of a CAN network.</summary>
    public enum CanBaudRate
    {
        AutoDetection
    }

    /// <summary>The baud rate of a serial network.</summary>
    public enum SerialBaudRate
    {
        AutoDetection
    }
}
