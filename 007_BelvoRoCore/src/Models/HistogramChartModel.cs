namespace BelvoRo.Core.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Histogram that keeps counts and percentages in NumberOfBins + 2 slots, with the lower and
    /// upper boundary at the outer edges.
    /// </summary>
    public sealed class HistogramChartModel
    {
        #region Fields
        private uint[] mCounts;
        private double[] mPercentage;

        private double[] mBins;
        private double mRightBoundary;
        private double mLeftBoundary;

        private int mNumberOfBins;
        private double mRange;
        private double mStepSize;
        private uint mSum;
        #endregion

        #region Public Methods
        /// <summary>
        /// Increments the count of the corresponding bin in the histogram that contains the given test value.
        /// </summary>
        public void Update(double value)
        {
            // Check boundaries
            if (value < mLeftBoundary)
            {
                mCounts[0]++;
            }
            else if (value > mRightBoundary)
            {
                mCounts[mCounts.Length - 1]++;
            }

            // Slot 1 covers [LeftBoundary, LeftBoundary + StepSize), and each slot after it is one
            // step wider. Only slots 1 to NumberOfBins - 1 are tested here.
            int i = 1;
            double lo = mLeftBoundary;
            double hi = lo + mStepSize;
            for (; i < mNumberOfBins; i++)
            {
                if (value >= lo && value < hi)
                {
                    mCounts[i]++;
                    break;
                }

                lo = hi;
                hi += mStepSize;
            }

            // In-range values the loop did not place land in slot NumberOfBins.
            if (i >= mNumberOfBins && !(value < mLeftBoundary) && !(value > mRightBoundary))
            {
                mCounts[mNumberOfBins]++;
            }

            // Every slot's percentage is recomputed against the new total. The total is at least 1
            // here, so the division is never by zero.
            mSum++;
            for (int j = 0; j < mCounts.Length; j++)
            {
                mPercentage[j] = 100.0 * mCounts[j] / mSum;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting a boundary rebuilds the bins and discards all counts collected so far.
        /// </summary>
        public double LeftBoundary
        {
            get
            {
                return this.mLeftBoundary;
            }
            set
            {
                this.mLeftBoundary = value;
                this.UpdateBins();
            }
        }

        public double RightBoundary
        {
            get
            {
                return this.mRightBoundary;
            }
            set
            {
                this.mRightBoundary = value;
                this.UpdateBins();
            }
        }

        public int NumberOfBins
        {
            get
            {
                return this.mNumberOfBins;
            }
            set
            {
                // Negative bin counts are clamped to 0.
                this.mNumberOfBins = System.Math.Max(0, value);
                this.UpdateBins();
            }
        }

        public double StepSize
        {
            get
            {
                return this.mStepSize;
            }
        }

        /// <summary>
        /// An enumerable which contains the percentage of each respective bin in the histogram.
        /// </summary>
        public IEnumerable<double> Percentage
        {
            get
            {
                // Returns the live array. It is replaced, not cleared, when the bounds or bin
                // count change, so an earlier reference goes stale.
                return mPercentage;
            }
        }

        /// <summary>
        /// An enumerable which contains the value of the bottom edge of each respective bin in the histogram.
        /// </summary>
        public IEnumerable<double> Bins
        {
            get
            {
                return mBins;
            }
        }

        /// <summary>
        /// Indicates the sum of all the bins in the histogram.
        /// </summary>
        public uint Count
        {
            get
            {
                return mSum;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs an object of type HistogramChartModel with the lower and upper bounds of the histogram set to 0 and 100, respectively.
        /// </summary>
        public HistogramChartModel()
        {   
            // Both boundaries must be set before NumberOfBins, because its setter builds the bins
            // from them.
            this.mLeftBoundary = 0.0;
            this.mRightBoundary = 100.0;
            this.NumberOfBins = 10;
        }
        #endregion

        #region Private Methods
        private void UpdateBins()
        {
            this.mCounts = new uint[mNumberOfBins + 2];
            mPercentage = new double[mNumberOfBins + 2];
            this.mBins = new double[mNumberOfBins + 2];
            this.mBins[0] = mLeftBoundary;
            mBins[mBins.Length - 1] = mRightBoundary;
            this.mSum = 0;
            mRange = mRightBoundary - mLeftBoundary;

            if (mNumberOfBins > 0)
            {
                // The range is split into NumberOfBins + 1 steps. With the defaults 0 to 100 and
                // 10 bins, the step is 100 / 11 ≈ 9.09, so the edges run 0, 9.09, 18.18 … 90.91,
                // 100.
                mStepSize = mRange / (mNumberOfBins + 1);
            }
            else
            {
                mStepSize = 0.0;
            }

            // Slots 0 and Length - 1 already hold the boundaries, so only the inner edges are
            // filled here.
            for (int i = 1; i <= mNumberOfBins; i++)
            {
                mBins[i] = mLeftBoundary + mStepSize * i;
            }
        }
        #endregion
    }
}
