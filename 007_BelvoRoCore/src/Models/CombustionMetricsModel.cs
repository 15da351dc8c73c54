/*
 * Holds one set of nullable combustion metric values, along with a cylinder number and a cycle
 * number, and announces each change through INotifyPropertyChanged so that listeners can refresh.
 * Every public setter stores its value in a private backing field and then calls UpdateProperty
 * with the property's name, which raises PropertyChanged synchronously on the caller's thread. A
 * null value means the metric has not been set. CycleNumber is the only setter with extra logic:
 * before storing the new cycle, it derives CycleNumberDifference from the previous one, so the
 * order of those two steps matters.
 */
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Only the setters and the constructor write the fields, so subscribers see every change made
    /// through the public properties, and the constructor is the only write that raises no event.
    /// </summary>
    public sealed class CombustionMetricsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are nullable so that null can mean no value available. Each one is read
        /// and written only by its matching property, apart from the constructor.
        /// </summary>
        private uint? mCylinder;
        private double? mSOC;
        private double? mCA10;
        private double? mCAx1;
        private double? mCA50;
        private double? mCAx2;
        private double? mCA90;
        private double? mBurnDuration;
        private double? mPeakPressureCrankAngle;
        private double? mPeakPressure;
        private double? mRateOfPressureRise;
        private double? mPMEP;
        private double? mIMEPNet;
        private double? mIMEPGross;
        private double? mHRRMax;
        private double? mHRRMaxCrankAngle;
        /// <summary>
        /// mCycleNumber keeps the previous cycle between assignments, which CycleNumber needs in
        /// order to compute mCycleNumberDifference.
        /// </summary>
        private uint? mCycleNumber;
        private uint? mCycleNumberDifference;
        private double? mCompressionGamma;
        private double? mExpansionGamma;
        private double? mKnockIntensity;
        private double? mKnockMaxPressure;
        private double? mKnockMaxRipple;
        private double? mKnockRippleSum;
        private double? mCombustionIntensity;
        private double? mHRSlopeChange;
        private double? mAverageSpeed;

        /// <summary>
        /// Cylinder and the metric properties below follow the same pattern: assign, then notify. A
        /// notification fires on every assignment, even when the new value equals the old one, so
        /// listeners can receive repeated events for unchanged data.
        /// </summary>
        public uint? Cylinder
        {
            get
            {
                return mCylinder;
            }
            set
            {
                mCylinder = value;
                // The string must match the property name exactly. If a property is renamed and
                // this literal is not, notifications go out under a name that binding listeners no
                // longer recognise.
                UpdateProperty("Cylinder");
            }
        }

        public double? SOC
        {
            get
            {
                return mSOC;
            }
            set
            {
                mSOC = value;
                UpdateProperty("SOC");
            }
        }
        public double? CA10
        {
            get
            {
                return mCA10;
            }
            set
            {
                mCA10 = value;
                UpdateProperty("CA10");
            }
        }
        public double? CAx1
        {
            get
            {
                return mCAx1;
            }
            set
            {
                mCAx1 = value;
                UpdateProperty("CAx1");
            }
        }
        public double? CA50
        {
            get
            {
                return mCA50;
            }
            set
            {
                mCA50 = value;
                UpdateProperty("CA50");
            }
        }
        public double? CAx2
        {
            get
            {
                return mCAx2;
            }
            set
            {
                mCAx2 = value;
                UpdateProperty("CAx2");
            }
        }
        public double? CA90
        {
            get
            {
                return mCA90;
            }
            set
            {
                mCA90 = value;
                UpdateProperty("CA90");
            }
        }
        /// <summary>
        /// Nothing here derives this from CA10, CA90 or any other field; it holds whatever the
        /// caller assigns.
        /// </summary>
        public double? BurnDuration
        {
            get
            {
                return mBurnDuration;
            }
            set
            {
                mBurnDuration = value;
                UpdateProperty("BurnDuration");
            }
        }
        public double? PeakPressureCrankAngle
        {
            get
            {
                return mPeakPressureCrankAngle;
            }
            set
            {
                mPeakPressureCrankAngle = value;
                UpdateProperty("PeakPressureCrankAngle");
            }
        }
        public double? PeakPressure
        {
            get
            {
                return mPeakPressure;
            }
            set
            {
                mPeakPressure = value;
                UpdateProperty("PeakPressure");
            }
        }
        public double? RateOfPressureRise
        {
            get
            {
                return mRateOfPressureRise;
            }
            set
            {
                mRateOfPressureRise = value;
                UpdateProperty("RateOfPressureRise");
            }
        }
        public double? PMEP
        {
            get
            {
                return mPMEP;
            }
            set
            {
                mPMEP = value;
                UpdateProperty("PMEP");
            }
        }
        public double? IMEPNet
        {
            get
            {
                return mIMEPNet;
            }
            set
            {
                mIMEPNet = value;
                UpdateProperty("IMEPNet");
            }
        }
        public double? IMEPGross
        {
            get
            {
                return mIMEPGross;
            }
            set
            {
                mIMEPGross = value;
                UpdateProperty("IMEPGross");
            }
        }
        public double? HRRMax
        {
            get
            {
                return mHRRMax;
            }
            set
            {
                mHRRMax = value;
                UpdateProperty("HRRMax");
            }
        }
        public double? HRRMaxCrankAngle
        {
            get
            {
                return mHRRMaxCrankAngle;
            }
            set
            {
                mHRRMaxCrankAngle = value;
                UpdateProperty("HRRMaxCrankAngle");
            }
        }
        /// <summary>
        /// Setting this also updates CycleNumberDifference, so callers get two notifications per
        /// assignment.
        /// </summary>
        public uint? CycleNumber
        {
            get
            {
                return mCycleNumber;
            }
            set
            {
                // Both the old and the new value are needed. If either is null, as on the first
                // assignment or when clearing, the difference is reset to null.
                if (mCycleNumber.HasValue && value.HasValue)
                {
                    // This guard keeps the uint subtraction from wrapping. Going from 100 to 103
                    // gives 3, and staying at 100 gives 0. Going from 103 back to 100 would
                    // otherwise wrap to a huge number, so that case yields null instead.
                    if (value.Value >= mCycleNumber.Value)
                    {
                        CycleNumberDifference = value.Value - mCycleNumber.Value;
                    }
                    else
                    {
                        CycleNumberDifference = null;
                    }
                }
                else
                {
                    CycleNumberDifference = null;
                }
                // The new value is stored only after the difference is computed, because the
                // comparison above reads the old value. Listeners therefore receive
                // CycleNumberDifference's notification before CycleNumber's.
                mCycleNumber = value;
                UpdateProperty("CycleNumber");
            }
        }

        /// <summary>
        /// This value is derived and read-only to callers. Its private setter is called only from
        /// CycleNumber, so it holds the step between the last two non-null cycle numbers when that
        /// step is non-negative, and null otherwise.
        /// </summary>
        public uint? CycleNumberDifference
        {
            get
            {
                return mCycleNumberDifference;
            }
            private set
            {
                mCycleNumberDifference = value;
                UpdateProperty("CycleNumberDifference");
            }
        }

        public double? CompressionGamma
        {
            get
            {
                return mCompressionGamma;
            }
            set
            {
                mCompressionGamma = value;
                UpdateProperty("CompressionGamma");
            }
        }
        public double? ExpansionGamma
        {
            get
            {
                return mExpansionGamma;
            }
            set
            {
                mExpansionGamma = value;
                UpdateProperty("ExpansionGamma");
            }
        }
        /// <summary>
        /// The knock values are independent of one another; setting one does not clear or recompute
        /// the others.
        /// </summary>
        public double? KnockIntensity
        {
            get
            {
                return mKnockIntensity;
            }
            set
            {
                mKnockIntensity = value;
                UpdateProperty("KnockIntensity");
            }
        }
        public double? KnockMaxPressure
        {
            get
            {
                return mKnockMaxPressure;
            }
            set
            {
                mKnockMaxPressure = value;
                UpdateProperty("KnockMaxPressure");
            }
        }
        public double? KnockMaxRipple
        {
            get
            {
                return mKnockMaxRipple;
            }
            set
            {
                mKnockMaxRipple = value;
                UpdateProperty("KnockMaxRipple");
            }
        }
        public double? KnockRippleSum
        {
            get
            {
                return mKnockRippleSum;
            }
            set
            {
                mKnockRippleSum = value;
                UpdateProperty("KnockRippleSum");
            }
        }

        public double? CombustionIntensity
        {
            get
            {
                return mCombustionIntensity;
            }
            set
            {
                mCombustionIntensity = value;
                UpdateProperty("CombustionIntensity");
            }
        }
        public double? HRSlopeChange
        {
            get
            {
                return mHRSlopeChange;
            }
            set
            {
                mHRSlopeChange = value;
                UpdateProperty("HRSlopeChange");
            }
        }

        /// <summary>
        /// The value is stored as given, with no unit conversion or range check. Like every metric
        /// here, it accepts any double, including negative values or NaN.
        /// </summary>
        public double? AverageSpeed
        {
            get
            {
                return mAverageSpeed;
            }
            set
            {
                mAverageSpeed = value;
                UpdateProperty("AverageSpeed");
            }
        }

        /// <summary>
        /// The constructor writes the fields directly rather than through the properties, so
        /// construction raises no PropertyChanged events. Every metric, the cylinder and both cycle
        /// fields start as null, which means the first CycleNumber assignment always leaves the
        /// difference null.
        /// </summary>
        public CombustionMetricsModel()
        {
            mSOC = null;
            mCA10 = null;
            mCAx1 = null;
            mCA50 = null;
            mCAx2 = null;
            mCA90 = null;
            mBurnDuration = null;
            mPeakPressureCrankAngle = null;
            mPeakPressure = null;
            mRateOfPressureRise = null;
            mPMEP = null;
            mIMEPNet = null;
            mIMEPGross = null;
            mHRRMax = null;
            mHRRMaxCrankAngle = null;
            mCycleNumber = null;
            mCycleNumberDifference = null;
            mExpansionGamma = null;
            mCompressionGamma = null;
            mKnockIntensity = null;
            mKnockMaxPressure = null;
            mKnockMaxRipple = null;
            mKnockRippleSum = null;
            mCombustionIntensity = null;
            mHRSlopeChange = null;
            mAverageSpeed = null;
            mCylinder = null;
        }

        /// <summary>
        /// This is null until something subscribes, and UpdateProperty checks for that before
        /// invoking it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously inside whichever setter called this method. Any exception
        /// they throw propagates out of that setter after the backing field has already been
        /// updated, so the new value stays stored even though the caller sees a failure.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
