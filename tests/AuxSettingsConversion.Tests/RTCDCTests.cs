using System.Linq;
using AuxSettingsConversion.Conversions;
using Obtanix.SettingsConversion;
using SettingsConversionHost;
using Xunit;

namespace AuxSettingsConversion.Tests
{
    public class RTCDCTests
    {
        private const string RevDash = "AuxRTCDC_8P_8T_3ST_4S_003_244";
        private const string RevA = "AuxRTCDC_8P_8T_3ST_4S_006_265";
        private const string Key = "Configuration.Encoder.Patterns.CAT7E5324TR.CAT7E5324TR_Key_1_Values";

        /// <summary>
        /// Any message starting with "Error" fails the test, so every conversion below must run
        /// without errors; other messages are allowed.
        /// </summary>
        private static SettingsFile Convert(string specification, params string[] lines)
        {
            var settings = new SettingsFile(lines);
            var messages = new UserMessages();
            new RTCDC().Convert(specification, settings, messages);
            Assert.DoesNotContain(messages.Messages, m => m.StartsWith("Error"));
            return settings;
        }

        [Fact]
        public void RevDashIsRemappedForcedAndGetsSixValueKey()
        {
            var target = Convert(RevDash,
                "Configuration.RTCDC.Volume=1,2,3",
                "Configuration.Datalink.RTCDC Cycle.ZeroSpeed Updates.RTCDCCylinderCycleDataInterfacesEnableUpdatesAtZeroSpeed=True",
                Key + "=1.0,1.3125,0.5625,1.4375,1.0");

            // Rev - input is renamed to new keys and also gets a forced False for peak pressure
            // reporting while stalled, which the input never set.
            Assert.Equal("1,2,3", target.Target("Configuration.RTCDC.VolumeA"));
            Assert.Equal("True", target.Target("Configuration.RTCDC.RTCDCCylinderCycleDataInterfacesEnableUpdatesAtZeroSpeed"));
            Assert.Equal("False", target.Target("Configuration.RTCDC.EnablePeakPressureReportingWhileEngineIsStalled"));
            // The five-value key is replaced by a six-value one.
            Assert.Equal("0.5,0.5,0.8125,0.8125,0.8125,0.5", target.Target(Key));
        }

        [Fact]
        public void CounterClockwiseKeyGetsItsOwnSixValueKey()
        {
            Assert.Equal("0.5,0.1875,0.1875,0.1875,0.5,0.5", Convert(RevDash, Key + "=1,0.6875,1.8125,0.75,1").Target(Key));
        }

        [Fact]
        public void RevAArraysGrowFrom10To12AndOtherLengthsStay()
        {
            const string map = "Configuration.Pressure Mapping.PressureMappingAux01CylinderMap";
            const string gain = "Configuration.RTCDC.Cylinder Pressure.CylinderPressureGain";
            const string offset = "Configuration.RTCDC.Cylinder Pressure.CylinderPressureOffset";
            string ten = string.Join(",", Enumerable.Range(1, 10));

            var target = Convert(RevA, map + "=" + ten, gain + "=" + ten, offset + "=1,2");

            // A ten-element map is padded with zeros and a gain by repeating its last value,
            // giving twelve; the two-element offset gets no target value at all.
            Assert.Equal(ten + ",0,0", target.Target(map));
            Assert.Equal(ten + ",10,10", target.Target(gain));
            Assert.Null(target.Target(offset));
        }

        [Fact]
        public void OnlyTheTwoOlderSpecificationsAreAccepted()
        {
            var rtcdc = new RTCDC();
            Assert.True(rtcdc.CanConvertFrom(RevDash) && rtcdc.CanConvertFrom(RevA));
            // The converter's own specification is not a source it converts from.
            Assert.False(rtcdc.CanConvertFrom(rtcdc.Specification));
            // "3" in place of "003" is refused, so the specification is matched as written, not by
            // number.
            Assert.False(rtcdc.CanConvertFrom("AuxRTCDC_8P_8T_3ST_4S_3_244"));
        }
    }
}
