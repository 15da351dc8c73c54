/*
 * Knock window status codes; NoFault is 0, rising to NoSyncDetected at 11.
 */
namespace BelvoRo.Core.Models
{
    public enum CylinderKnockWindowStatus
    {
        NoFault,
        Disabled,
        WindowOversampled,
        WindowUndersampled,
        WindowOutsideBoundary,
        ResourceError,
        EncoderScheduleError,
        ChannelOverlap,
        SystemNotInitialized,
        SharedBufferUnavailable,
        SensorFailed,
        NoSyncDetected,
        /// <summary>
        /// Set explicitly to 15, which leaves the values 12 to 14 without a name.
        /// </summary>
        InterfaceError = 15
    }
}
