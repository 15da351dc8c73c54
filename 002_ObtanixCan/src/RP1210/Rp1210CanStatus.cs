/*
 * Bit flags for RP1210 CAN state: activated, traffic, bus off.
 */
using System;

namespace Obtanix.Can.RP1210
{
    [Flags]
    internal enum Rp1210CanStatus : byte
    {
        CAN_Activated   = 1,
        Traffic_Detected= 2,
        Bus_Off         = 4
    }
}
