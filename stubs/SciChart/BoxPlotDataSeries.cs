// Stands in for the SciChart charting library (SciChart.Charting.Model.DataSeries): a series of box-plot points
// (median, minimum, quartiles, maximum per X value) that holds what is appended. Drawing requests do nothing.
using System;
using System.Collections.Generic;
using SciChart.Core.Framework;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// A series of box-plot points; each value column is written in place through its indexer.
    /// </summary>
    public class BoxPlotDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
        #region Fields

        private readonly object mSyncRoot = new object();
        private readonly List<TX> mXValues = new List<TX>();
        private readonly List<TY>[] mColumns = { new List<TY>(), new List<TY>(), new List<TY>(), new List<TY>(), new List<TY>() };

        #endregion

        #region Properties

        public IList<TY> MedianValues => Column(0);

        public IList<TY> MinimumValues => Column(1);

        public IList<TY> LowerQuartileValues => Column(2);

        public IList<TY> UpperQuartileValues => Column(3);

        public IList<TY> MaximumValues => Column(4);

        #endregion

        #region Data

        public void Append(TX x, TY median, TY minimum, TY lowerQuartile, TY upperQuartile, TY maximum)
        {
            lock (mSyncRoot)
            {
                mXValues.Add(x);
                mColumns[0].Add(median);
                mColumns[1].Add(minimum);
                mColumns[2].Add(lowerQuartile);
                mColumns[3].Add(upperQuartile);
                mColumns[4].Add(maximum);
            }
        }

        private IList<TY> Column(int index)
        {
            return new SeriesColumn<TY>(mColumns[index], mSyncRoot, Clear);
        }

        private void Clear()
        {
            lock (mSyncRoot)
            {
                mXValues.Clear();
                foreach (var column in mColumns)
                    column.Clear();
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
