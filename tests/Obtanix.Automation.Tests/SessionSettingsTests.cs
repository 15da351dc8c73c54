/*
 * Checks a Servlink TCP/IP session's settings jobs against a simulated device on the loopback
 * address. The jobs are saving chosen groups with notes to a settings file, loading an edited file
 * back, comparing device and file, and refusing a file made for another specification. Each test
 * gets a fresh device, network, session and temporary file from the constructor, and Dispose
 * releases them. SaveAndEdit is the shared step: it saves the device's values, then changes two of
 * them in the file through the Settings API and Demo.sid. The "Servlink port" collection stops
 * xUnit from running these tests alongside other classes in that collection while the device
 * listens on IpNetworkTests.ServlinkPort.
 */
using System;
using System.Globalization;
using System.IO;
using Obtanix.DataAccess;
using Obtanix.Servlink.Simulation;
using Obtanix.Settings;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Xunit;

namespace Obtanix.Automation.Tests
{
    /// <summary>A Servlink TCP/IP session's settings jobs with the stood-in device of Demo.sid's application.</summary>
    [Collection("Servlink port")]
    public class SessionSettingsTests : IDisposable
    {
        /// <summary>
        /// The new GUID in the name gives each test instance its own file.
        /// </summary>
        readonly string _file = Path.Combine(Path.GetTempPath(), "SessionSettings" + Guid.NewGuid().ToString("N") + ".wset");
        /// <summary>
        /// SpeedSetpoint is unsigned 16-bit and starts at 2100; the tests read its Value to see
        /// what a load wrote into the device.
        /// </summary>
        readonly SimulatedServlinkDevice.Symbol _speed = new SimulatedServlinkDevice.Symbol("SpeedSetpoint", new IntegerDescriptor(16, false), true, "rpm", "2100");
        /// <summary>
        /// Gains holds four Int16 elements starting as {1, -2, 3, -4}. After SaveAndEdit sets index
        /// 1 to 9, a load should give {1, 9, 3, -4}.
        /// </summary>
        readonly SimulatedServlinkDevice.Symbol _gains = new SimulatedServlinkDevice.Symbol("Gains", new ArrayDescriptor(DeviceDataType.Int16, 4), true, "", null)
            { Value = new TextValue(new[] { "1", "-2", "3", "-4" }, CultureInfo.InvariantCulture) };
        readonly SimulatedServlinkDevice _device;
        readonly IpNetwork _network = Tasks.CreateIpNetwork();
        readonly Session _session;

        public SessionSettingsTests()
        {
            Display.Ensure();
            _device = new SimulatedServlinkDevice("Demo 1.0", new[] { _speed, _gains,
                new SimulatedServlinkDevice.Symbol("UnitName", new StringDescriptor(), true, "", "Genset 7") }, IpNetworkTests.ServlinkPort);
            // The device is built first, so it is listening when this session is created on the
            // loopback address.
            _session = _network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", "");
        }

        public void Dispose()
        {
            // Released in reverse order of creation: session, then network, then device, then the
            // file.
            _session.Dispose();
            _network.Dispose();
            _device.Dispose();
            File.Delete(_file);
        }

        /// <summary>Saves the device's settings, then sets SpeedSetpoint 2500 and Gains[1] 9 in the file.</summary>
        void SaveAndEdit()
        {
            _session.SaveSettings(_file, null, "");
            using (Settings settings = Tasks.OpenSettings(_file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo.sid")))
            {
                settings.SetValue("SpeedSetpoint", (ushort)2500);
                settings.Set1DArrayValues("Gains", new short[] { 9 }, 1);
                settings.SaveToFile(_file);
            }
        }

        [Fact]
        public void SaveSettingsWritesTheDevicesValuesOfTheGroupsWithTheNotes()
        {
            _session.SaveSettings(_file, new[] { "Engine" }, "after service");

            // The session reports failures in Exception rather than throwing, so a null here means
            // the save succeeded.
            Assert.Null(_session.Exception);
            var saved = new SettingsFile(_file);
            saved.Read();
            Assert.Equal("after service", saved.Notes);
            Assert.Equal("2100", ((IBasicParameter)saved.GetIParameter(new ParameterName("SpeedSetpoint"))).TextValue.AsString());
            Assert.Equal("{1, -2, 3, -4}", saved.GetArrayParameter(new ParameterName("Gains")).TextValue.AsString());
            // UnitName is outside the Engine group, so a save limited to Engine leaves it out of
            // the file.
            Assert.Null(saved.GetIParameter(new ParameterName("UnitName")));
        }

        [Fact]
        public void LoadSettingsWritesTheFilesValuesIntoTheDevice()
        {
            SaveAndEdit();

            _session.LoadSettings(_file, true);

            Assert.Null(_session.Exception);
            Assert.Equal("2500", _speed.Value.AsString());
            Assert.Equal("{1, 9, 3, -4}", _gains.Value.AsString());
        }

        [Fact]
        public void DeviceSettingsMatchUntilTheFileIsEdited()
        {
            _session.SaveSettings(_file, null, "");
            Assert.True(_session.DeviceSettingsMatch(_file, null));

            SaveAndEdit();

            Assert.False(_session.DeviceSettingsMatch(_file, null));
            // The edits touch only SpeedSetpoint and Gains, so a comparison limited to the Display
            // group still matches.
            Assert.True(_session.DeviceSettingsMatch(_file, new[] { "Display" }));
            Assert.Null(_session.Exception);
        }

        [Fact]
        public void AFileForAnotherSidIsRefused()
        {
            SaveAndEdit();
            // Rewriting the Specification attribute makes the file claim Demo 2.0. The load is
            // refused and reported in session.Exception, and the device keeps 2100.
            File.WriteAllText(_file, File.ReadAllText(_file).Replace("Specification=\"Demo 1.0\"", "Specification=\"Demo 2.0\""));

            _session.LoadSettings(_file, false);

            Assert.Equal("The settings file is not for the device's SID Demo 1.0.", _session.Exception.Message);
            Assert.Equal("2100", _speed.Value.AsString());
        }
    }
}
