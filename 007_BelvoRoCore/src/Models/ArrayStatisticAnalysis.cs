/*
 * Computes the sum, mean, minimum, maximum and sample standard deviation of a sequence of doubles
 * once, in the constructor, and exposes them as read-only properties. It also offers indexed and
 * enumerable access to the same values. The constructor copies the input into a private array and
 * then runs the single calculation pass. Nothing in the class writes to that array again, so the
 * cached results stay consistent with what the indexer and enumerator return.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BelvoRo.Core.Models
{
    public sealed class ArrayStatisticAnalysis : IEnumerable<double>
    {
        private double[] mValues;
        private double mSum;
        private double mAverage;
        private double mMax;
        private double mMin;
        private double mStandardDeviation;

        public double this[int index] { get { return mValues[index]; } }

        public double Sum { get { return mSum; } }
        public double Average { get { return mAverage; } }
        public double Max { get { return mMax; } }
        public double Min { get { return mMin; } }
        public double StandardDeviation { get { return mStandardDeviation; } }

        public ArrayStatisticAnalysis(IEnumerable<double> values)
        {
            // ToArray takes a snapshot, so later changes to the source sequence cannot make the
            // cached statistics disagree with the stored values.
            mValues = values.ToArray();
            CalculateStatistics();
        }

        private void CalculateStatistics()
        {
            var sum = 0.0;
            var average = 0.0;
            // Min and max are seeded with the first element. On empty input FirstOrDefault gives
            // 0, so Min and Max report 0, as Sum and Average do.
            var max = mValues.FirstOrDefault();
            var min = mValues.FirstOrDefault();
            var standardDeviation = 0.0;
            var accumuling = 0.0;

            if (mValues.Length != 0)
            {
                for (int i = 0; i < mValues.Length; i++)
                {
                    sum += mValues[i];
                    if (mValues[i] < min)
                    {
                        min = mValues[i];
                    }
                    if (mValues[i] > max)
                    {
                        max = mValues[i];
                    }
                }

                average = sum / mValues.Length;

                // The divisor is n-1 (sample deviation), so at least two values are needed; one
                // value leaves it 0. For {2, 4}: mean 3, squared deviations 1+1=2, 2/1, square
                // root about 1.414.
                if (mValues.Length > 1)
                {
                    for (int i = 0; i < mValues.Length; i++)
                    {
                        accumuling += System.Math.Pow(mValues[i] - average, 2);
                    }

                    standardDeviation = System.Math.Sqrt(accumuling / (mValues.Length - 1));
                }
            }

            mSum = sum;
            mAverage = average;
            mMin = min;
            mMax = max;
            mStandardDeviation = standardDeviation;
        }

        #region "IEnumerable"

        public IEnumerator<double> GetEnumerator()
        {
            return ((IEnumerable<double>)mValues).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion        
    }
}
