// Stand-in for the CAN settings object of MotoSim's XCP master (IXCPMaster.CANConfigurations).
using System.Collections.Generic;
using MotoSim.Core.CAN;

namespace MotoSim.Core.XCP.Interfaces
{
    public sealed class CANConfigurations
    {
        /// <summary>
        /// Channels the master can connect on.
        /// </summary>
        public IEnumerable<string> AvailableChannels => CANExtensions.GetAvailableCANChannels();

        public CANBaudRate BaudRate { get; set; }

        /// <summary>
        /// True: the master uses the identifiers the A2L database gives the device; false: CommandIdentifier and
        /// ResponseIdentifier.
        /// </summary>
        public bool UseDefaultIdentifiers { get; set; } = true;

        public CANIdentifier CommandIdentifier { get; } = new CANIdentifier();

        public CANIdentifier ResponseIdentifier { get; } = new CANIdentifier();
    }
}
