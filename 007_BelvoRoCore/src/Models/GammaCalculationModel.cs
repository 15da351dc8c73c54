/*
 * Estimates an exponent from one pressure trace: the magnitude of the slope of log10 pressure
 * against log10 volume between two chosen crank angles. Pressure and volume are each averaged over
 * a small window around those angles. Setting CrankAngles, Volume, FirstPinnedCrankAngle or
 * SecondPinnedCrankAngle reruns UpdateIndices, which maps the two angles to sample positions in
 * the crank-angle series. Update(pressure) then reads those cached positions together with Volume.
 * The crank-angle series, the volume series and the pinned angles must therefore be set before
 * Update is called, and all three series must have equal lengths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.Models
{
    public sealed class GammaCalculationModel : INotifyPropertyChanged
    {
        private Single mGamma;
        public Single Gamma
        {
            get => mGamma;
            private set
            {
                mGamma = value;
                UpdateProperty("Gamma");
            }
        }
        private Single mFirstPinnedCrankAngle;
        private Single mSecondPinnedCrankAngle;
        /// <summary>
        /// Half-width of the averaging window in samples: a window of N averages 2N+1 samples
        /// centred on each pinned index.
        /// </summary>
        private Int32 mAverageWindow;
        /// <summary>
        /// A value of -1 means there is no usable crank-angle series, and Update then reports zero.
        /// </summary>
        private Int32 mFirstPinnedCrankAngleIndex;
        private Int32 mSecondPinnedCrankAngleIndex;
        private IEnumerable<Single> mCrankAngle;
        private IEnumerable<Single> mVolume;
        public IEnumerable<Single> CrankAngles
        {
            get => mCrankAngle; set
            {
                mCrankAngle = value; UpdateIndices();
                UpdateProperty("CrankAngles");
            }
        }
        public IEnumerable<Single> Volume
        {
            get => mVolume; set
            {
                mVolume = value; UpdateIndices();
                UpdateProperty("Volume");
            }
        }
        private Single mAverageVolumeAtFirstPinnedCrankAngle;
        private Single mAverageVolumeAtSecondPinnedCrankAngle;
        private Single mAveragePressureAtFirstPinnedCrankAngle;
        private Single mAveragePressureAtSecondPinnedCrankAngle;
        public Single AverageVolumeAtFirstPinnedCrankAngle
        {
            get => mAverageVolumeAtFirstPinnedCrankAngle;
            set
            {
                mAverageVolumeAtFirstPinnedCrankAngle = value;
                UpdateProperty("AverageVolumeAtFirstPinnedCrankAngle");
            }
        }
        public Single AverageVolumeAtSecondPinnedCrankAngle
        {
            get => mAverageVolumeAtSecondPinnedCrankAngle;
            set
            {
                mAverageVolumeAtSecondPinnedCrankAngle = value;
                UpdateProperty("AverageVolumeAtSecondPinnedCrankAngle");
            }
        }
        public Single AveragePressureAtFirstPinnedCrankAngle
        {
            get => mAveragePressureAtFirstPinnedCrankAngle;
            set
            {
                mAveragePressureAtFirstPinnedCrankAngle = value;
                UpdateProperty("AveragePressureAtFirstPinnedCrankAngle");
            }
        }
        public Single AveragePressureAtSecondPinnedCrankAngle
        {
            get => mAveragePressureAtSecondPinnedCrankAngle;
            set
            {
                mAveragePressureAtSecondPinnedCrankAngle = value;
                UpdateProperty("AveragePressureAtSecondPinnedCrankAngle");
            }
        }
        public Single FirstPinnedCrankAngle
        {
            get => mFirstPinnedCrankAngle; set
            {
                mFirstPinnedCrankAngle = value;
                UpdateIndices();
                UpdateProperty("FirstPinnedCrankAngle");
            }
        }
        public Single SecondPinnedCrankAngle
        {
            get => mSecondPinnedCrankAngle; set
            {
                mSecondPinnedCrankAngle = value;
                UpdateIndices();
                UpdateProperty("SecondPinnedCrankAngle");
            }
        }
        /// <summary>
        /// Changing the window recomputes nothing; the new value is read on the next Update.
        /// </summary>
        public Int32 AverageWindow
        {
            get => mAverageWindow; set
            {
                mAverageWindow = value;
                UpdateProperty("AverageWindow");
            }
        }
        public GammaCalculationModel() : base()
        {
            mGamma = 0;
            // By default the two angles are pinned at -30 and -10, with a three-sample window
            // (AverageWindow 1).
            mFirstPinnedCrankAngle = -30;
            mSecondPinnedCrankAngle = -10;
            mAverageWindow = 1;
            mCrankAngle = null;
            mVolume = null;
        }
        /// <summary>
        /// Assumes the values ascend. Returns 0 when the target is at or below the first value and
        /// the last index when it is at or above the last value. Otherwise it returns the first
        /// index whose value is at least the target, so it rounds up rather than picking the closer
        /// neighbour: for angles -40, -35, -30, -25 and a target of -32 it returns 2. For
        /// non-indexed inputs each ElementAt and Count call may walk the sequence.
        /// </summary>
        private Int32 FindNearestIndex(IEnumerable<float> values, float value)
        {
            if (value <= values.ElementAt(0))
            {
                return 0;
            }
            else if (value >= values.Last())
            {
                return values.Count() - 1;
            }
            else
            {
                for (int i = 1; i < values.Count(); i++)
                {
                    if (values.ElementAt(i) >= value)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// With no crank angles, the indices become -1 and the outputs are zeroed through their
        /// setters, so listeners are notified. Otherwise only the two indices change, and the
        /// published results keep their old values until the next Update.
        /// </summary>
        private void UpdateIndices()
        {
            if ((mCrankAngle != null) && mCrankAngle.Count() > 0)
            {
                this.mFirstPinnedCrankAngleIndex = FindNearestIndex(this.mCrankAngle, FirstPinnedCrankAngle);
                this.mSecondPinnedCrankAngleIndex = FindNearestIndex(this.mCrankAngle, SecondPinnedCrankAngle);
            }
            else
            {
                this.mFirstPinnedCrankAngleIndex = -1;
                this.mSecondPinnedCrankAngleIndex = -1;
                this.Gamma = 0;
                AverageVolumeAtFirstPinnedCrankAngle = 0;
                AverageVolumeAtSecondPinnedCrankAngle = 0;
                AveragePressureAtFirstPinnedCrankAngle = 0;
                AveragePressureAtSecondPinnedCrankAngle = 0;
            }
        }

        public void Update(IEnumerable<float> pressure)
        {
            try
            {
                // Any missing input or length mismatch zeroes the results and returns. The finally
                // block still announces the four averages, and Gamma announces itself through its
                // setter.
                if (mFirstPinnedCrankAngleIndex < 0 || mSecondPinnedCrankAngleIndex < 0 || pressure == null || mVolume == null || mVolume.Count() != pressure.Count() || (mVolume.Count() != mCrankAngle.Count()))
                {
                    Gamma = 0;
                    mAverageVolumeAtFirstPinnedCrankAngle = 0;
                    mAverageVolumeAtSecondPinnedCrankAngle = 0;
                    mAveragePressureAtFirstPinnedCrankAngle = 0;
                    mAveragePressureAtSecondPinnedCrankAngle = 0;
                    return;
                }
                Int32 range = pressure.Count();
                // Both windows must fit inside the trace: with AverageWindow 2 and 100 samples,
                // each pinned index must lie between 2 and 97.
                if (mFirstPinnedCrankAngleIndex - AverageWindow < 0 || mFirstPinnedCrankAngleIndex + AverageWindow >= range ||
                    mSecondPinnedCrankAngleIndex - AverageWindow < 0 || mSecondPinnedCrankAngleIndex + AverageWindow >= range)
                {
                    Gamma = 0;
                    mAverageVolumeAtFirstPinnedCrankAngle = 0;
                    mAverageVolumeAtSecondPinnedCrankAngle = 0;
                    mAveragePressureAtFirstPinnedCrankAngle = 0;
                    mAveragePressureAtSecondPinnedCrankAngle = 0;
                    return;
                }

                float pressureAverager = 0;
                float volumeAverager = 0;
                float gamma = 0;
                for (int j = (mFirstPinnedCrankAngleIndex - AverageWindow); j <= (mFirstPinnedCrankAngleIndex + AverageWindow); j++)
                {
                    pressureAverager += pressure.ElementAt(j);
                    volumeAverager += mVolume.ElementAt(j);
                }
                // If the volumes around the first angle do not sum to a positive number, gamma
                // stays 0 and the four averages are not rewritten, so they keep their previous
                // values.
                if (volumeAverager > 0)
                {
                    // Example with AverageWindow 1 and the first index at 5: samples 4, 5 and 6
                    // are summed and divided by 3.
                    this.mAveragePressureAtFirstPinnedCrankAngle = pressureAverager / (AverageWindow * 2 + 1);
                    this.mAverageVolumeAtFirstPinnedCrankAngle = volumeAverager / (AverageWindow * 2 + 1);

                    pressureAverager = 0;
                    volumeAverager = 0;
                    for (int j = (mSecondPinnedCrankAngleIndex - AverageWindow); j <= (mSecondPinnedCrankAngleIndex + AverageWindow); j++)
                    {
                        pressureAverager += pressure.ElementAt(j);
                        volumeAverager += mVolume.ElementAt(j);
                    }
                    this.mAveragePressureAtSecondPinnedCrankAngle = pressureAverager / (AverageWindow * 2 + 1);
                    this.mAverageVolumeAtSecondPinnedCrankAngle = volumeAverager / (AverageWindow * 2 + 1);
                    // Worked example: averaged pressures 2 then 4 and volumes 0.5 then 0.25 give
                    // (log 4 - log 2)/(log 0.25 - log 0.5) = -1, which is reported as 1.
                    // Math.Log10 returns NaN or negative infinity for non-positive inputs, and
                    // equal volumes divide by zero in floating point. None of these throws, so
                    // such inputs surface as a NaN or infinite Gamma instead of reaching the catch
                    // block.
                    gamma = (float)Math.Abs((Math.Log10(AveragePressureAtSecondPinnedCrankAngle) - Math.Log10(AveragePressureAtFirstPinnedCrankAngle)) / (Math.Log10(AverageVolumeAtSecondPinnedCrankAngle) - Math.Log10(AverageVolumeAtFirstPinnedCrankAngle)));
                }
                Gamma = gamma;
            }
            catch
            {
                // Any exception from enumeration or indexing lands here, and every result is
                // zeroed.
                Gamma = 0;
                this.mAverageVolumeAtFirstPinnedCrankAngle = 0;
                this.mAverageVolumeAtSecondPinnedCrankAngle = 0;
                this.mAveragePressureAtFirstPinnedCrankAngle = 0;
                this.mAveragePressureAtSecondPinnedCrankAngle = 0;
            }
            finally
            {
                // Runs on every path, including the early returns, because Update writes the
                // averages straight to their fields and they would otherwise go unannounced.
                UpdateProperty("AveragePressureAtFirstPinnedCrankAngle");
                UpdateProperty("AveragePressureAtSecondPinnedCrankAngle");
                UpdateProperty("AverageVolumeAtFirstPinnedCrankAngle");
                UpdateProperty("AverageVolumeAtSecondPinnedCrankAngle");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void UpdateProperty(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
