/*
 * Keeps per-cylinder statistics for knock and combustion metrics, with two managers that each own
 * twenty cylinder holders. A manager's Update sends an incoming data interface to the matching
 * holder or holders. Each holder feeds the values it accepts into its own MetricStatistics
 * objects, and the manager counts, per cylinder, how many updates landed. NumberOfCyclesToAverage
 * on a manager pushes one capacity value into every MetricStatistics of every holder, and Reset
 * clears both the statistics and the counts. Cross-cylinder averages use only cylinders whose
 * count is above zero, so counts and statistics must be cleared together to stay consistent.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Holds knock ratio, knock saturation and reference saturation statistics for one cylinder,
    /// plus the latest window status. The cylinder number is fixed at construction and is the key
    /// that Update matches against the incoming slots.
    /// </summary>
    public sealed class CylinderKnockMetricStatistics
    {
        private int mCylinder;
        /// <summary>
        /// This is the window status from the last accepted sample. It is Disabled before the first
        /// accepted update and again after Reset.
        /// </summary>
        private CylinderKnockWindowStatus mKnockWindowStatus;
        private MetricStatistics mKnockRatio;
        private MetricStatistics mKnockSaturation;
        private MetricStatistics mReferenceSaturation;

        public int Cylinder { get { return mCylinder; } }
        public CylinderKnockWindowStatus KnockWindowStatus { get { return mKnockWindowStatus; } }
        public MetricStatistics KnockRatio { get { return mKnockRatio; } }
        public MetricStatistics KnockSaturation { get { return mKnockSaturation; } }
        public MetricStatistics ReferenceSaturation { get { return mReferenceSaturation; } }

        /// <summary>
        /// Each statistic starts with 100. A manager overwrites this through SetCapacity as soon as
        /// its NumberOfCyclesToAverage is assigned.
        /// </summary>
        public CylinderKnockMetricStatistics(int cylinder)
        {
            mCylinder = cylinder;
            mKnockWindowStatus = CylinderKnockWindowStatus.Disabled;
            mKnockRatio = new MetricStatistics(100);
            mKnockSaturation = new MetricStatistics(100);
            mReferenceSaturation = new MetricStatistics(100);
        }

        /// <summary>
        /// Looks for this cylinder among the eight slots Data1 to Data8 of one knock interface. If
        /// the matching slot has new data, its three values and its status are taken in. Returns
        /// true only when the statistics changed, and that result is what the manager counts.
        /// </summary>
        public bool Update(KnockCylinderIntensityRegionDataInterface dataInterface)
        {
            // The slots are tested as an else-if chain, so only the first slot whose cylinder
            // matches is considered. If that slot has NewDataAvailable false, later slots are not
            // examined and the method returns false.
            if (dataInterface.Data1.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data1.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data1.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data1.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data1.ReferenceSaturation);
                    // The status is read from the same slot as the three values, so it always
                    // belongs to the sample just added.
                    mKnockWindowStatus = dataInterface.Data1.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data2.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data2.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data2.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data2.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data2.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data2.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data3.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data3.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data3.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data3.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data3.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data3.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data4.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data4.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data4.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data4.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data4.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data4.WindowStatus;
                    return true;
                }
            }
            else if  (dataInterface.Data5.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data5.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data5.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data5.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data5.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data5.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data6.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data6.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data6.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data6.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data6.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data6.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data7.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data7.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data7.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data7.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data7.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data7.WindowStatus;
                    return true;
                }
            }
            else if (dataInterface.Data8.Cylinder == this.Cylinder)
            {
                if (dataInterface.Data8.NewDataAvailable == true)
                {
                    mKnockRatio.Update(dataInterface.Data8.KnockRatio);
                    mKnockSaturation.Update(dataInterface.Data8.KnockSaturation);
                    mReferenceSaturation.Update(dataInterface.Data8.ReferenceSaturation);
                    mKnockWindowStatus = dataInterface.Data8.WindowStatus;
                    return true;
                }
            }
            // Reached when no slot names this cylinder, or when the first matching slot had no new
            // data. No field changes in either case.
            return false;
        }

        /// <summary>
        /// Clears all three statistics and restores Disabled, matching the constructed state.
        /// Capacity is not set here; only SetCapacity does that.
        /// </summary>
        public void Reset()
        {
            mKnockRatio.Clear();
            mKnockSaturation.Clear();
            mReferenceSaturation.Clear();
            mKnockWindowStatus = CylinderKnockWindowStatus.Disabled;
        }

        /// <summary>
        /// Gives one capacity to all three statistics so they stay in step. The manager's
        /// NumberOfCyclesToAverage setter calls this for every holder.
        /// </summary>
        public void SetCapacity(int capacity)
        {
            mKnockRatio.Capacity = capacity;
            mKnockSaturation.Capacity = capacity;
            mReferenceSaturation.Capacity = capacity;
        }
    }

    /// <summary>
    /// Holds nineteen combustion metric statistics for one cylinder. Unlike the knock holder, it
    /// never checks the cylinder itself; the manager picks the holder from the interface's
    /// Cylinder.
    /// </summary>
    public sealed class CylinderCombustionMetricStatistics
    {
        #region Private Variables

        private int mCylinder;
        private MetricStatistics mSOC;
        private MetricStatistics mCA10;
        private MetricStatistics mCAx1;
        private MetricStatistics mCA50;
        private MetricStatistics mCAx2;
        private MetricStatistics mCA90;
        private MetricStatistics mCOVOfIMEP;
        private MetricStatistics mPeakLocation;
        private MetricStatistics mPeakPressure;
        private MetricStatistics mMisfirePercent;
        private MetricStatistics mLatefirePercent;
        private MetricStatistics mPMEP;
        private MetricStatistics mIMEPGross;
        private MetricStatistics mIMEPNet;
        private MetricStatistics mKnockIntensity;
        private MetricStatistics mCombustionIntensity;
        private MetricStatistics mROPRMax;
        private MetricStatistics mMaxKnockPressure;
        private MetricStatistics mKnockRippleSum;
        #endregion

        #region Public Properties

        public int Cylinder { get { return mCylinder; } }
        public MetricStatistics SOC { get { return mSOC; } }
        public MetricStatistics CA10 { get { return mCA10; } }
        public MetricStatistics CAx1 { get { return mCAx1; } }
        public MetricStatistics CA50 { get { return mCA50; } }
        public MetricStatistics CAx2 { get { return mCAx2; } }
        public MetricStatistics CA90 { get { return mCA90; } }
        public MetricStatistics COVOfIMEP { get { return mCOVOfIMEP; } }
        public MetricStatistics PeakLocation { get { return mPeakLocation; } }
        public MetricStatistics PeakPressure { get { return mPeakPressure; } }
        public MetricStatistics MisfirePercent { get { return mMisfirePercent; } }
        public MetricStatistics LatefirePercent { get { return mLatefirePercent; } }
        public MetricStatistics PMEP { get { return mPMEP; } }
        public MetricStatistics IMEPGross { get { return mIMEPGross; } }
        public MetricStatistics IMEPNet { get { return mIMEPNet; } }
        public MetricStatistics KnockIntensity { get { return mKnockIntensity; } }
        public MetricStatistics CombustionIntensity { get { return mCombustionIntensity; } }
        public MetricStatistics ROPRMax { get { return mROPRMax; } }
        public MetricStatistics MaxKnockPressure { get { return mMaxKnockPressure; } }
        public MetricStatistics KnockRippleSum { get { return mKnockRippleSum; } }
        #endregion

        #region Constructors

        /// <summary>
        /// Every statistic starts at 100, and the manager replaces this through SetCapacity.
        /// </summary>
        public CylinderCombustionMetricStatistics(int cylinder)
        {
            mCylinder = cylinder;
            mSOC = new MetricStatistics(100);
            mCA10 = new MetricStatistics(100);
            mCAx1 = new MetricStatistics(100);
            mCA50 = new MetricStatistics(100);
            mCAx2 = new MetricStatistics(100);
            mCA90 = new MetricStatistics(100);
            mCOVOfIMEP = new MetricStatistics(100);
            mPeakLocation = new MetricStatistics(100);
            mPeakPressure = new MetricStatistics(100);
            mMisfirePercent = new MetricStatistics(100);
            mLatefirePercent = new MetricStatistics(100);
            mPMEP = new MetricStatistics(100);
            mIMEPGross = new MetricStatistics(100);
            mIMEPNet = new MetricStatistics(100);
            mKnockIntensity = new MetricStatistics(100);
            mCombustionIntensity = new MetricStatistics(100);
            mROPRMax = new MetricStatistics(100);
            mMaxKnockPressure = new MetricStatistics(100);
            mKnockRippleSum = new MetricStatistics(100);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Feeds each metric on its own: a value is added only when its IsDataValid flag is set, so
        /// one call can advance some statistics and leave others untouched. Example: if only CA50
        /// and IMEPNet are valid, only those two receive a sample.
        /// </summary>
        public void Update(RTCDCCylinderCyclicRegionDataInterface dataInterface)
        {
            if (dataInterface.SOC.IsDataValid) { mSOC.Update(dataInterface.SOC.Value); }
            if (dataInterface.CA10.IsDataValid) { mCA10.Update(dataInterface.CA10.Value); }
            if (dataInterface.CAx1.IsDataValid) { mCAx1.Update(dataInterface.CAx1.Value); }
            if (dataInterface.CA50.IsDataValid) { mCA50.Update(dataInterface.CA50.Value); }
            if (dataInterface.CAx2.IsDataValid) { mCAx2.Update(dataInterface.CAx2.Value); }
            if (dataInterface.CA90.IsDataValid) { mCA90.Update(dataInterface.CA90.Value); }
            if (dataInterface.COVOfIMEP.IsDataValid) { mCOVOfIMEP.Update(dataInterface.COVOfIMEP.Value); }
            if (dataInterface.PeakLocation.IsDataValid) { mPeakLocation.Update(dataInterface.PeakLocation.Value); }
            if (dataInterface.PeakPressure.IsDataValid) { mPeakPressure.Update(dataInterface.PeakPressure.Value); }
            if (dataInterface.MisfirePercent.IsDataValid) { mMisfirePercent.Update(dataInterface.MisfirePercent.Value); }
            if (dataInterface.LatefirePercent.IsDataValid) { mLatefirePercent.Update(dataInterface.LatefirePercent.Value); }
            if (dataInterface.PMEP.IsDataValid) { mPMEP.Update(dataInterface.PMEP.Value); }
            if (dataInterface.IMEPGross.IsDataValid) { mIMEPGross.Update(dataInterface.IMEPGross.Value); }
            if (dataInterface.IMEPNet.IsDataValid) { mIMEPNet.Update(dataInterface.IMEPNet.Value); }
            if (dataInterface.KnockIntensity.IsDataValid) { mKnockIntensity.Update(dataInterface.KnockIntensity.Value); }
            if (dataInterface.CombustionIntensity.IsDataValid) { mCombustionIntensity.Update(dataInterface.CombustionIntensity.Value); }
            if (dataInterface.ROPRMax.IsDataValid) { mROPRMax.Update(dataInterface.ROPRMax.Value); }
            if (dataInterface.MaxKnockPressure.IsDataValid) { mMaxKnockPressure.Update(dataInterface.MaxKnockPressure.Value); }
            if (dataInterface.KnockRippleSum.IsDataValid) { mKnockRippleSum.Update(dataInterface.KnockRippleSum.Value); }
        }

        /// <summary>
        /// Clears every statistic. The cylinder number and the capacity setting are left unchanged.
        /// </summary>
        public void Reset()
        {
            mSOC.Clear();
            mCA10.Clear();
            mCAx1.Clear();
            mCA50.Clear();
            mCAx2.Clear();
            mCA90.Clear();
            mCOVOfIMEP.Clear();
            mPeakLocation.Clear();
            mPeakPressure.Clear();
            mMisfirePercent.Clear();
            mLatefirePercent.Clear();
            mPMEP.Clear();
            mIMEPGross.Clear();
            mIMEPNet.Clear();
            mKnockIntensity.Clear();
            mCombustionIntensity.Clear();
            mROPRMax.Clear();
            mMaxKnockPressure.Clear();
            mKnockRippleSum.Clear();
            
        }

        /// <summary>
        /// Sets the same capacity on all nineteen statistics. The manager calls this whenever
        /// NumberOfCyclesToAverage changes.
        /// </summary>
        public void SetCapacity(int capacity)
        {
            mSOC.Capacity = capacity;
            mCA10.Capacity = capacity;
            mCAx1.Capacity = capacity;
            mCA50.Capacity = capacity;
            mCAx2.Capacity = capacity;
            mCA90.Capacity = capacity;
            mCOVOfIMEP.Capacity = capacity;
            mPeakLocation.Capacity = capacity;
            mPeakPressure.Capacity = capacity;
            mMisfirePercent.Capacity = capacity;
            mLatefirePercent.Capacity = capacity;
            mPMEP.Capacity = capacity;
            mIMEPGross.Capacity = capacity;
            mIMEPNet.Capacity = capacity;
            mKnockIntensity.Capacity = capacity;
            mCombustionIntensity.Capacity = capacity;
            mROPRMax.Capacity = capacity;
            mMaxKnockPressure.Capacity = capacity;
            mKnockRippleSum.Capacity = capacity;
        }
        #endregion
    }

    /// <summary>
    /// Owns one knock holder per cylinder from 1 to 20, stored at index cylinder - 1. A parallel
    /// array counts the accepted updates per cylinder at the same index.
    /// </summary>
    public sealed class CylinderKnockMetricStatisticsManager
    {
        #region Constants

        public const int MAX_NUM_CYLINDERS = 20;

        #endregion
        #region Private Variables

        /// <summary>
        /// Index i holds cylinder i + 1. The array is filled in the constructor before anything
        /// reads it.
        /// </summary>
        private CylinderKnockMetricStatistics[] mCylinderKnockMetricStatistics;
        /// <summary>
        /// Counts only updates for which the holder returned true. GetAllCylinderMetricAverage uses
        /// a count above zero to decide which cylinders take part.
        /// </summary>
        private int[] mUpdateCounts;
        private int mNumberOfCyclesToAverage;

        #endregion
        #region Public Properties
        
        /// <summary>
        /// Returns the internal array itself in cylinder order 1 to 20, so callers see the live
        /// holders rather than copies.
        /// </summary>
        public IEnumerable<CylinderKnockMetricStatistics> CylinderMetricStatistics { get { return mCylinderKnockMetricStatistics; } }
        /// <summary>
        /// Cylinder numbers are one-based here. A cylinder outside 1 to 20 throws
        /// IndexOutOfRangeException, whereas GetMetricsStatistics returns null for the same input.
        /// </summary>
        public CylinderKnockMetricStatistics this[int cylinder] { get { return mCylinderKnockMetricStatistics[cylinder - 1]; } }
        public int NumberOfCyclesToAverage { 
            get
            {
                return mNumberOfCyclesToAverage;
            }
            set 
            {
                // The value is clamped to at least 1, so 0 or -5 become 1. It is then pushed to
                // every holder as its capacity.
                mNumberOfCyclesToAverage = System.Math.Max(1, value);
                foreach (CylinderKnockMetricStatistics cylinderMetricStatistics in mCylinderKnockMetricStatistics)
                {
                    cylinderMetricStatistics.SetCapacity(mNumberOfCyclesToAverage);
                }
            }
        }
        /// <summary>
        /// The array always has twenty entries, so Max never sees an empty sequence. The result is
        /// 0 until some cylinder accepts an update.
        /// </summary>
        public int MaxCount { get { return mUpdateCounts.Max(); } }
        #endregion
        #region Constructor
        public CylinderKnockMetricStatisticsManager()
        {
            //Create metric holders for each cylinder
            mCylinderKnockMetricStatistics = new CylinderKnockMetricStatistics[MAX_NUM_CYLINDERS];
            mUpdateCounts = new int[MAX_NUM_CYLINDERS];
            // All holders must exist before the next step. The NumberOfCyclesToAverage setter
            // walks the whole array and would hit null entries otherwise.
            for (int i = 1; i <= MAX_NUM_CYLINDERS; i++)
            {
                mCylinderKnockMetricStatistics[i - 1] = new CylinderKnockMetricStatistics(i);
            }
            // This goes through the setter, so every holder's capacity becomes 10, replacing the
            // 100 set in the holder constructor.
            NumberOfCyclesToAverage = 10;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Picks a block of holders from the cylinder in Data1 and offers the interface to each
        /// holder in that block. It increments the count of every holder that accepted data.
        /// </summary>
        public void Update(KnockCylinderIntensityRegionDataInterface dataInterface)
        {
            int firstIndex, lastIndex;
            // Data1.Cylinder 1 selects indices 0 to 7 (cylinders 1 to 8), and 9 selects 8 to 15
            // (cylinders 9 to 16). Any other value falls to 16 to 19 (cylinders 17 to 20).
            // Example: Data1.Cylinder = 9 offers the interface only to the holders for cylinders 9
            // to 16.
            if (dataInterface.Data1.Cylinder == 1)
            {
                firstIndex = 0;
                lastIndex = 7;
            }
            else if (dataInterface.Data1.Cylinder == 9)
            {
                firstIndex = 8;
                lastIndex = 15;
            }
            else
            {
                firstIndex = 16;
                lastIndex = 19;
            }

            for (int i = firstIndex; i <= lastIndex; i++)
			{
                // Each holder searches the slots for its own cylinder. Counting only on a true
                // result keeps the counts in line with real updates.
                if (mCylinderKnockMetricStatistics[i].Update(dataInterface))
				{
                    mUpdateCounts[i]++;
				}
			}
        }
        /// <summary>
        /// Returns null instead of throwing for a cylinder outside 1 to the array length, which is
        /// 20.
        /// </summary>
        public CylinderKnockMetricStatistics GetMetricsStatistics(int cylinder)
        {
            if (cylinder > 0 && cylinder <= mCylinderKnockMetricStatistics.Count())
            {
                return mCylinderKnockMetricStatistics[cylinder - 1];
            }
            return null;
        }
        /// <summary>
        /// Clears statistics and counts together. Clearing only one of them would let cylinders
        /// with empty statistics still count in the cross-cylinder average, or leave out cylinders
        /// that do have data.
        /// </summary>
        public void Reset()
        {
            foreach (CylinderKnockMetricStatistics tMS in mCylinderKnockMetricStatistics)
            {
                tMS.Reset();
            }

            for (int i = 0; i < mUpdateCounts.Count(); i++)
            {
                mUpdateCounts[i] = 0;
            }
        }
        /// <summary>
        /// Returns the plain mean of per-cylinder averages over cylinders that have accepted at
        /// least one update. Each such cylinder weighs the same regardless of how many samples it
        /// holds. Only KnockRatio is handled; any other metric returns 0.0.
        /// </summary>
        public double GetAllCylinderMetricAverage(CylinderKnockMetric metric)
        {
            double sum = 0.0;
            int count = 0;

            if (metric == CylinderKnockMetric.KnockRatio)
            {
                for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                {
                    if (mUpdateCounts[i] > 0)
                    {
                        // Example: cylinders 1 and 2 were updated with KnockRatio averages 2.0 and
                        // 4.0, and the rest never were. That gives sum 6.0, count 2 and result
                        // 3.0.
                        sum += mCylinderKnockMetricStatistics[i].KnockRatio.Average;
                        count++;
                    }
                }
            }
            else
            {
                return 0.0;
            }

            // With no updated cylinder the result is 0.0 rather than the NaN that 0.0 / 0 would
            // give.
            if (count <= 0)
            {
                return 0.0;
            }

            return sum / count;
        }
        /// <summary>
        /// One-based with no range check, so cylinder 0 or any value above 20 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetUpdateCounts(int cylinder)
        {
            return mUpdateCounts[cylinder - 1];
        }
        #endregion
    }

    /// <summary>
    /// Uses the same layout as the knock manager for twenty combustion holders. Here each interface
    /// carries a single cylinder and goes straight to that cylinder's holder.
    /// </summary>
    public sealed class CylinderCombustionMetricStatisticsManager
    {
        #region Constants

        public const int MAX_NUM_CYLINDERS = 20;

        #endregion

        #region Private Variables

        private CylinderCombustionMetricStatistics[] mCylinderCombustionMetricStatistics;
        private int[] mUpdateCounts;
        private int mNumberOfCyclesToAverage;

        #endregion

        #region Public Properties
        
        public IEnumerable<CylinderCombustionMetricStatistics> CylinderMetricStatistics { get { return mCylinderCombustionMetricStatistics; } }
        /// <summary>
        /// One-based. Out-of-range cylinders throw IndexOutOfRangeException, while
        /// GetMetricsStatistics returns null.
        /// </summary>
        public CylinderCombustionMetricStatistics this[int cylinder] { get { return mCylinderCombustionMetricStatistics[cylinder - 1]; } }

        public int NumberOfCyclesToAverage { 
            get
            {
                return mNumberOfCyclesToAverage;
            }
            set 
            {
                // Clamped to at least 1 and applied to every holder, as in the knock manager.
                mNumberOfCyclesToAverage = System.Math.Max(1, value);
                foreach (CylinderCombustionMetricStatistics cylinderMetricStatistics in mCylinderCombustionMetricStatistics)
                {
                    cylinderMetricStatistics.SetCapacity(mNumberOfCyclesToAverage);
                }
            }
        }
        
        /// <summary>
        /// Always over twenty entries, so it never throws for an empty sequence.
        /// </summary>
        public int MaxCount { get { return mUpdateCounts.Max(); } }

        #endregion

        #region Constructor
        public CylinderCombustionMetricStatisticsManager()
        {
            //Create metric holders for each cylinder
            mCylinderCombustionMetricStatistics = new CylinderCombustionMetricStatistics[MAX_NUM_CYLINDERS];
            mUpdateCounts = new int[MAX_NUM_CYLINDERS];
            for (int i = 1; i <= MAX_NUM_CYLINDERS; i++)
            {
                mCylinderCombustionMetricStatistics[i - 1] = new CylinderCombustionMetricStatistics(i);
            }
            // Runs after all holders exist so that the setter can reach each one. It sets every
            // capacity to 10.
            NumberOfCyclesToAverage = 10;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Routes by the interface's own one-based Cylinder. A value outside 1 to 20 throws
        /// IndexOutOfRangeException before the count changes.
        /// </summary>
        public void Update(RTCDCCylinderCyclicRegionDataInterface dataInterface)
        {
            mCylinderCombustionMetricStatistics[dataInterface.Cylinder - 1].Update(dataInterface);
            // The count rises on every call, even when none of the interface's metrics was valid.
            // A counted cylinder can therefore still have no samples for a particular metric.
            mUpdateCounts[dataInterface.Cylinder - 1]++;
        }
        /// <summary>
        /// Returns null for cylinders outside 1 to 20 instead of throwing.
        /// </summary>
        public CylinderCombustionMetricStatistics GetMetricsStatistics(int cylinder)
        {
            if(cylinder > 0 && cylinder <= mCylinderCombustionMetricStatistics.Count())
            {
            return mCylinderCombustionMetricStatistics[cylinder - 1];
                }
            return null;
        }
        /// <summary>
        /// Clears statistics and counts together, so later averages start with no participating
        /// cylinders.
        /// </summary>
        public void Reset()
        {
            foreach (CylinderCombustionMetricStatistics tMS in mCylinderCombustionMetricStatistics)
            {
                tMS.Reset();
            }

            for (int i = 0; i < mUpdateCounts.Count(); i++)
            {
                mUpdateCounts[i] = 0;
            }
        }
        /// <summary>
        /// Each case sums the chosen metric's per-cylinder Average over cylinders whose count is
        /// above zero. The result is the unweighted mean of those averages, and an enum value
        /// without a case returns 0.0 at once.
        /// </summary>
        public double GetAllCylinderMetricAverage(CylinderCombustionMetric metric)
        {
            double sum = 0.0;
            int count = 0;
            switch (metric)
            {
                case CylinderCombustionMetric.SOC:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        // Example: cylinders 1, 2 and 3 are counted with SOC averages 1.0, 2.0 and
                        // 6.0. That gives sum 9.0, count 3 and result 3.0.
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].SOC.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CA10:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CA10.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CAx1:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CAx1.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CA50:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CA50.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CAx2:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CAx2.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CA90:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CA90.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.COVOfIMEP:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].COVOfIMEP.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.PeakLocation:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].PeakLocation.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.PeakPressure:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].PeakPressure.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.MisfirePercent:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].MisfirePercent.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.LatefirePercent:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].LatefirePercent.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.PMEP:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].PMEP.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.IMEPGross:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].IMEPGross.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.IMEPNet:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].IMEPNet.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.KnockIntensity:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].KnockIntensity.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.CombustionIntensity:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].CombustionIntensity.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.ROPRMax:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].ROPRMax.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.MaxKnockPressure:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].MaxKnockPressure.Average;
                            count++;
                        }
                    }
                    break;
                case CylinderCombustionMetric.KnockRippleSum:
                    for (int i = 0; i < MAX_NUM_CYLINDERS; i++)
                    {
                        if (mUpdateCounts[i] > 0)
                        {
                            sum += mCylinderCombustionMetricStatistics[i].KnockRippleSum.Average;
                            count++;
                        }
                    }
                    break;
                default:
                    return 0.0;
            }
            // When no cylinder was counted, the method returns 0.0 instead of dividing by zero.
            if (count <= 0)
            {
                return 0.0;
            }

            return sum / count;
        }
        
        /// <summary>
        /// One-based with no range check, so an invalid cylinder throws IndexOutOfRangeException.
        /// </summary>
        public int GetUpdateCounts(int cylinder)
        {
            return mUpdateCounts[cylinder - 1];
        }
        #endregion
    }
}
