// Stands in for the SciChart charting library (SciChart.Charting.Visuals.Axes, .Axes.LabelProviders and
// .Numerics.TickProviders): axis settings and the provider bases that a chart calls while it draws.
using System;
using System.Collections.Generic;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    /// <summary>
    /// When an axis fits its range to the data.
    /// </summary>
    public enum AutoRange
    {
        Always,
        Never,
    }

    /// <summary>
    /// What a tick provider reads from its axis.
    /// </summary>
    public interface IAxisParams
    {
        IRange VisibleRange { get; }

        IComparable MinorDelta { get; }

        IComparable MajorDelta { get; }
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    /// <summary>
    /// Turns numeric axis values into label text.
    /// </summary>
    public class NumericLabelProvider
    {
        public virtual string FormatLabel(IComparable dataValue)
        {
            return dataValue?.ToString();
        }

        public virtual string FormatCursorLabel(IComparable dataValue)
        {
            return dataValue?.ToString();
        }
    }
}

namespace SciChart.Charting.Numerics.TickProviders
{
    using SciChart.Charting.Visuals.Axes;

    /// <summary>
    /// Places the ticks of an axis.
    /// </summary>
    public abstract class TickProvider<T> where T : IComparable
    {
        public abstract IList<T> GetMinorTicks(IAxisParams axis);

        public abstract IList<T> GetMajorTicks(IAxisParams axis);
    }
}
