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
