/*
 * Turns histogram bin edges into axis text. A value found in Bins is labelled as the lower, a
 * middle or the upper bin, and any other value gets no label. Cursor labels reuse the same text.
 */
using System.Collections.Generic;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Core.Framework;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// SciChart X Axis Label Provider for the Parameter Histogram
    /// </summary>
    public sealed class HistogramXAxisLabelProvider :  NumericLabelProvider
    {
        public List<double> Bins { get; set; }

        public override string FormatLabel(System.IComparable dataValue)
        {
            // Only an exact double match finds an edge, so a tick between edges gets an empty
            // label. The cast needs a boxed double.
            int index = Bins.IndexOf((double)dataValue);

            if (index >= 0)
            {
                if (index == 0)
                {
                    // The #.## format prints at most two decimals with no trailing zeros, so 12.5
                    // gives "< 12.5" and 0 prints as an empty number.
                    return string.Format("< {0:#.##}", Bins[index]);
                }
                else if (index == Bins.Count - 1)
                {
                    return string.Format("> {0:#.##}", Bins[index]);
                }
                else
                {
                    return string.Format(">= {0:#.##}", Bins[index]);
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the same text as FormatLabel, so the cursor shows the same bin wording as the
        /// axis.
        /// </summary>
        public override string FormatCursorLabel(System.IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }
    }
}
