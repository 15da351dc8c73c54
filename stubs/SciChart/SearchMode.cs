// Stands in for the SciChart charting library (SciChart.Charting.Common.Extensions): how FindIndex matches an X value.
namespace SciChart.Charting.Common.Extensions
{
    public enum SearchMode
    {
        /// <summary>The index of the X value closest to the one searched for.</summary>
        Nearest,
    }
}
