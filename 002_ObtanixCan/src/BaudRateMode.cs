namespace Obtanix.Can
{
    /// <summary>
    /// Baud rate mode to use in the CAN channel.
    /// </summary>
    public enum BaudRateMode
    {
        /// <summary>
        /// Use an Auto-Detection system to discover the CAN baud rate.
        /// </summary>
        AutoDetection = 0,
        /// <summary>
        /// Use 125 kbit/s
        /// </summary>
        Baud_125KBit = 1,
        /// <summary>
        /// Use SAE J1939 standard 250 Kbit/s
        /// </summary>
        Baud_250KBit = 2,
        /// <summary>
        /// Use SAE J1939 standard 500 Kbit/s
        /// </summary>
        Baud_500KBit = 3,
        /// <summary>
        /// Use 1000 Kbit/s
        /// </summary>
        Baud_1000KBit = 4
    }
}
