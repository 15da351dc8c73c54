namespace Obtanix.Can
{
    /// <summary>
    /// Size of a CAN identifier.
    /// </summary>
    public enum CanIdentifierFormat
    {
        /// <summary>
        /// Standard frame, 11-bit identifier.
        /// </summary>
        Base11Bit,
        /// <summary>
        /// Extended frame, 29-bit identifier.
        /// </summary>
        Extended29Bit
    }
}
