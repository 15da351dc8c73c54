// Stands in for the SciChart charting library (SciChart.Charting.Model.DataSeries): the data series interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using SciChart.Charting.Common.Extensions;
using SciChart.Core.Framework;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// How the chart fits its axes when a series asks it to redraw.
    /// </summary>
    public enum RangeMode
    {
        None,
        ZoomToFit,
        ZoomToFitY,
    }

    /// <summary>
    /// Extra data attached to a data point.
    /// </summary>
    public interface IPointMetadata
    {
    }

    /// <summary>
    /// A series of points, X and Y values of any type.
    /// </summary>
    public interface IDataSeries
    {
        string SeriesName { get; set; }

        int Count { get; }

        IList XValues { get; }

        IList YValues { get; }

        /// <summary>
        /// When set, only the newest points up to this number are kept; null keeps all.
        /// </summary>
        int? FifoCapacity { get; set; }

        void Clear();

        IUpdateSuspender SuspendUpdates();

        void InvalidateParentSurface(RangeMode rangeMode, bool allowProgressiveUpdate = false);

        /// <summary>
        /// Returns the index of the point matching x, or -1 when the series is empty.
        /// </summary>
        int FindIndex(IComparable x, SearchMode searchMode);
    }

    /// <summary>
    /// A series of points with typed X and Y values.
    /// </summary>
    public interface IDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        new IList<TX> XValues { get; }

        new IList<TY> YValues { get; }

        void Append(TX x, params TY[] yValues);

        void Append(IEnumerable<TX> x, params IEnumerable<TY>[] yValues);
    }

    /// <summary>
    /// A series with one Y value per X value.
    /// </summary>
    public interface IXyDataSeries<TX, TY> : IDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
    }
}
