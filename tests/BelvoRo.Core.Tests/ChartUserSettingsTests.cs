using System.IO;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Settings;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class ChartUserSettingsTests
    {
        [Fact]
        public void ChartViewSavedToFileIsRestoredWithItsTypes()
        {
            var chart = new KnockSignalVsSampleChartViewModel(new GenericChartOptionsViewModel(), new KnockWindowMetricsViewModel())
            {
                AutoScaleX = false,
                ShowReferenceSignal = false,
            };
            // Non-round bounds, so the exact equality after restore shows the range survives the
            // file without rounding.
            chart.XVisibleRange.SetMinMax(-0.1, 720.3);
            chart.ChangeXAxisTypeCommand.Execute(KnockSignalVsSampleChartXAxisType.CrankAngle);
            string file = Path.GetTempFileName();
            chart.GetSettings("Knock").Save(file);

            var restored = new KnockSignalVsSampleChartViewModel(new GenericChartOptionsViewModel(), new KnockWindowMetricsViewModel());
            restored.RestoreFromSettings(new UserSettings(file));
            // Deleted before the asserts so a failing assertion does not leave the temp file
            // behind.
            File.Delete(file);

            Assert.False(restored.AutoScaleX);
            // AutoScaleY was never touched on the saved chart and must come back true.
            Assert.True(restored.AutoScaleY);
            Assert.False(restored.ShowReferenceSignal);
            Assert.Equal(KnockSignalVsSampleChartXAxisType.CrankAngle, restored.XAxisType);
            Assert.Equal(-0.1, restored.XVisibleRange.Min);
            Assert.Equal(720.3, restored.XVisibleRange.Max);
        }
    }
}
