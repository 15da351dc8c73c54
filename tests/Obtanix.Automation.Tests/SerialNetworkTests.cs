/*
 * Runs a simulated Servlink device on the first serial port the machine reports. It checks that a
 * serial network opened on that port with baud auto-detection can open a Servlink session to the
 * device and can program an application file into it while reporting progress. Each test creates
 * the device and the network first, then attaches the device to the line, and disposes both when
 * it is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Obtanix.Servlink.Simulation;
using Xunit;

namespace Obtanix.Automation.Tests
{
    /// <summary>
    /// The stood-in Servlink device is put on the shared serial host's line, in place of the port; the network is named
    /// after a serial port this machine has.
    /// </summary>
    public class SerialNetworkTests
    {
        /// <summary>
        /// GetPortNames()[0] throws when the machine has no serial port, so the class fails at
        /// construction rather than inside a test. xUnit builds a new instance for each test, so
        /// this line runs again for every test.
        /// </summary>
        readonly string _port = SerialPort.GetPortNames()[0];

        public SerialNetworkTests()
        {
            Display.Ensure();
        }

        [Fact]
        public void ServlinkSessionIsMadeWithTheDeviceOnTheLine()
        {
            using (var device = new SimulatedServlinkDevice("Demo 1.0", new SimulatedServlinkDevice.Symbol[0]))
            using (SerialNetwork network = Tasks.CreateSerialNetwork(_port, SerialBaudRate.AutoDetection))
            {
                device.AttachToSerialLine();
                using (Session session = network.CreateServlinkSession(AppDomain.CurrentDomain.BaseDirectory, "", 0))
                    Assert.Null(session.Exception);
            }
        }

        [Fact]
        public void ProgramDeviceServlinkLoadsTheFileIntoTheDevice()
        {
            string file = Path.GetTempFileName();
            var application = new byte[1000];
            // The fixed seed gives the same 1000 bytes on every run.
            new Random(2).NextBytes(application);
            File.WriteAllBytes(file, application);
            var percents = new List<int>();
            using (var device = new SimulatedServlinkDevice("Demo 1.0", new SimulatedServlinkDevice.Symbol[0]))
            using (SerialNetwork network = Tasks.CreateSerialNetwork(_port, SerialBaudRate.AutoDetection))
            {
                device.AttachToSerialLine();
                // The percentage uses integer division, so a report of 500 of 1000 gives 50. The
                // test checks only that the first report is 0 and the last is 100.
                network.ProgramDeviceServlink(file, null, progress => percents.Add(progress.Count * 100 / progress.TotalCount));
                Assert.Equal(application, device.Application);
                Assert.Equal(new[] { 0, 100 }, new[] { percents[0], percents[percents.Count - 1] });

                File.Delete(file);
                // The cast gives the null a type, so the call binds to the overload that takes
                // Action<Progress>. Because the file was deleted, that call must throw
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => network.ProgramDeviceServlink(file, null, (Action<Progress>)null));
            }
        }
    }
}
