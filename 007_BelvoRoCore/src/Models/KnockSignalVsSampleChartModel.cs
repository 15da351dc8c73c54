/*
 * Builds the x-axis vectors that plot a knock signal and a reference signal against sample number,
 * time in microseconds and crank angle in degrees. When KnockSignal or ReferenceSignal raises
 * DataChanged and its length no longer matches its sample-number axis, the axes are regenerated.
 * Each signal's axes follow a fixed chain: sample number, then time (needs SamplingFrequencyHz),
 * then crank angle (needs SpeedRPM plus a start angle). Setting the frequency, speed or start
 * angles re-runs only the later links of that chain. Property changes on the underlying vectors
 * are relayed as change notifications for this model's properties.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace BelvoRo.Core.Models
{
    public sealed class KnockSignalVsSampleChartModel : INotifyPropertyChanged
    {
        DataVectorModel mKnockSignalSampleNumber;
        DataVectorModel mKnockSignalTime;
        DataVectorModel mKnockSignalCrankAngle;
        DataVectorModel mReferenceSignalSampleNumber;
        DataVectorModel mReferenceSignalTime;
        DataVectorModel mReferenceSignalCrankAngle;
        /// <summary>
        /// Null until set, and while null both time vectors, and so both crank-angle vectors, stay
        /// empty.
        /// </summary>
        double? mSamplingFrequencyHz;
        double? mSpeedRPM;
        /// <summary>
        /// Offset in degrees added to every knock crank angle; null is read as 0.
        /// </summary>
        double? mStartAngle;
        double? mReferenceStartAngle;
        DataVectorModel mKnockSignal;
        DataVectorModel mReferenceSignal;

        public DataVectorModel KnockSignalSampleNumber
        {
            get
            {
                return mKnockSignalSampleNumber;
            }
        }

        public DataVectorModel KnockSignalTime
        {
            get
            {
                return mKnockSignalTime;
            }
        }

        public DataVectorModel KnockSignalCrankAngle
        {
            get
            {
                return mKnockSignalCrankAngle;
            }
        }

        public DataVectorModel ReferenceSignalSampleNumber
        {
            get
            {
                return mReferenceSignalSampleNumber;
            }
        }

        public DataVectorModel ReferenceSignalTime
        {
            get
            {
                return mReferenceSignalTime;
            }
        }

        public DataVectorModel ReferenceSignalCrankAngle
        {
            get
            {
                return mReferenceSignalCrankAngle;
            }
        }

        public DataVectorModel KnockSignal
        {
            get
            {
                return mKnockSignal;
            }
        }

        public DataVectorModel ReferenceSignal
        {
            get
            {
                return mReferenceSignal;
            }
        }

        public double? SpeedRPM
        {
            get
            {
                return mSpeedRPM;
            }

            set
            {
                // Both crank-angle vectors are recomputed on every set, even when the speed is
                // unchanged; the time vectors do not depend on speed, so they are left alone.
                mSpeedRPM = value;

                UpdateKnockSignalCrankAngleVector();
                UpdateReferenceSignalCrankAngleVector();

                UpdateProperty("SpeedRPM");
            }
        }

        public double? SamplingFrequencyHz
        {
            get
            {
                return mSamplingFrequencyHz;
            }

            set
            {
                // The comparison uses GetValueOrDefault, so a move between null and 0 counts as no
                // change and leaves the time vectors as they are. A real change rebuilds both time
                // vectors, and each of those rebuilds its crank angles.
                bool samplingFrequencyChanged = mSamplingFrequencyHz.GetValueOrDefault() != value.GetValueOrDefault();

                mSamplingFrequencyHz = value;

                if (samplingFrequencyChanged)
                {
                    UpdateKnockSignalTimeVector();
                    UpdateReferenceSignalTimeVector();
                }

                UpdateProperty("SamplingFrequencyHz");
            }
        }

        public double? StartAngle
        {
            get
            {
                return mStartAngle;
            }

            set
            {
                // Only the knock crank angles use this offset. Null and 0 compare equal here,
                // which matches how the crank-angle code reads the offset, null as 0.
                bool startAngleChanged = mStartAngle.GetValueOrDefault() != value.GetValueOrDefault();

                mStartAngle = value;

                if (startAngleChanged)
                {
                    UpdateKnockSignalCrankAngleVector();
                }

                UpdateProperty("StartAngle");
            }
        }

        public double? ReferenceStartAngle
        {
            get
            {
                return mReferenceStartAngle;
            }

            set
            {
                // Only the reference crank angles depend on this offset, so the knock vectors are
                // not touched.
                bool referenceStartAngleChanged = mReferenceStartAngle.GetValueOrDefault() != value.GetValueOrDefault();

                mReferenceStartAngle = value;

                if (referenceStartAngleChanged)
                {
                    UpdateReferenceSignalCrankAngleVector();
                }

                UpdateProperty("ReferenceStartAngle");
            }
        }

        public KnockSignalVsSampleChartModel(int length)
        {
            // All eight vectors get the same capacity. Knock notifications come from the
            // sample-number, time, crank-angle and signal vectors; reference notifications come
            // only from the crank-angle and signal vectors.
            mKnockSignalSampleNumber = new DataVectorModel("Sample #", length) { Units = string.Empty };
            mKnockSignalTime = new DataVectorModel("Time", length) { Units = "us" } ;
            mKnockSignalCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mReferenceSignalSampleNumber = new DataVectorModel("Sample #", length) { Units = string.Empty };
            mReferenceSignalTime = new DataVectorModel("Time", length) { Units = "us" };
            mReferenceSignalCrankAngle = new DataVectorModel("Crank Angle", length) { Units = "°" };
            mKnockSignal = new DataVectorModel("Knock Signal", length) { Units = "V" };
            mReferenceSignal = new DataVectorModel("Reference Signal", length) { Units = "V" };

            mKnockSignalSampleNumber.PropertyChanged += OnDataVectorPropertyChanged;
            mKnockSignalTime.PropertyChanged += OnDataVectorPropertyChanged;
            mKnockSignalCrankAngle.PropertyChanged += OnDataVectorPropertyChanged;
            mKnockSignal.PropertyChanged += OnDataVectorPropertyChanged;
            mReferenceSignalCrankAngle.PropertyChanged += OnReferenceVectorPropertyChanged;

            // DataChanged drives axis regeneration, apart from the PropertyChanged relay above.
            mKnockSignal.DataChanged += OnKnockSignalDataChanged;

            mReferenceSignal.PropertyChanged += OnReferenceVectorPropertyChanged;

            mReferenceSignal.DataChanged += OnReferenceSignalDataChanged;
        }

        private void OnKnockSignalDataChanged(object sender, EventArgs e)
        {
            // Rebuilds only when the count differs, so rewriting data of the same length keeps the
            // current axes. For example, 512 signal values with 0 sample numbers trigger a
            // rebuild, and a second write of 512 values does not.
            if (KnockSignalSampleNumber.Count != KnockSignal.Count)
            {
                UpdateKnockSignalXAxes();
            }
        }

        private void OnReferenceSignalDataChanged(object sender, EventArgs e)
        {
            if (ReferenceSignalSampleNumber.Count != ReferenceSignal.Count)
            {
                UpdateReferenceSignalXAxes();
            }
        }

        /// <summary>
        /// Any change on a knock vector is reported as changes to all four knock vector properties
        /// plus SamplingFrequencyHz, so every knock axis is refreshed together.
        /// </summary>
        private void OnDataVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("KnockSignal");
            UpdateProperty("KnockSignalSampleNumber");
            UpdateProperty("KnockSignalTime");
            UpdateProperty("KnockSignalCrankAngle");
            UpdateProperty("SamplingFrequencyHz");
        }

        private void OnReferenceVectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty("ReferenceSignal");
            UpdateProperty("ReferenceSignalSampleNumber");
            UpdateProperty("ReferenceSignalTime");
            UpdateProperty("ReferenceSignalCrankAngle");
        }

        /// <summary>
        /// Sample numbers run from 1 to N, not from 0: a signal of 4 values gives 1, 2, 3, 4. An
        /// empty signal empties this axis, and the calls that follow then leave time and crank
        /// angle empty, because their inputs have no values.
        /// </summary>
        void UpdateKnockSignalXAxes()
        {
            int signalLength = KnockSignal.Count;

            if (signalLength > 0)
            {
                // The values depend only on the length, so an axis that already has that length is
                // kept.
                if (mKnockSignalSampleNumber.Count != signalLength)
                {
                    mKnockSignalSampleNumber.Clear();

                    double[] sampleNumbers = new double[signalLength];

                    for (int i = 0; i < signalLength; i++)
                    {
                        sampleNumbers[i] = i + 1;
                    }

                    mKnockSignalSampleNumber.Write(sampleNumbers);
                }
            }
            else
            {
                mKnockSignalSampleNumber.Clear();
            }

            // Time must be in place before crank angle, because crank angle is computed from the
            // time vector.
            UpdateKnockSignalTimeVector();
            UpdateKnockSignalCrankAngleVector();
        }

        /// <summary>
        /// Same rules as the knock axes, applied to the reference signal and its own vectors.
        /// </summary>
        void UpdateReferenceSignalXAxes()
        {
            int signalLength = ReferenceSignal.Count;

            if (signalLength > 0)
            {
                if (mReferenceSignalSampleNumber.Count != signalLength)
                {
                    mReferenceSignalSampleNumber.Clear();

                    double[] sampleNumbers = new double[signalLength];

                    for (int i = 0; i < signalLength; i++)
                    {
                        sampleNumbers[i] = i + 1;
                    }

                    mReferenceSignalSampleNumber.Write(sampleNumbers);
                }
            }
           
            else
            {
                mReferenceSignalSampleNumber.Clear();
            }

            UpdateReferenceSignalTimeVector();
            UpdateReferenceSignalCrankAngleVector();
        }

        /// <summary>
        /// Time is sample number times the sample period in microseconds. At 100 kHz the period is
        /// 1e6 / 100000 = 10 us, so samples 1, 2, 3 map to 10, 20 and 30 us; the first sample sits
        /// at one period, not at zero.
        /// </summary>
        void UpdateKnockSignalTimeVector()
        {
            // Clearing first means a missing frequency or an empty sample axis leaves an empty
            // time vector rather than stale values.
            mKnockSignalTime.Clear();

            if (mSamplingFrequencyHz.HasValue && (mKnockSignalSampleNumber.Count > 0))
            {
                double microsecsBetweenSampleNumbers = 1e6 / mSamplingFrequencyHz.Value;

                mKnockSignalTime.Write(mKnockSignalSampleNumber.Values.Select(x => x * microsecsBetweenSampleNumbers));
            }

            // Crank angle derives from the time just written, so it is refreshed here.
            UpdateKnockSignalCrankAngleVector();
        }

        void UpdateReferenceSignalTimeVector()
        {
            mReferenceSignalTime.Clear();

            if (mSamplingFrequencyHz.HasValue && (mReferenceSignalSampleNumber.Count > 0))
            {
                double microsecsBetweenSampleNumbers = 1e6 / mSamplingFrequencyHz.Value;

                mReferenceSignalTime.Write(mReferenceSignalSampleNumber.Values.Select(x => x * microsecsBetweenSampleNumbers));
            }

            UpdateReferenceSignalCrankAngleVector();
        }

        /// <summary>
        /// Crank angle is time times degrees per microsecond plus the start angle. 360 / 60 is 6
        /// degrees per second per RPM, so at 1200 RPM the rate is 1200 × 6 / 1e6 = 0.0072 degrees
        /// per us. A time of 10 us with a start angle of -30 gives 0.072 - 30 = -29.928 degrees.
        /// Values are not wrapped into a 0 to 360 range.
        /// </summary>
        void UpdateKnockSignalCrankAngleVector()
        {
            mKnockSignalCrankAngle.Clear();

            if (mSpeedRPM.HasValue && (mKnockSignalTime.Count > 0))
            {
                double startAngle = mStartAngle.GetValueOrDefault();
                double crankAngleDegreesPerMicrosecond = (mSpeedRPM.Value * (360 / 60)) / 1e6;

                mKnockSignalCrankAngle.Write(mKnockSignalTime.Values.Select(x => (x * crankAngleDegreesPerMicrosecond) + startAngle));
            }
        }

        /// <summary>
        /// Same calculation as for the knock signal, driven by the reference time vector and offset
        /// by ReferenceStartAngle.
        /// </summary>
        void UpdateReferenceSignalCrankAngleVector()
        {
            mReferenceSignalCrankAngle.Clear();

            if (mSpeedRPM.HasValue && (mReferenceSignalTime.Count > 0))
            {
                double startAngle = mReferenceStartAngle.GetValueOrDefault();
                double crankAngleDegreesPerMicrosecond = (mSpeedRPM.Value * (360 / 60)) / 1e6;

                mReferenceSignalCrankAngle.Write(mReferenceSignalTime.Values.Select(x => (x * crankAngleDegreesPerMicrosecond) + startAngle));
            }
        }

        /// <summary>
        /// Empties all eight vectors but keeps speed, sampling frequency and both start angles, so
        /// the next data written is converted with the same settings.
        /// </summary>
        public void Clear()
        {
            mKnockSignalSampleNumber.Clear();
            mKnockSignalTime.Clear();
            mKnockSignalCrankAngle.Clear();
            
            mKnockSignal.Clear();
            mReferenceSignal.Clear();

            mReferenceSignalCrankAngle.Clear();
            mReferenceSignalSampleNumber.Clear();
            mReferenceSignalTime.Clear();
        }

        
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used both by the setters and to relay changes from the vectors.
        /// </summary>
        void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
