/*
 * Exercises IpNetwork from Tasks.CreateIpNetwork against simulated Servlink and XCP devices on
 * loopback. It covers opening sessions, reporting a device that has no matching SID, programming
 * an XCP device and refusing a security library that cannot be loaded. Each instance first calls
 * Display.Ensure. One test starts this assembly as a separate mono process, whose Main opens a
 * session that nobody answers and then waits. Another test runs in a fresh application domain, so
 * that the Servlink protocol is first loaded there after an XCP attempt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Obtanix.Servlink.Simulation;
using Obtanix.Sid.Descriptors;
using Obtanix.Xcp.Simulation;
using Xunit;

namespace Obtanix.Automation.Tests
{
    /// <summary>Test classes whose stood-in device listens on the Servlink port run one after another.</summary>
    [Collection("Servlink port")]
    public class IpNetworkTests
    {
        /// <summary>IpNetwork's Servlink sessions use the Servlink port, 666; the stood-in device listens there on loopback.</summary>
        internal const int ServlinkPort = 666;

        public IpNetworkTests()
        {
            Display.Ensure();
        }

        [Fact]
        public void ServlinkSessionIsMadeWithTheDeviceAndItsSid()
        {
            // The simulated device reports itself as Demo 1.0 with one symbol, and a null
            // Exception means the session was made with a SID found for it.
            using (var device = new SimulatedServlinkDevice("Demo 1.0", new[] { new SimulatedServlinkDevice.Symbol("SpeedSetpoint", new IntegerDescriptor(16, false), true, "rpm", "1800") }, ServlinkPort))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            {
                using (Session session = network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""))
                {
                    Assert.Null(session.Exception);
                }

                // The device is disposed early to free the Servlink port, so that the second
                // device can listen on it.
                device.Dispose();
                using (var other = new SimulatedServlinkDevice("Other 2.0", new SimulatedServlinkDevice.Symbol[0], ServlinkPort))
                {
                    Exception noSid = Assert.Throws<ArgumentException>(() => network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""));
                    // No SID is found for an Other 2.0 application, so session creation throws
                    // instead of returning a session.
                    Assert.Equal("No SID found for the device's application Other 2.0", noSid.Message);
                }
            }
        }

        /// <summary>
        /// The Servlink connection builder retries every 4 s on the network's dispatcher; once the network is disposed
        /// its retry finds the dispatcher closed, and the process goes on. Run in a process of its own (Main): the
        /// test host keeps a thread-pool failure from ending its process.
        /// </summary>
        [Fact]
        public void SessionNobodyAnswersLeavesTheProcessRunningOnceTheNetworkIsDisposed()
        {
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obtanix.Automation.Tests.exe") + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        static void Main()
        {
            Display.Ensure();
            // A 1 s connect timeout makes the unanswered session fail quickly with
            // TimeoutException.
            Session.ConnectTimeout = TimeSpan.FromSeconds(1);
            using (IpNetwork network = Tasks.CreateIpNetwork())
                Assert.Throws<TimeoutException>(() => network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""));
            // Nine seconds span more than two 4 s retry periods after the network is disposed; an
            // unhandled failure in that time would end the process with a nonzero code.
            Thread.Sleep(TimeSpan.FromSeconds(9));
        }

        [Fact]
        public void XcpSessionIsMadeWithTheDeviceAtTheGivenPort()
        {
            // With 0 as the last argument the test does not choose the port, and it reads the port
            // in use from device.Port.
            using (var device = new SimulatedXcpDevice(new Xcp.Connection(256, true, 8, 0), 0))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            using (Session session = network.CreateXcpTcpSession("127.0.0.1", device.Port, AppDomain.CurrentDomain.BaseDirectory))
            {
                Assert.Null(session.Exception);
                session.SaveSettings(Path.Combine(Path.GetTempPath(), "xcp.settings"), null, "");
                // SaveSettings does not throw here; the failure is left on session.Exception,
                // which was null before the call.
                Assert.Equal("The device's parameters are not available through this session's protocol.", session.Exception.Message);
            }
        }

        [Fact]
        public void ProgramDeviceXcpLoadsTheFileIntoTheDevice()
        {
            string file = Path.GetTempFileName();
            var application = new byte[1000];
            // Seed 1 makes the 1000 application bytes the same on every run.
            new Random(1).NextBytes(application);
            File.WriteAllBytes(file, application);
            var percents = new List<int>();
            using (var device = new SimulatedXcpDevice(new Xcp.Connection(256, true, 8, 0), 0))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            {
                // Each report becomes an integer percent, and the list must start at 0 and end at
                // 100.
                network.ProgramDeviceXcp(file, "127.0.0.1", device.Port, progress => percents.Add(progress.Count * 100 / progress.TotalCount), null);
                Assert.Equal(application, device.Connection.Application);
                Assert.Equal(new[] { 0, 100 }, new[] { percents[0], percents[percents.Count - 1] });

                File.Delete(file);
                // Once the file is deleted, programming fails with FileNotFoundException; the null
                // callback is cast so that the call resolves to the Action<Progress> overload.
                Assert.Throws<FileNotFoundException>(() => network.ProgramDeviceXcp(file, "127.0.0.1", device.Port, (Action<Progress>)null, null));
            }
        }

        [Fact]
        public void SecurityLibraryThatCannotBeLoadedFailsProgramming()
        {
            string file = Path.GetTempFileName();
            using (var device = new SimulatedXcpDevice(new Xcp.Connection(256, true, 8, 0), 0))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            {
                // The empty temporary file given as the security library cannot be loaded, so
                // programming stops with FileLoadException and no application reaches the device.
                Exception refused = Assert.Throws<FileLoadException>(() => network.ProgramDeviceXcp(file, "127.0.0.1", device.Port, (Action<Progress>)null, file, "secret"));
                Assert.Equal("The security library " + file + " cannot be loaded here as an XCP seed & key library.", refused.Message);
                Assert.Null(device.Connection.Application);
            }
            File.Delete(file);
        }

        /// <summary>In a domain of its own, where no other test has loaded the Servlink protocol's assembly yet.</summary>
        [Fact]
        public void ServlinkSessionFollowsAnXcpAttempt()
        {
            // The new domain reuses this domain's setup, so it finds the same base directory and
            // assemblies.
            AppDomain domain = AppDomain.CreateDomain("XcpThenServlink", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(XcpAttemptThenServlinkSession);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void XcpAttemptThenServlinkSession()
        {
            using (new SimulatedServlinkDevice("Demo 1.0", new SimulatedServlinkDevice.Symbol[0], ServlinkPort))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            {
                // An XCP session to the Servlink device's port fails, and the test checks only
                // that it throws.
                Assert.ThrowsAny<Exception>(() => network.CreateXcpTcpSession("127.0.0.1", ServlinkPort, AppDomain.CurrentDomain.BaseDirectory));
                using (var device = new SimulatedXcpDevice(new Xcp.Connection(256, true, 8, 0), 0))
                    network.CreateXcpTcpSession("127.0.0.1", device.Port, AppDomain.CurrentDomain.BaseDirectory).Dispose();
                // After a failed XCP session and a successful one, a Servlink session in this
                // domain is still made.
                using (Session session = network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""))
                    Assert.Null(session.Exception);
            }
        }
    }
}
