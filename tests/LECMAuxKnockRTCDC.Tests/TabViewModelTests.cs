/*
 * Builds the Overview, Monitor, Demo Mode and background view models over one Aux connection, as
 * MainWindow does. The tests check data flowing from the simulated XCP device and from monitor
 * regions into recorders, charts, statistics and tables. Most tests load the A2L database, write
 * cycle data into the simulated device through Write, connect with ConnectToCycle42 and then poll
 * with WaitFor. The SerialSynchronizationContext is installed before any view model is built, so
 * their posted updates run in order and away from the test thread. Dispose disconnects after each
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BelvoRo.Core.Models;
using BelvoRo.Core.ViewModels;
using LECMAuxKnockRTCDC.ViewModels;
using MotoSim.Core.XCP.CAN;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp.Interfaces;
using Obtanix.SharedMemoryRegions.Network;
using BelvoRo.Core.Tests;
using Xunit;

namespace LECMAuxKnockRTCDC.Tests
{
    /// <summary>
    /// The Overview, Monitor and Demo Mode tabs' view models, built on one Aux connection as MainWindow builds them,
    /// with the background work that reads the simulated device while Online.
    /// </summary>
    [Collection("ApplicationData")]
    public class TabViewModelTests : IDisposable
    {
        private readonly UserNotificationListViewModel mNotifications;
        private readonly AppCacheManagerViewModel mCache;
        private readonly ConnectionsViewModel mConnections;
        private readonly BackgroundViewModel mBackground;
        private readonly OverviewViewModel mOverview;
        private readonly MonitorViewModel mMonitor;
        private readonly DemoModeViewModel mDemo;

        public TabViewModelTests()
        {
            SynchronizationContext.SetSynchronizationContext(new SerialSynchronizationContext());
            mNotifications = new UserNotificationListViewModel();
            mCache = new AppCacheManagerViewModel(false);
            mConnections = new ConnectionsViewModel(mNotifications, mCache, new AppOverlayManagerViewModel());
            mBackground = new BackgroundViewModel(mConnections.Aux);
            mOverview = new OverviewViewModel(mConnections.Aux, mCache);
            mMonitor = new MonitorViewModel(mConnections.Aux, mCache);
            mDemo = new DemoModeViewModel(mConnections.Aux, mNotifications, mCache);
        }

        public void Dispose()
        {
            // xUnit disposes each test's instance, so a connection opened by one test is closed
            // before the next test starts.
            mConnections.Aux.Connection.Disconnect();
        }

        private void Write(string name, params double[] values)
        {
            // The name must exist in the loaded A2L model; the values are then written to the
            // simulated device directly, not through the connection.
            Assert.True(mConnections.Aux.Model.TryGetVariable(name, out IXCPVariable variable));
            ((XCPCANMaster)mConnections.Aux.Connection).SimulatedDevice.Write(variable, values);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // This blocks the test thread while it polls; posted work still runs, because the
            // serial context runs it on pool threads.
            Assert.True(SpinWait.SpinUntil(condition, 10000));
        }

        /// <summary>
        /// Connects to the simulated device holding cycle 42 of cylinder 3 (8 crank angle points of an 86 x 86 mm,
        /// rod 143 mm, CR 10 cylinder).
        /// </summary>
        private void ConnectToCycle42()
        {
            // Loading must finish before the writes, since Write looks variables up in the model
            // that loading fills.
            mConnections.LoadDatabase(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAux.a2l")).Wait();
            mConnections.Aux.InitializeAccess = false;
            // All device values are set before connecting, so the first read already finds a
            // complete cycle 42.
            Write("RTCDC_Bore", 86);
            Write("RTCDC_Stroke", 86);
            Write("RTCDC_ConnectingRod", 143);
            Write("RTCDC_CompressionRatio", 10);
            Write("RTCDC_FullCycleVectorLength", 8);
            Write("RTCDC_FullCycleCrankAngleVector", 0, 90, 180, 270, 360, 450, 540, 630);
            Write("RTCDC_FullCycleVolumeVectorA", 1, 2, 3, 4, 5, 6, 7, 8);
            Write("RTCDC_MotoredPressureVectorLength", 2);
            Write("RTCDC_MotoredPressureCrankAngleVectorOffset", 3);
            Write("RTCDC_HeatReleaseVectorLength", 3);
            Write("RTCDC_HeatReleaseCrankAngleVectorOffset", 4);
            Write("RTCDC_CylinderSelect", 3);
            Write("RTCDC_CycleNumber", 42);
            Write("RTCDC_FullCycleCylinderPressureVector", 1, 5, 20, 35, 20, 5, 1, 1);
            Write("Enc_AverageSpeed", 1500);
            Write("RTCDCDemo_FullCycleCrankAngleVector", 0, 90, 180, 270, 360, 450, 540, 630);

            mConnections.Aux.ConnectCommand.Execute(null);
            WaitFor(() => mConnections.Aux.State == LECMConnectionState.Online);
        }

        [Fact]
        public void ANewCycleReadFromTheDeviceReachesTheOverviewRecorderAndCharts()
        {
            // The view that shows the chart builds it.
            PressureTraceChartViewModel trace = mOverview.PressureTraceChart;
            // Recording is switched on before connecting, so the first cycle read becomes record
            // 1.
            mOverview.RTCDCRecorder.IsRecordingEnabled = true;

            ConnectToCycle42();
            WaitFor(() => trace.CylinderPressureDataSeries.Count > 0);

            Assert.Equal(1, mOverview.RTCDCRecorder.Count);
            // Pressure goes to the Y values and crank angle to the X values, in the order they
            // were written.
            Assert.Equal(new double[] { 1, 5, 20, 35, 20, 5, 1, 1 }, trace.CylinderPressureDataSeries.YValues);
            Assert.Equal(new double[] { 0, 90, 180, 270, 360, 450, 540, 630 }, trace.CylinderPressureDataSeries.XValues);
            Assert.Equal(3u, mOverview.CombustionMetrics.Cylinder);
            Assert.Equal(1500, mOverview.CombustionMetrics.AverageSpeed);

            // The same cycle read again is no new record; the next one is.
            Thread.Sleep(300);
            Assert.Equal(1, mOverview.RTCDCRecorder.Count);
            Write("RTCDC_CycleNumber", 43);
            // Changing only the cycle number makes the next read a new cycle and a second record.
            WaitFor(() => mOverview.CombustionMetrics.CycleNumber == 43);
            Assert.Equal(2, mOverview.RTCDCRecorder.Count);
        }

        [Fact]
        public void AMonitoredRegionUpdateReachesTheMonitorRecorderStatisticsAndTables()
        {
            CylinderHealthStatusTableViewModel health = mMonitor.HealthStatusTable;
            mMonitor.Recorder.IsRecordingEnabled = true;
            SharedMemoryRegionCANConnectionViewModel monitorConnection = mConnections.Aux.MonitorConnections.First();
            monitorConnection.Connection.Connect();

            // Region 67 = cylinder 3: status byte (noise), then SOC, CA10, CAx1, CA50 ...
            var region = new byte[85];
            region[0] = 0x04;
            BitConverter.GetBytes(12.5f).CopyTo(region, 13);
            SharedMemoryRegionCANConnection.TransmitRegion(monitorConnection.Channel, 67, 0, region);
            monitorConnection.Connection.Disconnect();

            Assert.Equal(1, mMonitor.Recorder.Count);
            // One update for cylinder 3 averages to its single CA50 of 12.5, while cylinder 4 got
            // none.
            Assert.Equal(1, mMonitor.CombustionStatistics.GetUpdateCounts(3));
            Assert.Equal(12.5, mMonitor.CombustionStatistics[3].CA50.Average);
            Assert.Equal(0, mMonitor.CombustionStatistics.GetUpdateCounts(4));
            // The noise bit set in the status byte shows in the Sensor Noise row under cylinder 3.
            Assert.Equal(true, health.Rows.Single(x => x.StatusType == "Sensor Noise").Cylinder03StatusValue);
        }

        [Fact]
        public void ARecordFilePlaysToTheDemoInterfaceAndAnUnreadableOneIsReported()
        {
            // A recording of cycle 42, exported by the Record Manager as the run after number 10.
            mOverview.RTCDCRecorder.IsRecordingEnabled = true;
            ConnectToCycle42();
            WaitFor(() => mOverview.RTCDCRecorder.Count == 1);
            mOverview.RTCDCRecorder.IsRecordingEnabled = false;
            string directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // An empty file already numbered 010 makes the auto-increment pick 011, the next
            // three-digit number.
            File.WriteAllBytes(Path.Combine(directory, "Run_RTCDC_010.mat"), new byte[0]);
            var manager = new RecordManager(mConnections.Aux.Model, mOverview.RTCDCRecorder, mOverview.KnockRecorder, mMonitor.Recorder)
            {
                BaseFileName = "Run",
                AutoIncrementFileName = true,
                ExportDirectory = directory
            };
            // The knock and monitor recorders were never switched on here, and the export returns
            // only the RTCDC file.
            Assert.Equal(new[] { "Run_RTCDC_011.mat" }, manager.ExportAllRecorders().Result);
            string recordFile = Path.Combine(directory, "Run_RTCDC_011.mat");
            // As MainWindow gives it the Noise group's resource, whose boxes set these levels.
            mDemo.Noise = new PressureWaveformNoise() { NoiseLowLevel = 0, NoiseHighLevel = 0 };

            mDemo.LoadRecordFromFileCommand.Execute(recordFile);

            // The pressure in bar as counts of the 12-bit converter of a 0-5 V, 62.5 bar/V sensor.
            IXCPVariable adcVector = mConnections.Aux.RTCDCDemoDataInterface.Model.ADCVector.Variable;
            IXCPVariable enableDemoMode = mConnections.Aux.RTCDCDemoDataInterface.Model.EnableDemoMode.Variable;
            // The ADC vector is read only after the device reports demo mode as enabled.
            WaitFor(() => (byte)Upload(enableDemoMode) == 1);
            // A 12-bit range over 5 V x 62.5 bar/V = 312.5 bar gives about 13.1 counts per bar,
            // with the fraction dropped: 1 bar is 13, 5 bar is 65, 20 bar is 262, and 35 bar,
            // about 458.7, is 458.
            Assert.Equal(new ushort[] { 13, 65, 262, 458, 262, 65, 13, 13 }, ((XCPNumericVectorValue)Upload(adcVector)).ToType(typeof(ushort[]), null));
            Directory.Delete(directory, true);

            // An A2L file is not a record, so this load fails and is reported as a notification,
            // not thrown.
            mDemo.LoadRecordFromFileCommand.Execute(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAux.a2l"));
            // Under Mono the notification list's WPF command requery throws after the notification is added.
            WaitFor(() => mNotifications.Notifications.Any());
            Assert.Equal("Demo Record Load Error", mNotifications.Notifications.Single().Header);
            Assert.StartsWith("Failed to load record file 'LECMAux.a2l.'", mNotifications.Notifications.Single().Text);
        }

        [Fact]
        public void ASelectedUserViewSetsTheChartsAndIsTheLastSelected()
        {
            CombustionMetricsTrendChartViewModel trend = mOverview.CombustionMetricsTrendChart;
            Assert.True(trend.AutoScaleX);

            // Selecting the default view switches the trend chart from automatic X scaling to a
            // fixed range that starts at -360.
            mOverview.SetViewCommand.Execute(mCache.OverviewUserViews.First(x => x.Name == "Main Combustion Overview 1"));
            // As MainWindow passes a saved view that no longer exists.
            mOverview.SetViewCommand.Execute(null);

            Assert.False(trend.AutoScaleX);
            Assert.Equal(-360, trend.XVisibleRange.Min);
            Assert.Equal("Main Combustion Overview 1", mOverview.GetLastSelectedUserViewName());
            Assert.Null(mMonitor.GetLastSelectedUserViewName());
        }

        private IConvertible Upload(IXCPVariable variable)
        {
            // This blocks on the upload and takes the single value of the single variable asked
            // for.
            return mConnections.Aux.Connection.Upload(new[] { variable }).Result.Single().Value;
        }
    }
}
