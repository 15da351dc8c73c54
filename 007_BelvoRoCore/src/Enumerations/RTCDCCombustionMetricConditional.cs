/*
 * Chooses a threshold test on a combustion metric, or None for no test.
 */
using BelvoRo.Core.Attributes;
using System.ComponentModel;

namespace BelvoRo.Core.Enumerations
{
    public enum RTCDCCombustionMetricConditional
    {
        [Description("None")]
        None,

        /// <summary>
        /// Each Description ends in "greater than or equal to " with a trailing space, so a
        /// threshold number placed after it reads as one phrase. Units sit in brackets, and the
        /// heat release slope test gives none.
        /// </summary>
        [Description("Peak pressure [kPa] is greater than or equal to ")]
        PeakPressureIsGreaterThanOrEqualTo,

        [Description("Rate of pressure rise [kPa/degree] greater than or equal to ")]
        ROPRIsGreaterThanOrEqualTo,

        [Description("Knock pressure [kPa] is greater than or equal to ")]
        KnockPressureIsGreaterThanOrEqualTo,

        [Description("Pressure ripple [kPa] is greater than or equal to ")]
        PressureRippleIsGreaterThanOrEqualTo,

        [Description("Combustion intensity [kPa] is greater than or equal to ")]
        CombustionIntensityIsGreaterThanOrEqualTo,

        [Description("Heat release slope change is greater than or equal to ")]
        HRSlopeChangeIsGreaterThanOrEqualTo,
    }
}
