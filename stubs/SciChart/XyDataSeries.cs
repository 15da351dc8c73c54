// Stands in for the SciChart charting library (SciChart.Charting.Model.DataSeries): a series of X,Y points
// that holds what is appended and gives it back. Drawing requests do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SciChart.Charting.Common.Extensions;
using SciChart.Core.Framework;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// A series of points with one Y value per X value. Safe to fill and clear from several threads.
    /// </summary>
    public class XyDataSeries<TX, TY> : IXyDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        #region Fields

        private readonly object mSyncRoot = new object();
        private readonly List<TX> mXValues;
        private readonly List<TY> mYValues;
        private readonly SeriesColumn<TX> mXColumn;
        private readonly SeriesColumn<TY> mYColumn;
        private int? mFifoCapacity;

        #endregion

        #region Constructors

        public XyDataSeries() : this(0)
        {
        }

        /// <param name="capacity">The number of points to reserve room for.</param>
        public XyDataSeries(int capacity)
        {
            mXValues = new List<TX>(capacity);
            mYValues = new List<TY>(capacity);
            mXColumn = new SeriesColumn<TX>(mXValues, mSyncRoot, Clear);
            mYColumn = new SeriesColumn<TY>(mYValues, mSyncRoot, Clear);
        }

        #endregion

        #region Properties

        public string SeriesName { get; set; }

        public bool AcceptsUnsortedData { get; set; }

        public int Count
        {
            get { lock (mSyncRoot) return mXValues.Count; }
        }

        public IList<TX> XValues => mXColumn;

        public IList<TY> YValues => mYColumn;

        IList IDataSeries.XValues => mXColumn;

        IList IDataSeries.YValues => mYColumn;

        /// <summary>
        /// The largest X value (boxed TX), or null when the series is empty.
        /// </summary>
        public IComparable XMax
        {
            get { lock (mSyncRoot) return mXValues.Count == 0 ? null : (IComparable)mXValues.Max(); }
        }

        public int? FifoCapacity
        {
            get { return mFifoCapacity; }
            set
            {
                lock (mSyncRoot)
                {
                    mFifoCapacity = value;
                    TrimToFifoCapacity();
                }
            }
        }

        #endregion

        #region Data

        public void Append(TX x, params TY[] yValues)
        {
            lock (mSyncRoot)
            {
                mXValues.Add(x);
                mYValues.Add(yValues[0]);
                TrimToFifoCapacity();
            }
        }

        public void Append(IEnumerable<TX> x, params IEnumerable<TY>[] yValues)
        {
            lock (mSyncRoot)
            {
                // X and Y are paired in order; surplus values on either side are dropped.
                foreach (var point in x.Zip(yValues[0], (px, py) => new { px, py }))
                {
                    mXValues.Add(point.px);
                    mYValues.Add(point.py);
                }
                TrimToFifoCapacity();
            }
        }

        /// <summary>
        /// Sets the Y value of the point whose X value equals x; does nothing when there is none.
        /// </summary>
        public void Update(TX x, TY y)
        {
            lock (mSyncRoot)
            {
                int index = mXValues.IndexOf(x);
                if (index >= 0)
                    mYValues[index] = y;
            }
        }

        public void Clear()
        {
            lock (mSyncRoot)
            {
                mXValues.Clear();
                mYValues.Clear();
            }
        }

        public int FindIndex(IComparable x, SearchMode searchMode)
        {
            lock (mSyncRoot)
            {
                // Nearest: the point whose X value is the least distance from x.
                double target = Convert.ToDouble(x);
                int nearest = -1;
                double nearestDistance = double.PositiveInfinity;
                for (int i = 0; i < mXValues.Count; i++)
                {
                    double distance = Math.Abs(Convert.ToDouble(mXValues[i]) - target);
                    if (nearest < 0 || distance < nearestDistance)
                    {
                        nearest = i;
                        nearestDistance = distance;
                    }
                }
                return nearest;
            }
        }

        /// <summary>
        /// Drops the oldest points beyond FifoCapacity.
        /// </summary>
        private void TrimToFifoCapacity()
        {
            if (mFifoCapacity.HasValue && mXValues.Count > mFifoCapacity.Value)
            {
                int excess = mXValues.Count - mFifoCapacity.Value;
                mXValues.RemoveRange(0, excess);
                mYValues.RemoveRange(0, excess);
            }
        }

        #endregion

        #region Drawing

        public IUpdateSuspender SuspendUpdates()
        {
            return new UpdateSuspender();
        }

        public void InvalidateParentSurface(RangeMode rangeMode, bool allowProgressiveUpdate = false)
        {
        }

        #endregion
    }
}
