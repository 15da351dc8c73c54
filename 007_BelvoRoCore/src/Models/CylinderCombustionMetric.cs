/*
 * Metrics that can be shown per cylinder; values follow declaration order, from SOC at 0 to
 * KnockRippleSum at 18.
 */
namespace BelvoRo.Core.Models
{
    public enum CylinderCombustionMetric
    {
        SOC,
        CA10,
        CAx1,
        CA50,
        CAx2,
        CA90,
        COVOfIMEP,
        PeakLocation,
        PeakPressure,
        MisfirePercent,
        LatefirePercent,
        PMEP,
        IMEPGross,
        IMEPNet,
        KnockIntensity,
        CombustionIntensity,
        ROPRMax,
        MaxKnockPressure,
        KnockRippleSum,
    }
}
