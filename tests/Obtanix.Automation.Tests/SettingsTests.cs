/*
 * Exercises settings built offline from Demo.sid, with no device. Values set through the Settings
 * API must survive a save and reopen, and they are checked as the address and byte pairs a merge
 * enumerator yields. A value the parameter rejects must be refused with a message. Settings
 * created for named groups must hold only those groups. Each test works in its own temporary
 * folder, made in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Obtanix.Automation.Tests
{
    public class SettingsTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "AutomationTests" + Guid.NewGuid().ToString("N"));
        readonly string _sid = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo.sid");

        public SettingsTests()
        {
            Display.Ensure();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ValueSurvivesSaveToFileAndOpenSettings()
        {
            string file = Path.Combine(_folder, "demo.wset");
            using (Settings settings = Tasks.CreateSettings("Demo 1.0", AppDomain.CurrentDomain.BaseDirectory))
            {
                settings.SetValue("SpeedSetpoint", (ushort)2200);
                settings.Set1DArrayValues("Gains", new short[] { -5, 7 }, 2);
                settings.SaveToFile(file);
            }

            using (Settings reopened = Tasks.OpenSettings(file, _sid))
            {
                var pairs = Enumerable.ToList(EnumeratorItems(reopened.GetMergeEnumerator(address => "Demo 1.0")));
                // 2200 is 0x0898, which the enumerator yields high byte first as 08 98.
                Assert.Equal(new byte[] { 0x08, 0x98 }, pairs.Single(pair => pair.Address == 16).Value);
                // Gains are four 16-bit values, high byte first. Set1DArrayValues starts at index
                // 2, so elements 0 and 1 stay 0, element 2 is -5 as FF FB, and element 3 is 7 as
                // 00 07.
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0xFF, 0xFB, 0, 7 }, pairs.Single(pair => pair.Address == 32).Value);
            }
        }

        [Fact]
        public void ValueTheParameterFindsInvalidIsRefused()
        {
            using (Settings settings = Tasks.CreateSettings("Demo 1.0", AppDomain.CurrentDomain.BaseDirectory))
            {
                // Assert.Throws needs exactly System.Exception, not a subclass; the message names
                // both the value and the setting.
                Exception refused = Assert.Throws<Exception>(() => settings.SetValue("SpeedSetpoint", 3001));
                Assert.Equal("Value 3001 is not valid for setting SpeedSetpoint.", refused.Message);
            }
        }

        [Fact]
        public void CreateSettingsTakesTheNamedGroupsOfTheSid()
        {
            string file = Path.Combine(_folder, "display.wset");
            using (Settings settings = Tasks.CreateSettings("Demo 1.0", AppDomain.CurrentDomain.BaseDirectory, new[] { "Display" }))
            {
                settings.SetStringValue("UnitName", "Genset 2");
                // Only the Display group was taken, so SpeedSetpoint is absent and setting it
                // throws.
                Assert.Equal("Setting not found: SpeedSetpoint", Assert.Throws<Exception>(() => settings.SetValue("SpeedSetpoint", 100)).Message);
                settings.SaveToFile(file);
            }

            Assert.True(Tasks.IsSettingsBasedOnSID(file, _sid));
            Assert.Throws<ArgumentException>(() => Tasks.CreateSettings("Other 2.0", AppDomain.CurrentDomain.BaseDirectory));
        }

        /// <summary>
        /// Wraps an enumerator so LINQ can walk it. It consumes the enumerator, so the sequence can
        /// be enumerated only once.
        /// </summary>
        static System.Collections.Generic.IEnumerable<T> EnumeratorItems<T>(System.Collections.Generic.IEnumerator<T> enumerator)
        {
            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }
    }
}
