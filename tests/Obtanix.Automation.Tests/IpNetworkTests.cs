using System;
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
            using (var device = new SimulatedServlinkDevice("Demo 1.0", new[] { new SimulatedServlinkDevice.Symbol("SpeedSetpoint", new IntegerDescriptor(16, false), true, "rpm", "1800") }, ServlinkPort))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            {
                using (Session session = network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""))
                {
                    Assert.Null(session.Exception);
                }

                device.Dispose();
                using (var other = new SimulatedServlinkDevice("Other 2.0", new SimulatedServlinkDevice.Symbol[0], ServlinkPort))
                {
                    Exception noSid = Assert.Throws<ArgumentException>(() => network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""));
                    Assert.Equal("No SID found for the device's application Other 2.0", noSid.Message);
                }
            }
        }

        [Fact]
        public void XcpSessionIsMadeWithTheDeviceAtTheGivenPort()
        {
            using (var device = new SimulatedXcpDevice(new Xcp.Connection(256, true, 8, 0), 0))
            using (IpNetwork network = Tasks.CreateIpNetwork())
            using (Session session = network.CreateXcpTcpSession("127.0.0.1", device.Port, AppDomain.CurrentDomain.BaseDirectory))
                Assert.Null(session.Exception);
        }

        /// <summary>In a domain of its own, where no other test has loaded the Servlink protocol's assembly yet.</summary>
        [Fact]
        public void ServlinkSessionFollowsAnXcpAttempt()
        {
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
                Assert.ThrowsAny<Exception>(() => network.CreateXcpTcpSession("127.0.0.1", ServlinkPort, AppDomain.CurrentDomain.BaseDirectory));
                using (Session session = network.CreateServlinkTcpSession("127.0.0.1", AppDomain.CurrentDomain.BaseDirectory, "", ""))
                    Assert.Null(session.Exception);
            }
        }
    }
}
