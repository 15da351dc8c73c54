// Stand-in for the CAN identifier settings of MotoSim's XCP-on-CAN master (CANConfigurations.CommandIdentifier and
// ResponseIdentifier).
namespace MotoSim.Core.CAN
{
    /// <summary>
    /// A CAN identifier: 11 bits, or 29 bits when extended.
    /// </summary>
    public sealed class CANIdentifier
    {
        public bool IsExtended { get; set; }

        public uint Identifier { get; set; }

        internal bool Matches(CANIdentifier other)
        {
            return other != null && other.IsExtended == IsExtended && other.Identifier == Identifier;
        }
    }
}
