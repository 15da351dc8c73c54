/*
 * Edit modes for a pressure waveform table: ADC, Electrical or Pressure.
 */
namespace BelvoRo.Core.Views
{
    public enum PressureWaveformTableEditMode
    {
        ADC,
        Electrical,
        Pressure
    }
}
