/*
 * Holds a fixed set of twenty-seven chart data series, each pairing a double X with a double Y,
 * and exposes them through read-only properties. The constructor builds every series once, with
 * unsorted X values allowed, and the same instances live for the whole life of the object. The
 * class itself adds no points, so points can only reach a series through the reference its
 * property returns. ClearAll empties every series in place, so anyone holding a series keeps the
 * same reference and simply sees it become empty.
 */
namespace BelvoRo.Core.Models
{
    using SciChart.Charting.Model.DataSeries;

    /// <summary>
    /// Sealed, so this class alone fixes the set of series and how long each lives. Each field is
    /// written only in the constructor and has no setter, so every property returns the same
    /// instance for the object's life.
    /// </summary>
    public sealed class CombustionMetricsTrendChartModel
    {
        /// <summary>
        /// Each field below holds one series and is non-null once the constructor finishes. The
        /// getters and ClearAll rely on that and do no null checks.
        /// </summary>
        private IDataSeries<double, double> mSOC;
        private IDataSeries<double, double> mCA10;
        private IDataSeries<double, double> mCAx1;
        private IDataSeries<double, double> mCA50;
        private IDataSeries<double, double> mCAx2;
        private IDataSeries<double, double> mCA90;
        private IDataSeries<double, double> mBurnDuration;
        private IDataSeries<double, double> mPeakPressureCrankAngle;
        private IDataSeries<double, double> mPeakPressure;
        private IDataSeries<double, double> mPeggedPressure;
        private IDataSeries<double, double> mRateOfPressureRise;
        private IDataSeries<double, double> mPMEP;
        private IDataSeries<double, double> mIMEPNet;
        private IDataSeries<double, double> mIMEPGross;
        private IDataSeries<double, double> mHRRMax;
        private IDataSeries<double, double> mHRRMaxCrankAngle;
        private IDataSeries<double, double> mCumulativeHR;
        private IDataSeries<double, double> mMisfireStatus;
        private IDataSeries<double, double> mLatefireStatus;
        private IDataSeries<double, double> mCompressionGamma;
        private IDataSeries<double, double> mExpansionGamma;
        private IDataSeries<double, double> mKnockIntensity;
        private IDataSeries<double, double> mKnockMaxPressure;
        private IDataSeries<double, double> mKnockMaxRipple;
        private IDataSeries<double, double> mKnockRippleSum;
        private IDataSeries<double, double> mCombustionIntensity;
        private IDataSeries<double, double> mAverageSpeed;

        /// <summary>
        /// Returns the stored reference, not a copy, so points appended through it land in the
        /// series that ClearAll later empties. Every other property below follows the same pattern.
        /// </summary>
        public IDataSeries<double, double> SOC
        {
            get
            {
                return this.mSOC;
            }
        }

        public IDataSeries<double, double> CA10
        {
            get
            {
                return this.mCA10;
            }
        }

        public IDataSeries<double, double> CAx1
        {
            get
            {
                return this.mCAx1;
            }
        }

        public IDataSeries<double, double> CA50
        {
            get
            {
                return this.mCA50;
            }
        }

        public IDataSeries<double, double> CAx2
        {
            get
            {
                return this.mCAx2;
            }
        }

        public IDataSeries<double, double> CA90
        {
            get
            {
                return this.mCA90;
            }
        }

        public IDataSeries<double, double> BurnDuration
        {
            get
            {
                return this.mBurnDuration;
            }
        }

        public IDataSeries<double, double> PeakPressureCrankAngle
        {
            get
            {
                return this.mPeakPressureCrankAngle;
            }
        }

        public IDataSeries<double, double> PeakPressure
        {
            get
            {
                return this.mPeakPressure;
            }
        }

        public IDataSeries<double, double> PeggedPressure
        {
            get
            {
                return this.mPeggedPressure;
            }
        }

        public IDataSeries<double, double> RateOfPressureRise
        {
            get
            {
                return this.mRateOfPressureRise;
            }
        }

        public IDataSeries<double, double> PMEP
        {
            get
            {
                return this.mPMEP;
            }
        }

        public IDataSeries<double, double> IMEPNet
        {
            get
            {
                return this.mIMEPNet;
            }
        }

        public IDataSeries<double, double> IMEPGross
        {
            get
            {
                return this.mIMEPGross;
            }
        }

        public IDataSeries<double, double> HRRMax
        {
            get
            {
                return this.mHRRMax;
            }
        }

