/*
 * Bit flags: RP1210 hardware located, internal device, external device.
 */
using System;

namespace Obtanix.Can.RP1210
{
    [Flags]
    internal enum RP1210HardwareStatus : byte
    {
        Hardware_Located  = 1,
        Internal_Device   = 2,
        External_Device   = 4
    }
}
