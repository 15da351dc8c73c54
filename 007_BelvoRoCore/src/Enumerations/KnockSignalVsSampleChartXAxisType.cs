/*
 * Chooses the x-axis quantity of a knock signal chart; each member's Description holds its label
 * text with the unit.
 */
using BelvoRo.Core.Attributes;
using System.ComponentModel;

namespace BelvoRo.Core.Enumerations
{
    public enum KnockSignalVsSampleChartXAxisType
    {
        [Description("Sample in Window")]
        Sample,

        [Description("Time (seconds)")]
        Time,

        [Description("Crank Angle (degrees)")]
        CrankAngle,
    }
}
