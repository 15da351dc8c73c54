/*
 * Produces uniformly distributed random noise samples between a settable low and high level, with
 * start and stop crank angles held alongside as settable properties. Each instance owns a Random
 * generator created in its constructor.
 */
using System;

namespace BelvoRo.Core.Models
{
    public sealed class PressureWaveformNoise
    {
        #region Public Properties
        public double StartAngle
        {
            get { return mStartAngle; }
            set { mStartAngle = value; }
        }

        public double StopAngle
        {
            get { return mStopAngle; }
            set { mStopAngle = value; }
        }

        public double NoiseHighLevel
        {
            get { return mNoiseHighLevel; }
            set { mNoiseHighLevel = value; }
        }

        public double NoiseLowLevel
        {
            get { return mNoiseLowLevel; }
            set { mNoiseLowLevel = value; }
        }
        #endregion
        #region Constructors
        public PressureWaveformNoise()
        {
            mRandomGenerator = new Random();
            mStartAngle = -360.0;
            mStopAngle = 360.0;
            mNoiseHighLevel = 1.0;
            mNoiseLowLevel = -1.0;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Scales NextDouble, which lies in [0, 1), onto the span from NoiseLowLevel to
        /// NoiseHighLevel. With the defaults -1 and 1, a draw of 0.25 gives 2 * 0.25 - 1 = -0.5. If
        /// the levels are swapped the range is reversed.
        /// </summary>
        public double GetNextNoiseSample()
        {
            return (NoiseHighLevel - NoiseLowLevel) * mRandomGenerator.NextDouble() + NoiseLowLevel;
        }
        #endregion
        #region Private Fields
        private Random mRandomGenerator;
        private double mStartAngle;
        private double mStopAngle;
        private double mNoiseLowLevel;
        private double mNoiseHighLevel;
        #endregion
    }
}
