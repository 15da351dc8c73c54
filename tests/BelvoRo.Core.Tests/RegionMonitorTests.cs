/*
 * Drives LECMAuxCANMonitor and LECMAuxCANConnectionViewModel with region frames sent through
 * SharedMemoryRegionCANConnection and checks what reaches the per-cylinder cyclic data interfaces.
 * MonitorCylinder3 connects the first monitor connection, sends one complete region for cylinder 3
 * and counts NewDataAvailable events. Each test reads its results right after the transmit call,
 * so it expects the frames to be handled by the time that call returns.
 */
using System;
using System.Linq;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using Obtanix.SharedMemoryRegions.Network;
using Xunit;

namespace BelvoRo.Core.Tests
{
    public class RegionMonitorTests
    {
        // Region 67 = cylinder 3: status byte, 13 floats (SOC, CA10, CAx1, CA50 ...), 2 counts, 6 floats.
        private static (LECMAuxCANMonitor, RTCDCCylinderCyclicRegionDataInterface) MonitorCylinder3(out int updates)
        {
            var monitor = new LECMAuxCANMonitor();
            var cylinder = monitor.RTCDCCylinderCyclicDataInterfaces.Single(x => x.Cylinder == 3);
            // An out parameter cannot be captured by a lambda, so the handler counts into a
            // one-slot array whose value is copied to updates afterwards.
            var counter = new int[1];
            cylinder.NewDataAvailable += (s, e) => counter[0]++;
            monitor.Connections.First().Connection.Connect();

            // One status byte, 13 four-byte floats, 2 four-byte counts and 6 floats come to 85
            // bytes; CA50 is the fourth float, at 1 + 3 x 4 = 13, and the first count starts at 1
            // + 13 x 4 = 53.
            var region = new byte[85];
            region[0] = 0x04;
            BitConverter.GetBytes(12.5f).CopyTo(region, 13);
            BitConverter.GetBytes(7u).CopyTo(region, 53);
            SharedMemoryRegionCANConnection.TransmitRegion(monitor.Connections.First().Channel, 67, 0, region);
            updates = counter[0];
            return (monitor, cylinder);
        }

        [Fact]
        public void CompleteRegionUpdateFillsTheCylindersCyclicMetrics()
        {
            var (monitor, cylinder) = MonitorCylinder3(out int updates);
            monitor.Connections.First().Connection.Disconnect();

            Assert.Equal(1, updates);
            Assert.Equal(12.5, cylinder.CA50.Value);
            Assert.True(cylinder.CA50.IsDataValid);
            Assert.Equal(7u, cylinder.MisfireCount.Value);
            Assert.True(cylinder.PressureSensorStatus.Value.Noise);
            // Cylinder 4 gets nothing from region 67, so its CA50 stays invalid.
            Assert.False(monitor.RTCDCCylinderCyclicDataInterfaces.Single(x => x.Cylinder == 4).CA50.IsDataValid);
        }

        [Fact]
        public void RegionErrorResetsTheCylindersCyclicMetrics()
        {
            var (monitor, cylinder) = MonitorCylinder3(out _);
            var reset = false;
            cylinder.DataReset += (s, e) => reset = true;
            // A frame beyond the region's definition: configuration error.
            SharedMemoryRegionCANConnection.Transmit(monitor.Connections.First().Channel, 67 << 8, new byte[] { 20, 1 });
            monitor.Connections.First().Connection.Disconnect();

            Assert.True(reset);
            // The reset puts CA50 back to -50 and MisfireCount back to 0, and CA50 reads as
            // invalid.
            Assert.Equal(-50.0, cylinder.CA50.Value);
            Assert.False(cylinder.CA50.IsDataValid);
            Assert.Equal(0u, cylinder.MisfireCount.Value);
        }

        [Fact]
        public void MonitoringWithOneOfTwoChannelsEnabledGivesThatChannelsUpdates()
        {
            var aux = new LECMAuxCANConnectionViewModel();
            var enabled = aux.MonitorConnections.First();
            enabled.IsEnabled = true;
            int updates = 0;
            aux.RTCDCCylinderCyclicDataInterfaces.Single(x => x.Cylinder == 3).NewDataAvailable += (s, e) => updates++;

            // Only the enabled connection of the two is started, so the one region sent on its
            // channel gives exactly one update.
            aux.SetMonitoringStateCommand.Execute(true);
            SharedMemoryRegionCANConnection.TransmitRegion(enabled.Channel, 67, 0, new byte[85]);
            aux.SetMonitoringStateCommand.Execute(false);

            Assert.Equal(2, aux.MonitorConnections.Count());
            Assert.Equal(1, updates);
        }
    }
}
