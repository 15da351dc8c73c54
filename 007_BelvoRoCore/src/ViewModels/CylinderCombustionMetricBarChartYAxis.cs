/*
 * Y-axis unit kinds for a combustion metric bar chart; CrankAngle is 0.
 */
namespace BelvoRo.Core.ViewModels
{
    public enum CylinderCombustionMetricBarChartYAxis
    {
        CrankAngle,
        Pressure,
        PressureRate,
        Percent
    }
}
