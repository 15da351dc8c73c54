// Stand-in for the CAN identifier settings of MotoSim's XCP-on-CAN master (CANConfigurations.CommandIdentifier and
// ResponseIdentifier).
using System.ComponentModel;

namespace MotoSim.Core.CAN
{
    /// <summary>
    /// A CAN identifier: 11 bits, or 29 bits when extended.
    /// </summary>
    public sealed class CANIdentifier : INotifyPropertyChanged
    {
        private bool mIsExtended;
        private uint mIdentifier;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsExtended
        {
            get { return mIsExtended; }
            set { mIsExtended = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExtended))); }
        }

        public uint Identifier
        {
            get { return mIdentifier; }
            set { mIdentifier = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Identifier))); }
        }

        internal bool Matches(CANIdentifier other)
        {
            return other != null && other.IsExtended == IsExtended && other.Identifier == Identifier;
        }
    }
}
