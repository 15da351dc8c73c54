// Stands in for the SciChart charting library (SciChart.Data.Model): a numeric range with Min and Max.
namespace SciChart.Data.Model
{
    /// <summary>
    /// A range of axis values.
    /// </summary>
    public interface IRange
    {
    }

    /// <summary>
    /// A range of double values, e.g. an axis' visible range.
    /// </summary>
    public class DoubleRange : IRange
    {
        public DoubleRange()
        {
        }

        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        public void SetMinMax(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}
