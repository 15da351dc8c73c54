using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides axis value labels specifying the LECM cylinder number.
    /// </summary>
    public sealed class CylinderNumberAxisLabelProvider : NumericLabelProvider
    {
        /// <summary>
        /// Formats a value label using the given data value.
        /// </summary>
        /// <param name="dataValue">The axis data value</param>
        /// <returns>Returns a string representing the axis value label</returns>
        public override string FormatLabel(System.IComparable dataValue)
        {
            // dataValue must be a boxed double; unboxing any other numeric type throws
            // InvalidCastException.
            double d = (double)dataValue;
            // Only whole values 1 to 20 get a label, zero padded: 3 gives "#03" and 12 gives
            // "#12". Fractional ticks and other values stay blank.
            if ((d % 1 == 0) && (d > 0) && (d < 21))
                return string.Format("#{0:00}", dataValue);
            else
                return string.Empty;
        }

        /// <summary>
        /// Formats a cursor label using the given data value.
        /// </summary>
        /// <param name="dataValue">The axis cursor data value</param>
        /// <returns>Returns a string representing the axis value label</returns>
        public override string FormatCursorLabel(System.IComparable dataValue)
        {
            // Cursor labels follow the same rule, so a cursor between cylinders shows no text.
            return this.FormatLabel(dataValue);
        }
    }
}
