using System;

namespace Obtanix.Can
{
    /// <summary>
    /// The identifier of a CAN frame: its value and whether it is a standard or an extended one.
    /// </summary>
    public class CanIdentifier
    {
        public CanIdentifier(Boolean isExtended, UInt32 value)
        {
            Size = isExtended ? CanIdentifierFormat.Extended29Bit : CanIdentifierFormat.Base11Bit;
            Value = value;
        }

        public CanIdentifierFormat Size { get; private set; }

        public UInt32 Value { get; private set; }

        /// <summary>
        /// Hexadecimal, e.g. "0x7E0" for a standard and "0x18DA00F1" for an extended identifier.
        /// </summary>
        public override String ToString()
        {
            return String.Format(Size == CanIdentifierFormat.Base11Bit ? "0x{0:X3}" : "0x{0:X8}", Value);
        }
    }
}
