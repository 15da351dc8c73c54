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
    }
}
