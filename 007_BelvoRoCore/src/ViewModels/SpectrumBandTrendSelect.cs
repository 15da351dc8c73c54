/*
 * Trend choices for a spectrum band: None, Mean, Integral or Peak; None is 0.
 */
namespace BelvoRo.Core.ViewModels
{
    public enum SpectrumBandTrendSelect
    {
        None,
        Mean,
        Integral,
        Peak
    }
}
