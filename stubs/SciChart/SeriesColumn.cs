// Stands in for the SciChart charting library (SciChart.Charting.Model.DataSeries): one column (X or Y values)
// of a data series, read and written in place.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// A live view of one column of a series. Writing an item changes the series; clearing the column
    /// clears the whole series, so its columns keep the same length. A column alone cannot grow or shrink.
    /// </summary>
    internal sealed class SeriesColumn<T> : Collection<T>
    {
        private readonly object mSyncRoot;
        private readonly Action mClearSeries;

        public SeriesColumn(IList<T> values, object syncRoot, Action clearSeries) : base(values)
        {
            mSyncRoot = syncRoot;
            mClearSeries = clearSeries;
        }

        protected override void SetItem(int index, T item)
        {
            lock (mSyncRoot)
            {
                base.SetItem(index, item);
            }
        }

        protected override void ClearItems()
        {
            mClearSeries();
        }

        protected override void InsertItem(int index, T item)
        {
            throw new NotSupportedException("Points are added to the series, not to one of its columns.");
        }

        protected override void RemoveItem(int index)
        {
            throw new NotSupportedException("Points are removed from the series, not from one of its columns.");
        }
    }
}