        public IDataSeries<double, double> HRRMaxCrankAngle
        {
            get
            {
                return this.mHRRMaxCrankAngle;
            }
        }

        public IDataSeries<double, double> CumulativeHR
        {
            get
            {
                return this.mCumulativeHR;
            }
        }

        public IDataSeries<double, double> MisfireStatus
        {
            get
            {
                return this.mMisfireStatus;
            }
        }

        public IDataSeries<double, double> LatefireStatus
        {
            get
            {
                return this.mLatefireStatus;
            }
        }

        public IDataSeries<double, double> CompressionGamma
        {
            get
            {
                return this.mCompressionGamma;
            }
        }

        public IDataSeries<double, double> ExpansionGamma
        {
            get
            {
                return this.mExpansionGamma;
            }
        }

        public IDataSeries<double, double> KnockIntensity
        {
            get
            {
                return this.mKnockIntensity;
            }
        }

        public IDataSeries<double, double> KnockMaxPressure
        {
            get
            {
                return this.mKnockMaxPressure;
            }
        }

        public IDataSeries<double, double> KnockMaxRipple
        {
            get
            {
                return this.mKnockMaxRipple;
            }
        }

        public IDataSeries<double, double> KnockRippleSum
        {
            get
            {
                return this.mKnockRippleSum;
            }
        }

        public IDataSeries<double, double> CombustionIntensity
        {
            get
            {
                return this.mCombustionIntensity;
            }
        }

        /// <summary>
        /// Last of the twenty-seven properties. A new metric needs a field, a property here, an
        /// allocation in the constructor and a Clear call in ClearAll; otherwise it stays null or
        /// keeps old points after a reset.
        /// </summary>
        public IDataSeries<double, double> AverageSpeed
        {
            get
            {
                return this.mAverageSpeed;
            }
        }

        /// <summary>
        /// Allocates every series up front so the getters never hand out null and ClearAll can call
        /// Clear on each field without a check.
        /// </summary>
        public CombustionMetricsTrendChartModel()
        {
            // AcceptsUnsortedData lets a point be appended with an X lower than the last one. With
            // the library's default of sorted data such an append is rejected, so adding X = 5
            // after X = 10 would fail.
            this.mSOC = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCA10 = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCAx1 = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCA50 = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCAx2 = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCA90 = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mBurnDuration = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mPeakPressureCrankAngle = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mPeakPressure = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mPeggedPressure = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mRateOfPressureRise = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mPMEP = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mIMEPNet = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mIMEPGross = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mHRRMax = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mHRRMaxCrankAngle = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCumulativeHR = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mMisfireStatus = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mLatefireStatus = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCompressionGamma = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mExpansionGamma = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mKnockIntensity = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mKnockMaxPressure = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mKnockMaxRipple = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mKnockRippleSum = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            this.mCombustionIntensity = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
            // Every series above is built with the same setting. A series created without it would
            // reject out-of-order X values where the others accept them.
            this.mAverageSpeed = new XyDataSeries<double, double>() { AcceptsUnsortedData = true };
        }

        /// <summary>
        /// Empties every series in place rather than building new ones, so references handed out
        /// earlier still point at the live series, now with no points.
        /// </summary>
        public void ClearAll()
        {
            // The order of these calls has no dependency, since each series is cleared on its own.
            // The list matches the fields one for one.
            this.mSOC.Clear();
            this.mCA10.Clear();
            this.mCAx1.Clear();
            this.mCA50.Clear();
            this.mCAx2.Clear();
            this.mCA90.Clear();
            this.mBurnDuration.Clear();
            this.mPeakPressureCrankAngle.Clear();
            this.mPeakPressure.Clear();
            this.mPeggedPressure.Clear();
            this.mRateOfPressureRise.Clear();
            this.mPMEP.Clear();
            this.mIMEPNet.Clear();
            this.mIMEPGross.Clear();
            this.mHRRMax.Clear();
            this.mHRRMaxCrankAngle.Clear();
            this.mCumulativeHR.Clear();
            this.mMisfireStatus.Clear();
            this.mLatefireStatus.Clear();
            this.mCompressionGamma.Clear();
            this.mExpansionGamma.Clear();
            this.mKnockIntensity.Clear();
            this.mKnockMaxPressure.Clear();
            this.mKnockMaxRipple.Clear();
            this.mKnockRippleSum.Clear();
            this.mCombustionIntensity.Clear();
            // Once this returns, every series holds zero points but is still the same object with
            // the same unsorted-data setting, ready for new appends.
            this.mAverageSpeed.Clear();
        }
    }
}
