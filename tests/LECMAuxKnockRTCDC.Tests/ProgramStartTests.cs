/*
 * Runs the start and end steps of a session against ConnectionsViewModel and
 * AppCacheManagerViewModel. These are loading an A2L database or security library, caching the
 * database and user views and reading them back at the next start, saving record manager settings,
 * and connecting to the simulated XCP device with reconnection and custom CAN identifiers. Each
 * test first points XDG_CONFIG_HOME at a fresh temporary folder, and then Start installs a
 * SerialSynchronizationContext before it builds the view models. Asynchronous outcomes are awaited
 * through WaitFor, which polls a condition for up to 10 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelvoRo.Core.Models;
using BelvoRo.Core.Tests;
using BelvoRo.Core.ViewModels;
using LECMAuxKnockRTCDC.ViewModels;
using MotoSim.Common.Settings;
using MotoSim.Core.CAN;
using MotoSim.Core.XCP;
using MotoSim.Core.XCP.CAN;
using MotoSim.Protocols.Xcp.Interfaces;
using Xunit;

namespace LECMAuxKnockRTCDC.Tests
{
    /// <summary>
    /// The start and end of a session as MainWindow runs them, without the window.
    /// </summary>
    [Collection("ApplicationData")]
    public class ProgramStartTests
    {
        /// <summary>
        /// The A2L database copied beside the test assembly under Data; the loading tests expect it
        /// to hold one device, LECMAux.
        /// </summary>
        private static readonly string A2LFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LECMAux.a2l");

        /// <summary>
        /// Guid format N gives 32 hex digits with no dashes, so each test instance gets a folder
        /// name of its own.
        /// </summary>
        private readonly string mDirectory = Path.Combine(Path.GetTempPath(), "LECMAuxStart" + Guid.NewGuid().ToString("N"));
        private readonly AppOverlayManagerViewModel mOverlay = new AppOverlayManagerViewModel();

        public ProgramStartTests()
        {
            // Mono's application data folder follows XDG_CONFIG_HOME, so the cache lives in a fresh folder.
            Directory.CreateDirectory(mDirectory);
            // xUnit builds a new instance for each test, so every test sets this to its own folder
            // before any cache manager is built.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mDirectory);
        }

        private ConnectionsViewModel Start(AppCacheManagerViewModel cache)
        {
            // The connection and the loading overlay post to the context they are built on, which runs
            // what is posted in order, as the UI thread does.
            SynchronizationContext.SetSynchronizationContext(new SerialSynchronizationContext());
            return new ConnectionsViewModel(new UserNotificationListViewModel(), cache, mOverlay);
        }

        /// <summary>
        /// Waits off the serial context, so that what the connection posts to it runs meanwhile.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            // SpinUntil returns false once 10000 ms pass without the condition holding, and that
            // fails the assertion instead of hanging the test.
            Assert.True(await Task.Run(() => SpinWait.SpinUntil(condition, 10000)));
        }

        [Fact]
        public async Task LoadDatabaseFillsTheDevicesAndABadFileFaultsTheTask()
        {
            var connections = Start(new AppCacheManagerViewModel(true));

            await connections.LoadDatabase(A2LFile);

            Assert.Equal(new[] { "LECMAux" }, connections.Aux.Devices.Select(x => x.Name));
            Assert.Equal("LECMAux", connections.Aux.Device.Name);
            Assert.False(mOverlay.HasOverlay);

            string badFile = Path.Combine(mDirectory, "bad.a2l");
            // The MODULE block is opened but never closed, so parsing reaches the end of the file.
            File.WriteAllText(badFile, "/begin PROJECT P \"\"\n/begin MODULE");
            Task load = connections.LoadDatabase(badFile);
            // Calling LoadDatabase does not throw; the failure comes through the returned task,
            // which is kept so that its Exception can be read next.
            await Assert.ThrowsAsync<FormatException>(() => load);
            // MainWindow reports the base exception's message.
            Assert.Equal("bad.a2l: unexpected end of file.", load.Exception.GetBaseException().Message);
            // The failed load leaves the previously loaded database in place, and the loading
            // overlay is gone even after the failure.
            Assert.Equal(A2LFile, connections.Database.FilePath);
            Assert.False(mOverlay.HasOverlay);
        }

        [Fact]
        public async Task LoadSecurityLibraryOfAFileThatDoesNotExistFaultsTheTask()
        {
            var connections = Start(new AppCacheManagerViewModel(true));

            await Assert.ThrowsAsync<FileNotFoundException>(() => connections.LoadSecurityLibrary(Path.Combine(mDirectory, "Missing.dll")));
            Assert.Null(connections.SecurityLibrary);
        }

        [Fact]
        public async Task ACachedDatabaseAndSavedViewAreLoadedBackAtTheNextStart()
        {
            string database = Path.Combine(mDirectory, "Engine.a2l");
            // The copy gets a name of its own in the test folder, so the cached file name can be
            // checked as Engine.a2ls.
            File.Copy(A2LFile, database);
            var cache = new AppCacheManagerViewModel(true);
            var connections = Start(cache);
            await connections.LoadDatabase(database);

            // As MainWindow.OnClosing caches it.
            string cachedName = Path.ChangeExtension(connections.Database.FilePath, ".a2ls");
            // A cache manager built with false refuses to cache, while the one built with true
            // accepts the .a2ls name.
            Assert.False(new AppCacheManagerViewModel(false).CacheDatabaseCommand.CanExecute(cachedName));
            Assert.True(cache.CacheDatabaseCommand.CanExecute(cachedName));
            cache.CacheDatabaseCommand.Execute(cachedName);
            new UserSettings { Name = "My view" }.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(cache.AppCacheDirectory, "OverviewUserViews")).FullName, "My view.xml"));

            // A second manager over the same folder reads back what the first one wrote, as at the
            // next start.
            var nextCache = new AppCacheManagerViewModel(true);
            Assert.True(nextCache.HasCachedDatabaseFile);
            Assert.Equal("Engine.a2ls", Path.GetFileName(nextCache.CachedDatabaseFile));
            // BelvoRo.Core's five default overview views (four monitor views), then the saved one.
            Assert.Equal("Main Combustion Overview 1", nextCache.OverviewUserViews.First().Name);
            // The six overview views are the five defaults plus the saved file; the monitor list
            // holds only its four defaults.
            Assert.Equal(new[] { 6, 4 }, new[] { nextCache.OverviewUserViews.Count, nextCache.MonitorUserViews.Count });
            Assert.Equal("My view", nextCache.OverviewUserViews.Last().Name);
            var next = Start(nextCache);
            await next.LoadDatabase(nextCache.CachedDatabaseFile);
            Assert.Equal("LECMAux", next.Aux.Device.Name);

            // A database loaded from the cache is cached already.
            Assert.False(nextCache.CacheDatabaseCommand.CanExecute(Path.ChangeExtension(next.Database.FilePath, ".a2ls")));
        }

        [Fact]
        public void RecordManagerSettingsAreSavedInTheCacheAndRestored()
        {
            // As MainWindow.ExecuteOpenRecordManagerCommand and its window's Closed handler do.
            var cache = new AppCacheManagerViewModel(true);
            var connections = Start(cache);
            string settingsFile = Path.Combine(cache.AppCacheDirectory, "RecordManagerSettings.xml");
            // The recorders come from the Overview and Monitor view models, so the manager is
            // built over the same Aux model they use.
            var overview = new OverviewViewModel(connections.Aux, cache);
            var monitor = new MonitorViewModel(connections.Aux, cache);
            var manager = new RecordManager(connections.Aux.Model, overview.RTCDCRecorder, overview.KnockRecorder, monitor.Recorder)
            {
                BaseFileName = "Run7",
                AutoIncrementFileName = true,
                ExportDirectory = mDirectory
            };
            // GetSettings captures the base name, the increment flag and the directory, and Save
            // writes them to the cache folder file checked below.
            manager.GetSettings().Save(settingsFile);

            var restored = new RecordManager(connections.Aux.Model, overview.RTCDCRecorder, overview.KnockRecorder, monitor.Recorder);
            Assert.True(File.Exists(settingsFile));
            restored.Restore(new UserSettings(settingsFile));

            Assert.Equal("Run7", restored.BaseFileName);
            Assert.True(restored.AutoIncrementFileName);
            Assert.Equal(mDirectory, restored.ExportDirectory);
            // The derived file name joins the base name, the RTCDC part and an <AutoIncrement>
            // marker before .mat.
            Assert.Equal("Run7_RTCDC_<AutoIncrement>.mat", restored.RTCDCRecorderFileName);
        }

        [Fact]
        public async Task ALostConnectionIsReconnectedBehindTheOverlay()
        {
            var connections = Start(new AppCacheManagerViewModel(true));
            await connections.LoadDatabase(A2LFile);
            // Reconnection on loss is switched on before connecting; the simulated device is
            // reached through the XCPCANMaster that the Aux connection is.
            connections.AttemptReconnectOnLoss = true;
            connections.Aux.InitializeAccess = false;
            XCPSimulatedDevice device = ((XCPCANMaster)connections.Aux.Connection).SimulatedDevice;
            connections.Aux.ConnectCommand.Execute(null);
            await WaitFor(() => connections.Aux.State == LECMConnectionState.Online);

            // The next read finds the device silent.
            device.IsResponding = false;
            Assert.True(connections.Aux.Model.TryGetVariable("Enc_AverageSpeed", out IXCPVariable speed));
            // An upload against the silent device puts the connection in ConnectionError, and the
            // reconnection overlay is then shown.
            await connections.Aux.Connection.Upload(new[] { speed });
            await WaitFor(() => mOverlay.Overlay is AttemptingReconnectionOnLossViewModel);
            Assert.Equal(XCPMasterConnectionState.ConnectionError, connections.Aux.Connection.ConnectionState);

            device.IsResponding = true;
            // Once the device answers again, the connection comes back Online and the overlay is
            // taken down.
            await WaitFor(() => connections.Aux.State == LECMConnectionState.Online && !mOverlay.HasOverlay);

            // A disconnection by the user is not a loss.
            connections.Aux.DisconnectCommand.Execute(null);
            await WaitFor(() => connections.Aux.State == LECMConnectionState.Offline);
            // This gives anything posted after the disconnection time to run, so an overlay raised
            // late would still fail the assertion.
            await Task.Delay(100);
            Assert.False(mOverlay.HasOverlay);
        }

        [Fact]
        public async Task CustomIdentifiersAreUsedWhenTheDefaultOnesAreNot()
        {
            var connections = Start(new AppCacheManagerViewModel(true));
            await connections.LoadDatabase(A2LFile);
            connections.Aux.InitializeAccess = false;
            XCPSimulatedDevice device = ((XCPCANMaster)connections.Aux.Connection).SimulatedDevice;
            device.CommandIdentifier = new CANIdentifier { IsExtended = true, Identifier = 0x18DA00F1 };
            device.ResponseIdentifier = new CANIdentifier { IsExtended = true, Identifier = 0x18DAF100 };

            connections.Aux.ConnectCommand.Execute(null);
            // With the default identifiers the device does not answer, and the error state is
            // already set when ConnectCommand returns.
            Assert.Equal(XCPMasterConnectionState.ConnectionError, connections.Aux.Connection.ConnectionState);
            // The failed connection is closed before the second attempt, which uses the device's
            // own identifiers.
            connections.Aux.Connection.Disconnect();

            // As MainWindow.OnLoaded restores them.
            connections.UseDefaultCommunicationIdentifiers = false;
            connections.CustomCommandIdentifier.IsExtended = true;
            connections.CustomCommandIdentifier.Identifier = 0x18DA00F1;
            connections.CustomResponseIdentifier.IsExtended = true;
            connections.CustomResponseIdentifier.Identifier = 0x18DAF100;
            connections.Aux.ConnectCommand.Execute(null);
            // Custom identifiers that match the device's command and response identifiers bring
            // the connection Online.
            await WaitFor(() => connections.Aux.State == LECMConnectionState.Online);
        }
    }
}
