// Stand-in for MotoSim.Core.CAN.CANExtensions: instead of the CAN interfaces of the machine, it offers
// a couple of virtual channels, on which the simulated XCP device of XCPCANMaster answers.
using System.Collections.Generic;

namespace MotoSim.Core.CAN
{
    public static class CANExtensions
    {
        private static readonly string[] mVirtualChannels = { "Virtual CAN Channel 0", "Virtual CAN Channel 1" };

        /// <summary>
        /// Names of the CAN channels that can be opened.
        /// </summary>
        public static IEnumerable<string> GetAvailableCANChannels()
        {
            return mVirtualChannels;
        }
    }
}
