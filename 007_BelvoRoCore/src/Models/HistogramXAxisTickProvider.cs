/*
 * Gives a SciChart axis its major and minor tick values, both made by one helper that steps from
 * the visible range minimum in whole multiples of the axis's major or minor delta.
 */
using System.Collections.Generic;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace BelvoRo.Core.Models
{
    public class HistogramXAxisTickProvider : TickProvider<double>
    {
        /// <summary>
        /// Generates the minor ticks
        /// </summary>
        public override IList<double> GetMinorTicks(IAxisParams axis)
        {
            return GenerateTicks((DoubleRange)axis.VisibleRange, (double)axis.MinorDelta);
        }

        /// <summary>
        /// Generates the ticks for the given range and delta
        /// </summary>
        private static IList<double> GenerateTicks(DoubleRange tickRange, double delta)
        {
            var ticks = new List<double>();
            var i = 0;
            // The condition tests the tick added last, so the list includes the first tick past
            // Max: Min 0, Max 10, delta 4 gives 0, 4, 8, 12.
            for(var tick = tickRange.Min; tick <= tickRange.Max;)
            {
                tick = tickRange.Min + i * delta;
                ticks.Add(tick);
                i++;
            }
            return ticks;
        }

        /// <summary>
        /// Generates the major ticks
        /// </summary>
        public override IList<double> GetMajorTicks(IAxisParams axis)
        {
            return GenerateTicks((DoubleRange)axis.VisibleRange, (double)axis.MajorDelta);
        }

    }
}
