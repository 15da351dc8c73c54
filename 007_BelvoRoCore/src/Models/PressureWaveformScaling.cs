/*
 * Converts pressure samples between raw 12-bit ADC counts, an electrical value in volts or
 * milliamps depending on SensorType, and bar, using electrical = counts * ElectricalPerADCGain and
 * bar = electrical * BarPerElectricalGain + BarOffset. Setting SensorType, BarPerElectricalGain or
 * BarOffset recomputes the cached bar limits and raises Changed. Each conversion has a scalar
 * overload and an array overload; the array overloads write into caller-supplied output arrays
 * indexed by the input length, so those must be at least as long. The Saturate methods clamp a
 * single value to the ADC range, the sensor's electrical range or the cached bar limits.
 */
using System;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Class to hanlde scaling calculations for each of the pressure waveform formats
    /// </summary>
    public sealed class PressureWaveformScaling
    {
        #region Events
        public event EventHandler<EventArgs> Changed;
        #endregion
        #region Public Properties
        /// <summary>
        /// Derives the per-count gain from the full-scale range: 5 / 4095 ≈ 0.00122 V per count for
        /// V, and 24.85 / 4095 ≈ 0.00607 mA per count for mA. Any sensor type other than mA takes
        /// the V gain.
        /// </summary>
        public PressureWaveformSensorType SensorType 
        {
            get
            {
                return mSensorType;
            }
            set
            {
                mSensorType = value;
                switch (mSensorType)
                {
                    case PressureWaveformSensorType.mA:
                        mElectricalPerADCGain = SENSOR_TYPE_MA_RANGE_MAX / ADC_MAX_VALUE;
                        break;

                    default:
                        mElectricalPerADCGain = PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX / ADC_MAX_VALUE;
                        break;
                }
                // Bar limits depend on the electrical range, so they are recomputed after the type
                // changes.
                UpdateBarLimits();
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        public double ElectricalPerADCGain { get { return mElectricalPerADCGain; } }

        public double BarPerElectricalGain
        {
            get { return mBarPerElectricalGain; }
            // Bar limits are recomputed on every assignment, so SaturateBar follows the new gain
            // at once.
            set { 
                mBarPerElectricalGain = value;
                UpdateBarLimits();
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        public double BarOffset
        {
            get { return mBarOffset; }
            set { 
                mBarOffset = value;
                UpdateBarLimits();
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Constructors
        public PressureWaveformScaling()
        {
            // Allocated first because the SensorType setter below writes into it through
            // UpdateBarLimits.
            mBarLimits = new double[2];
            SensorType = PressureWaveformSensorType.V;
            mBarPerElectricalGain = DEFAULT_V_BAR_GAIN;
            mBarOffset = DEFAULT_BAR_OFFSET;
            // Needed again because the setter ran while the gain and offset were still 0, which
            // left both limits at 0.
            UpdateBarLimits();
        }
        #endregion
        #region Functions
        /// <summary>
        /// Caches the bar values at both ends of the sensor's electrical range; for the default V
        /// scaling that is 0 * 62.5 + 0 = 0 and 5 * 62.5 = 312.5. The ADC outputs are discarded.
        /// </summary>
        private void UpdateBarLimits()
        {
            double barMin, barMax;
            ushort adc;
            switch (SensorType)
            {
                case PressureWaveformSensorType.mA:
                    ScaleFromElectrical((double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN, out adc, out barMin);
                    ScaleFromElectrical((double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX, out adc, out barMax);
                    break;

                default:
                    ScaleFromElectrical((double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN, out adc, out barMin);
                    ScaleFromElectrical((double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX, out adc, out barMax);
                    break;
            }
            mBarLimits[0] = barMin;
            mBarLimits[1] = barMax;
        }
        
        public void ScaleFromADC(ushort[] adc, ref double[] electrical, ref double[] bar)
        {
            for (int i = 0; i < adc.Length; i++)
            {
                // Counts above 4095 are clamped before scaling; 2048 gives 2048 * 5 / 4095 ≈
                // 2.5006 V and about 156.29 bar with the default gain.
                electrical[i] = Math.Min(ADC_MAX_VALUE, Math.Max((ushort)0, adc[i])) * mElectricalPerADCGain;
                bar[i] = (double)electrical[i] * mBarPerElectricalGain + mBarOffset;
            }
        }

        public void ScaleFromADC(ushort adc, out double electrical, out double bar)
        {
            electrical = Math.Min(ADC_MAX_VALUE, Math.Max((ushort)0, adc)) * mElectricalPerADCGain;
            bar = electrical * mBarPerElectricalGain + mBarOffset;
        }

        public void ScaleFromElectrical(double[] electrical, ref ushort[] adc, ref double[] bar)
        {
            double min, max;
            switch (SensorType)
            {
                case PressureWaveformSensorType.mA:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX;
                    break;

                default:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX;
                    break;
            }
            for (int i = 0; i < electrical.Length; i++)
            {
                // The ADC count comes from the electrical value clamped to the sensor range and is
                // truncated by the cast: 2.5 V gives 2047.5 and stores 2047.
                adc[i] = (ushort)(Math.Min(max, Math.Max(min, electrical[i])) / mElectricalPerADCGain);
                bar[i] = electrical[i] * mBarPerElectricalGain + mBarOffset;
            }
        }

        public void ScaleFromElectrical(double electrical, out ushort adc, out double bar)
        {
            double min, max;
            switch (SensorType)
            {
                case PressureWaveformSensorType.mA:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX;
                    break;

                default:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX;
                    break;
            }
            // Scalar form of the array conversion above, with the same clamping and truncation.
            adc = (ushort)(Math.Min(max, Math.Max(min, electrical)) / mElectricalPerADCGain);
            bar = electrical * mBarPerElectricalGain + mBarOffset;
        }

        public void ScaleFromBar(double[] bar, ref ushort[] adc, ref double[] electrical)
        {
            double min, max;
            switch (SensorType)
            {
                case PressureWaveformSensorType.mA:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX;
                    break;

                default:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX;
                    break;
            }
            for (int i = 0; i < bar.Length; i++)
            {
                // Inverts the bar equation, clamps the electrical value to the sensor range, and
                // derives the count from the clamped value: 100 bar gives 100 / 62.5 = 1.6 V, and
                // 1.6 / (5 / 4095) = 1310.4, which truncates to 1310.
                electrical[i] = Math.Min(max, Math.Max((bar[i] - mBarOffset) / mBarPerElectricalGain, min));
                adc[i] = (ushort)(electrical[i] / mElectricalPerADCGain);
            }
        }

        public void ScaleFromBar(double bar, out ushort adc, out double electrical)
        {
            double min, max;
            switch (SensorType)
            {
                case PressureWaveformSensorType.mA:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX;
                    break;

                default:
                    min = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN;
                    max = (double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX;
                    break;
            }
            // Scalar form of the array conversion above.
            electrical = Math.Min(max, Math.Max((bar - mBarOffset) / mBarPerElectricalGain, min));
            adc = (ushort)(electrical / mElectricalPerADCGain);
        }

        public ushort SaturateADC(ushort adc)
        {
            // A ushort is never below 0, so only the upper bound of 4095 can change the value.
            return Math.Max((ushort)0, Math.Min(ADC_MAX_VALUE, adc));
        }

        public double SaturateElectrical(double electrical)
        {
            // Here V is the explicit case, and every other sensor type is clamped to the mA range.
            switch (SensorType)
            {
                case PressureWaveformSensorType.V:
                    return Math.Max((double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MIN, Math.Min((double)PressureWaveformScaling.SENSOR_TYPE_V_RANGE_MAX, electrical));

                default:
                    return Math.Max((double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MIN, Math.Min((double)PressureWaveformScaling.SENSOR_TYPE_MA_RANGE_MAX, electrical));
            }
        }

        public double SaturateBar(double bar)
        {
            // Uses the limits cached by UpdateBarLimits; with the defaults, 400 becomes 312.5 and
            // -10 becomes 0.
            return Math.Max(mBarLimits[0], Math.Min(mBarLimits[1], bar));
        }
        #endregion
        #region Public Constants
        public const double SENSOR_TYPE_V_RANGE_MIN = 0.0;
        public const double SENSOR_TYPE_V_RANGE_MAX = 5.0;
        public const double SENSOR_TYPE_MA_RANGE_MIN = 0.0;
        public const double SENSOR_TYPE_MA_RANGE_MAX = 24.85;
        public const ushort ADC_MIN_VALUE = 0;
        /// <summary>
        /// 2^12 - 1 = 4095. ADC_BIT_WIDTH is a constant, so its value is available even though it
        /// is declared after this field.
        /// </summary>
        private static ushort ADC_MAX_VALUE = (ushort)(Math.Pow(2.0, ADC_BIT_WIDTH) - 1.0);
        public const int ADC_BIT_WIDTH = 12;
        /// <summary>
        /// Bar per volt for the default V sensor, so full scale at 5 V reads 312.5 bar.
        /// </summary>
        public const double DEFAULT_V_BAR_GAIN = 62.5;
        public const double DEFAULT_BAR_OFFSET = 0.0;
        #endregion
        #region Private Fields
        private PressureWaveformSensorType mSensorType;
        private double mElectricalPerADCGain;
        private double mBarPerElectricalGain;
        private double mBarOffset;
        /// <summary>
        /// Holds [minimum, maximum] bar, refreshed by UpdateBarLimits.
        /// </summary>
        private double[] mBarLimits;
        #endregion
    }
}
