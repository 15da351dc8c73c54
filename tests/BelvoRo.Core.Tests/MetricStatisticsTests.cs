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
            Assert.Equal(18.0, statistics.Sum);
            Assert.Equal(6.0, statistics.Average);
            Assert.Equal(4.0, statistics.Minimum);
            Assert.Equal(2.0, statistics.StandardDeviation, 10);
        }
    }
}
