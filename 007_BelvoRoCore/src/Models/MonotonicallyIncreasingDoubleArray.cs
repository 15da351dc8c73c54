using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// A monotonically increasing array of double values.
    /// </summary>
    public sealed class MonotonicallyIncreasingDoubleArray : IEnumerable<double>
    {
        #region Private Fields

        /// <summary>
        /// Stored values.
        /// </summary>
        private double[] mValues;

        #endregion Private Fields

        #region Public Indexer

        /// <summary>
        /// Read-only indexer.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Value.</returns>
        public double this[int index]
        {
            get { return mValues[index]; }
        }

        #endregion Public Indexer

        #region Public Properties

        /// <summary>
        /// Number of values.
        /// </summary>
        public int Count
        {
            get { return mValues.Length; }
        }

        /// <summary>
        /// First value.
        /// </summary>
        public double StartValue
        {
            // Always valid, because an instance never holds fewer than two values.
            get { return mValues[0]; }
        }

        /// <summary>
        /// Last value.
        /// </summary>
        public double EndValue
        {
            get { return mValues[mValues.Length - 1]; }
        }

        /// <summary>
        /// Interval value, identical for all adjacent values.
        /// </summary>
        public double Interval
        {
            // Count is never below 2, so index 1 always exists. Example: 5 values from 0 to 100
            // give 25.
            get { return mValues[1] - mValues[0]; }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new <see cref="MonotonicallyIncreasingDoubleArray"/> instance with even increments between start and end points.
        /// </summary>
        /// <param name="size">Total number of values.</param>
        /// <param name="startValue">Start point.</param>
        /// <param name="endValue">End point.</param>
        public MonotonicallyIncreasingDoubleArray(int size, double startValue = 0.0, double endValue = 100.0)
        {
            // Two points are needed to define an interval and to keep Interval, StartValue and
            // EndValue valid.
            if (size < 2)
            {
                throw new ArgumentOutOfRangeException("Size must be greater than 1.");
            }
            mValues = new double[size];
            // Updated is raised here too, but no handler can be attached yet.
            Update(startValue, endValue);
        }

        #endregion Constructor(s)

        #region Event(s)

        public event EventHandler<EventArgs> Updated;

        #endregion Event(s)

        #region Private Method(s)

        /// <summary>
        /// Updates this array using the set number of values and new start/end points.
        /// </summary>
        /// <param name="startValue">First point.</param>
        /// <param name="endValue">Last point.</param>
        private void Update(double startValue, double endValue)
        {
            // Checked before any value is written, so a rejected call leaves the existing values
            // unchanged. Equal endpoints are rejected as well, which keeps the values strictly
            // increasing.
            if (endValue <= startValue)
            {
                throw new ArgumentOutOfRangeException("End value must be strictly greater than start value.");
            }
            // Example: 5 values from 0 to 100 give an interval of 25 and the values 0, 25, 50, 75,
            // 100.
            var interval = (endValue - startValue) / (Count - 1);
            var temp = startValue;
            // Values are built by repeated addition, so later elements, including the last, can
            // differ from the exact endValue by floating-point rounding.
            for (int i = 0; i < mValues.Length; i++)
            {
                mValues[i] = temp;
                temp += interval;
            }
            Updated?.Invoke(this, EventArgs.Empty);
        }

        #endregion Private Method(s)

        #region Public Methods

        /// <summary>
        /// Changes the endpoints of the vector, interpolating intermediate values evenly.
        /// </summary>
        /// <param name="startValue">First point.</param>
        /// <param name="endValue">Last point.</param>
        public void ChangeEndPoints(double startValue, double endValue)
        {
            Update(startValue, endValue);
        }

        /// <summary>
        /// Finds the closest index to a given search <paramref name="value"/>.
        /// </summary>
        /// <param name="value">Search for the closest index to this value.</param>
        /// <returns>The closest index to the search value.</returns>
        public int FindClosestIndex(double value)
        {
            // Values outside the range clamp to the first or last index.
            if (value <= mValues[0])
            {
                return 0;
            }
            if (value >= mValues[mValues.Length - 1])
            {
                return Count - 1;
            }
            // Linear scan over half-open intervals. An exact match with a stored value lands on
            // the lower index of its pair, at distance zero.
            for (int i = 1; i < mValues.Length; i++)
            {
                if (value >= mValues[i - 1] && value < mValues[i])
                {
                    double d1 = value - mValues[i - 1]; // from smaller value
                    double d2 = mValues[i] - value; // from larger value
                    // A value exactly midway returns the larger index. Example: with 0, 25, 50,
                    // the value 12.5 gives 1 and 10 gives 0.
                    if (d1 < d2)
                    {
                        return (i - 1);
                    }
                    return (i);
                }
            }
            // Reached only when every comparison fails, as for NaN.
            throw new InvalidOperationException(String.Format("Failed to locate closest index. Value = {0}.", value));
        }

        /// <summary>
        /// Resizes the vector with a changed number of values and same start/end values, interpolating
        /// intermediate values evenly.
        /// </summary>
        /// <param name="newSize">New vector size.</param>
        public void Resize(int newSize)
        {
            // Endpoints are captured before the array is replaced, because StartValue and EndValue
            // read the current array.
            var startValue = StartValue;
            var endValue = EndValue;
            // A rejected size throws before the array is replaced, so the old values remain.
            if (newSize < 2)
            {
                throw new ArgumentOutOfRangeException("Size must be greater than 1.");
            }
            mValues = new double[newSize];
            Update(startValue, endValue);
        }

        #endregion Public Methods

        #region 'IEnumerable' Implementation

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<double> GetEnumerator()
        {
            for (int i = 0; i < mValues.Length; i++)
            {
                yield return mValues[i];
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An IEnumerator object that can be used to iterate through the collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
