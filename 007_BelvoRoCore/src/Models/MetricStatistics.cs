/*
 * Keeps a rolling window of the most recent values and derives summary statistics from it. Update
 * appends a value, drops the oldest once the window is full, keeps a running sum and marks the
 * cached average, standard deviation, median and quartiles stale. Each cached statistic is
 * recomputed on the next read of its property and then returned from the cache until another
 * Update. Every statistic reads as NaN while the window is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoRo.Core.Models
{
    public sealed class MetricStatistics
    {
        #region Fields

        /// <summary>
        /// Holds values in arrival order; the head is the oldest value and is the one removed when
        /// the window is full.
        /// </summary>
        private Queue<double> mData;

        /// <summary>
        /// Rebuilt and sorted on each median and quartile refresh that has three or more values; it
        /// does not follow mData between refreshes.
        /// </summary>
        private List<double> mSorted;

        /// <summary>
        /// A value of zero or less, which only the constructor can store, lifts the size limit in
        /// Update.
        /// </summary>
        private int mCapacity;

        /// <summary>
        /// Set by Update and cleared when the matching statistic is recomputed; Clear leaves these
        /// flags alone, but every getter checks Count first.
        /// </summary>
        private bool mHasUpdatedSinceLastAverageRequest;

        private bool mHasUpdatedSinceLastStandardDeviationRequest;

        private bool mHasUpdatedSinceLastMedianOrQuartileRequest;

        private double mStandardDeviation;

        private double mAverage;

        private double mMedian;

        /// <summary>
        /// Adjusted on each enqueue and dequeue, so Average needs no pass over the data.
        /// </summary>
        private double mSum;

        private double mLowerQuartile;

        private double mUpperQuartile;

        #endregion

        #region Properties

        public int Capacity
        {
            get => mCapacity;
            // Any change discards all stored values, and values below 1 are raised to 1.
            set
            {
                mCapacity = Math.Max(1, value);
                Clear();
                mData.TrimExcess();
            }
        }

        public int Count => mData.Count;

        /// <summary>
        /// A queue has no indexed tail, so this enumerates the whole window.
        /// </summary>
        public double LastValue => Count > 0 ? mData.Last() : double.NaN;

        public double Average
        {
            get
            {
                int count = Count;

                if (count > 0)
                {
                    if (mHasUpdatedSinceLastAverageRequest)
                    {
                        mAverage = mSum / count;
                        mHasUpdatedSinceLastAverageRequest = false;
                    }

                    return mAverage;
                }

                return double.NaN;
            }
        }

        /// <summary>
        /// Minimum and Maximum are not cached and scan the window on every read.
        /// </summary>
        public double Minimum => Count > 0 ? mData.Min() : double.NaN;

        public double Maximum => Count > 0 ? mData.Max() : double.NaN;

        public double Sum => Count > 0 ? mSum : double.NaN;

        /// <summary>
        /// Median and both quartiles share one stale flag, so reading any of them refreshes all
        /// three.
        /// </summary>
        public double Median
        {
            get
            {
                if (Count > 0)
                {
                    if (mHasUpdatedSinceLastMedianOrQuartileRequest)
                    {
                        UpdateMedianAndUpperLowerQuartiles();
                        mHasUpdatedSinceLastMedianOrQuartileRequest = false;
                    }

                    return mMedian;
                }

                return double.NaN;
            }
        }

        public double LowerQuartile
        {
            get
            {
                if (Count > 0)
                {
                    if (mHasUpdatedSinceLastMedianOrQuartileRequest)
                    {
                        UpdateMedianAndUpperLowerQuartiles();
                        mHasUpdatedSinceLastMedianOrQuartileRequest = false;
                    }

                    return mLowerQuartile;
                }

                return double.NaN;
            }
        }

        public double UpperQuartile
        {
            get
            {
                if (Count > 0)
                {
                    if (mHasUpdatedSinceLastMedianOrQuartileRequest)
                    {
                        UpdateMedianAndUpperLowerQuartiles();
                        mHasUpdatedSinceLastMedianOrQuartileRequest = false;
                    }

                    return mUpperQuartile;
                }

                return double.NaN;
            }
        }

        public double StandardDeviation
        {
            get
            {
                if (Count == 0)
                {
                    return double.NaN;
                }

                // Unlike the other cached getters, this one leaves clearing the flag to
                // UpdateStandardDeviation.
                if (mHasUpdatedSinceLastStandardDeviationRequest)
                {
                    UpdateStandardDeviation();
                }

                return mStandardDeviation;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The capacity is stored here without the clamp that the Capacity setter applies.
        /// </summary>
        public MetricStatistics(int capacity = 100)
        {
            mData = new Queue<double>();

            mSum = 0;

            mCapacity = capacity;

            mHasUpdatedSinceLastStandardDeviationRequest = false;

            mHasUpdatedSinceLastAverageRequest = false;

            mHasUpdatedSinceLastMedianOrQuartileRequest = false;

            mStandardDeviation = double.NaN;
        }

        #endregion

        #region Public API

        public void Clear()
        {
            mData.Clear();

            mSum = 0;
        }

        /// <summary>
        /// Example with capacity 3 holding 1, 2, 3 (sum 6): Update(4) dequeues 1 and subtracts it,
        /// then adds 4, leaving 2, 3, 4 with sum 9.
        /// </summary>
        public void Update(double value)
        {
            if (mCapacity > 0)
            {
                if (mData.Count >= mCapacity)
                {
                    mSum -= mData.Dequeue();
                }
            }

            mData.Enqueue(value);

            mSum += value;

            mHasUpdatedSinceLastStandardDeviationRequest = true;

            mHasUpdatedSinceLastAverageRequest = true;

            mHasUpdatedSinceLastMedianOrQuartileRequest = true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Computes the sample standard deviation by dividing by Count - 1, and reading Average
        /// refreshes the average cache as well. Example: 2 and 4 give an average of 3, squared
        /// deviations 1 + 1 = 2 and sqrt(2 / 1) ≈ 1.414; a single value gives 0.
        /// </summary>
        private void UpdateStandardDeviation()
        {
            double average = Average;

            if (Count > 1)
            {
                double value = 0;

                for (int i = 0; i < Count; i++)
                {
                    value += Math.Pow(mData.ElementAt(i) - average, 2);
                }

                mStandardDeviation = Math.Sqrt(value / (Count - 1));
            }
            else
            {
                mStandardDeviation = 0;
            }

            mHasUpdatedSinceLastStandardDeviationRequest = false;
        }

        /// <summary>
        /// Fewer than four values give no quartiles, which stay NaN; two values are averaged for
        /// the median, and three are sorted and the middle one is taken.
        /// </summary>
        private void UpdateMedianAndUpperLowerQuartiles()
        {
            int count = Count;

            // https://en.wikipedia.org/wiki/Median
            switch (count)
            {
                case 0:
                    mMedian = double.NaN;
                    mLowerQuartile = double.NaN;
                    mUpperQuartile = double.NaN;
                    break;
                case 1:
                    mMedian = mData.First();
                    mLowerQuartile = double.NaN;
                    mUpperQuartile = double.NaN;
                    break;
                case 2:
                    mMedian = mData.Sum() / count;
                    mLowerQuartile = double.NaN;
                    mUpperQuartile = double.NaN;
                    break;
                case 3:
                    mSorted = mData.ToList();
                    mSorted.Sort();
                    mMedian = mSorted[1];
                    mLowerQuartile = double.NaN;
                    mUpperQuartile = double.NaN;
                    break;
                default:
                    mSorted = mData.ToList();
                    mSorted.Sort();

                    int middleIndex, lowerQuartileIndex, upperQuartileIndex;

                    // Quartiles are picked at indices count / 4 and 3 * count / 4 using integer
                    // division, without interpolation. Example: sorted 1, 2, 3, 4 give a median of
                    // (2 + 3) / 2 = 2.5, a lower quartile at index 1 of 2 and an upper quartile at
                    // index 3 of 4.
                    if (count % 2 == 0)
                    {
                        middleIndex = count / 2;
                        lowerQuartileIndex = count / 4;
                        upperQuartileIndex = (3 * count) / 4;

                        mMedian = (mSorted[middleIndex - 1] + mSorted[middleIndex]) / 2;
                        mLowerQuartile = mSorted[lowerQuartileIndex];
                        mUpperQuartile = mSorted[upperQuartileIndex];
                    }
                    else
                    {
                        // Example: sorted 1, 2, 3, 4, 5 give middle index 2 and a median of 3,
                        // lower index 5 / 4 = 1 and a quartile of 2, and upper index 15 / 4 = 3
                        // and a quartile of 4.
                        middleIndex = count / 2;
                        lowerQuartileIndex = count / 4;
                        upperQuartileIndex = (3 * count) / 4;

                        mMedian = mSorted[middleIndex];
                        mLowerQuartile = mSorted[lowerQuartileIndex];
                        mUpperQuartile = mSorted[upperQuartileIndex];
                    }
                    break;
            }
        }

        #endregion
    }
}
