/*
 * Byte-sized sensor status codes 0 to 3, with Unknown at byte.MaxValue, which is 255.
 */
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public enum WaveformSensorStatus : byte
    {
        Valid = 0,
        Open = 1,
        ShortedHigh = 2,
        Noise = 3,
        Unknown = byte.MaxValue
    }
}
