/*
 * Three per-cylinder knock metrics; KnockRatio is the zero default.
 */
namespace BelvoRo.Core.Models
{
    public enum CylinderKnockMetric
    {
        KnockRatio,
        KnockSaturation,
        ReferenceSaturation,
    }
}
