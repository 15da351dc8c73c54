/*
 * Checks MetricStatistics and HistogramChartModel by feeding fixed values through Update and
 * reading back the figures derived from them; each test builds its own instance, so no state is
 * shared.
 */
using System.Linq;
using BelvoRo.Core.Models;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class MetricStatisticsTests
    {
        [Fact]
        public void RollingWindowEvictsOldestReadingAndKeepsStatisticsOfTheRest()
        {
            var statistics = new MetricStatistics(3);
            foreach (var value in new[] { 2.0, 4.0, 6.0, 8.0 })
                statistics.Update(value);

            Assert.Equal(3, statistics.Count);
            // A window of 3 drops the 2.0 and keeps 4, 6 and 8, which gives a sum of 18, an
            // average of 6 and a minimum of 4.
            Assert.Equal(18.0, statistics.Sum);
            Assert.Equal(6.0, statistics.Average);
            Assert.Equal(4.0, statistics.Minimum);
            // The deviations -2, 0 and 2 square to a total of 8, and 8 divided by n - 1 = 2 is 4,
            // whose root is 2, so this is the sample deviation; divided by n it would be about
            // 1.63.
            Assert.Equal(2.0, statistics.StandardDeviation, 10);
        }

        [Fact]
        public void QuartilesOfAnOddCountLieEquallyFarFromTheEnds()
        {
            var statistics = new MetricStatistics();
            foreach (var value in new[] { 5.0, 1.0, 4.0, 2.0, 3.0 })
                statistics.Update(value);

            Assert.Equal(2.0, statistics.LowerQuartile);
            Assert.Equal(3.0, statistics.Median);
            Assert.Equal(4.0, statistics.UpperQuartile);
        }

        [Fact]
        public void HistogramCountsAValueOutsideItsBoundariesOnlyInTheOuterSlot()
        {
            var histogram = new HistogramChartModel();
            histogram.Update(-1);
            histogram.Update(50);

            Assert.Equal(100.0, histogram.Percentage.Sum(), 10);
            Assert.Equal(50.0, histogram.Percentage.First());
        }
    }
}
