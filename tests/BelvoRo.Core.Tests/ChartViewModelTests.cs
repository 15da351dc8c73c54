using System.Linq;
using BelvoRo.Core.ViewModels;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class ChartViewModelTests
    {
        [Fact]
        public void TrendChartWithoutCapacityKeepsEveryPoint()
        {
            var chart = new CombustionMetricsTrendChartViewModel(new GenericChartOptionsViewModel()) { Capacity = 3 };
            // A limit of 3 is set and then cleared; 0 means no limit, so all five points stay.
            chart.Capacity = 0;
            for (var e = 1; e <= 5; e++)
                chart.UpdatePeakPressure(e, e * 10);

            Assert.Equal(5, chart.PeakPressure.Count);
        }

        [Fact]
        public void TrendChartStartsOverWhenTheEventNumberDoesNotRise()
        {
            var chart = new CombustionMetricsTrendChartViewModel(new GenericChartOptionsViewModel());
            chart.UpdateCA50(56, 8.5);
            chart.UpdateCA50(57, 9.0);
            // 12 is not above the last event 57, so the series is cleared before the point is
            // added.
            chart.UpdateCA50(12, 7.5);

            Assert.Equal(new[] { 12.0 }, chart.CA50.XValues);
            Assert.Equal(new[] { 7.5 }, chart.CA50.YValues);
        }

        [Fact]
        public void PressureTraceSocMarkerSitsOnTheNearestTraceSample()
        {
            var chart = new PressureTraceChartViewModel(new GenericChartOptionsViewModel(), null, null);
            // With no trace yet there is no sample for the marker, so nothing is added.
            chart.UpdateSOC(3.0);
            Assert.Equal(0, chart.SOCDataSeries.Count);

            chart.Update(new[] { -10.0, 0, 10 }, new[] { 21.0, 35, 48 });
            // 3.0 is nearest the sample at 0, so the marker keeps x = 3.0 and takes that sample's
            // y, 35.
            chart.UpdateSOC(3.0);

            Assert.Equal(new[] { 3.0 }, chart.SOCDataSeries.XValues);
            Assert.Equal(new[] { 35.0 }, chart.SOCDataSeries.YValues);
        }

        [Fact]
        public void EcuSystemMetricsChartShowsEachCpuShareInItsOwnBar()
        {
            var chart = new ECUSystemMetricsViewModel();
            chart.UpdateCPUInterruptsPercent(5);
            chart.UpdateCPUForegroundPercent(30);
            chart.UpdateCPUIdlePercent(60);

            // Four bars: interrupts, foreground, an unset third bar left at 0, then idle.
            Assert.Equal(new[] { 5f, 30, 0, 60 }, chart.DataSeries.YValues.ToArray());
        }
    }
}
