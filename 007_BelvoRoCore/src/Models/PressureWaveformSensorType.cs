namespace BelvoRo.Core.Models
{
    /// <summary>
    /// V is zero, so a default sensor type means voltage.
    /// </summary>
    public enum PressureWaveformSensorType
    {
        /// <summary>
        /// Voltage
        /// </summary>
        V,

        /// <summary>
        /// Milliamps
        /// </summary>
        mA
    }
}
