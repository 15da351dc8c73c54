using System.Collections.Specialized;
using System.Linq;
using LECMAuxKnockRTCDC.Properties;
using Xunit;

namespace LECMAuxKnockRTCDC.Tests
{
    // Not run beside the tests that move the application data folder.
    [Collection("ApplicationData")]
    public class SessionSettingsTests
    {
        [Fact]
        public void SavedSessionSettingsAreReadBackWithTheirTypes()
        {
            var settings = Settings.Default;
            settings.SelectedXCPKvaserChannel = "Virtual CAN Channel 1";
            settings.CustomCommandIdentifier = 0x18DA00F1u;
            settings.OverviewRecorderCapacity = 250;
            settings.MonitoredKvaserChannels = new StringCollection { "channel A", "channel B" };
            settings.Save();

            settings.SelectedXCPKvaserChannel = "changed";
            settings.MonitoredKvaserChannels = null;
            settings.Reload();

            Assert.Equal("Virtual CAN Channel 1", settings.SelectedXCPKvaserChannel);
            Assert.Equal(0x18DA00F1u, settings.CustomCommandIdentifier);
            Assert.Equal(250, settings.OverviewRecorderCapacity);
            Assert.Equal(new[] { "channel A", "channel B" }, settings.MonitoredKvaserChannels.Cast<string>());

            settings.Reset();
            Assert.Equal(1000, settings.OverviewRecorderCapacity);
            Assert.True(settings.IsCachingEnabled);
        }
    }
}
