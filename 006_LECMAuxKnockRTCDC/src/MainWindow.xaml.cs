/*
 * Builds the application's view models in the constructor, exposes them and four commands as
 * read-only properties, and makes the window its own DataContext so the XAML binds to them. The
 * connections view model is built first, and its Aux object is handed to the background, overview,
 * monitor and demo-mode view models, so they all share one connection. The notification list and
 * cache manager are shared the same way. On load the window reloads cached database and security
 * library files and reapplies saved connection, identifier, recorder and user-view settings. On
 * closing it disconnects, caches the loaded files and writes those settings back, and it keeps at
 * most one record manager window open at a time.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using Microsoft.Win32;
using BelvoRo.Core;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.ViewModels;
using BelvoRo.Core.Models;
using BelvoRo.Core.Views;
using MotoSim.Common.Commands;
using LECMAuxKnockRTCDC.ViewModels;



namespace LECMAuxKnockRTCDC
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Controls.Ribbon.RibbonWindow
    {
        /// <summary>
        /// Shared by the connections and demo-mode view models and by every load path in this
        /// window, so cache, user-chosen and demo-mode messages all land in one list.
        /// </summary>
        private UserNotificationListViewModel mUserNotificationsListViewModel;
        private ConnectionsViewModel mConnectionsViewModel;
        private OverviewViewModel mOverviewViewModel;
        private BackgroundViewModel mBackgroundViewModel;
        /// <summary>
        /// Built from the saved IsCachingEnabled flag; that flag decides on load whether cached
        /// files are reloaded and on closing whether loaded files are cached.
        /// </summary>
        private AppCacheManagerViewModel mAppCacheManagerViewModel;
        private AppOverlayManagerViewModel mAppOverlayManagerViewModel;
        private MonitorViewModel mMonitorViewModel;
        private DemoModeViewModel mDemoModeViewModel;

        /// <summary>
        /// Null while no record manager window is open; the window's Closed handler sets it back to
        /// null so the next open command builds a fresh window.
        /// </summary>
        private RecordManagerWindowView mRecordManagerView;

        /// <summary>
        /// Each command field is assigned once in the constructor, before DataContext is set, so
        /// bindings find the commands already in place.
        /// </summary>
        private ICommand mExitCommand;
        public ICommand ExitCommand { get { return mExitCommand; } }

        private ICommand mSwitchToHomeViewCommand;
        public ICommand SwitchToHomeViewCommand { get { return mSwitchToHomeViewCommand; } }

        private ICommand mSetUIThemeCommand;
        /// <summary>
        /// Exposed under the name SetUITheme rather than with the Command suffix the other command
        /// properties use; bindings must use this name.
        /// </summary>
        public ICommand SetUITheme { get { return mSetUIThemeCommand; } }

        private ICommand mOpenRecordManagerCommand;
        public ICommand OpenRecordManagerCommand { get { return mOpenRecordManagerCommand; } }



        public string WindowTitle
        {
            get { return "LECM Aux Knock RTCDC " + Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Each view-model property returns the instance the constructor built; none has a setter.
        /// </summary>
        public OverviewViewModel OverviewViewModel
        {
            get { return mOverviewViewModel; }
        }

        public ConnectionsViewModel ConnectionsViewModel
        {
            get { return mConnectionsViewModel; }
        }

        public BackgroundViewModel BackgroundViewModel
        {
            get { return mBackgroundViewModel; }
        }

        public UserNotificationListViewModel UserNotificationsListViewModel
        {
            get { return mUserNotificationsListViewModel; }
        }

        public AppCacheManagerViewModel AppCacheManagerViewModel
        {
            get { return mAppCacheManagerViewModel; }
        }

        public AppOverlayManagerViewModel AppOverlayManagerViewModel
        {
            get { return mAppOverlayManagerViewModel; }
        }

        public MonitorViewModel MonitorViewModel
        {
            get { return mMonitorViewModel; }
        }

        public DemoModeViewModel DemoModeViewModel
        {
            get { return mDemoModeViewModel; }
        }



        public MainWindow()
        {
            // Runs first so the named ribbon elements and XAML resources exist before the
            // demo-mode noise resource is looked up below.
            InitializeComponent();

            mRecordManagerView = null;

            mUserNotificationsListViewModel = new UserNotificationListViewModel();
            mAppOverlayManagerViewModel = new AppOverlayManagerViewModel();
            // The caching flag is read from saved settings here, before the connections view model
            // is built from this cache manager.
            mAppCacheManagerViewModel = new AppCacheManagerViewModel(LECMAuxKnockRTCDC.Properties.Settings.Default.IsCachingEnabled);

            // Built before the other view models because they take its Aux object, so every later
            // view model works on this same instance.
            mConnectionsViewModel = new ConnectionsViewModel(mUserNotificationsListViewModel, mAppCacheManagerViewModel, mAppOverlayManagerViewModel);
            mBackgroundViewModel = new BackgroundViewModel(mConnectionsViewModel.Aux);
            mOverviewViewModel = new OverviewViewModel(mConnectionsViewModel.Aux, mAppCacheManagerViewModel);
            mMonitorViewModel = new MonitorViewModel(mConnectionsViewModel.Aux, mAppCacheManagerViewModel);
            // Demo mode receives the same Aux object, notification list and cache manager as the
            // other view models.
            mDemoModeViewModel = new DemoModeViewModel(mConnectionsViewModel.Aux, mUserNotificationsListViewModel, mAppCacheManagerViewModel);
            // Demo Mode plays with the Noise group's resource, which the group's boxes edit.
            mDemoModeViewModel.Noise = (PressureWaveformNoise)DemoModeNoiseStartAngleRibbonTextBox.FindResource("DemoModePressureWaveformNoise");


            
            // Each RelayCommand pairs an execute method with the can-execute check defined further
            // down in this class.
            mExitCommand = new RelayCommand(ExecuteExit, CanExecuteExit);
            mSwitchToHomeViewCommand = new RelayCommand(ExecuteSwitchToHomeViewCommand, CanExecuteSwitchToHomeViewCommand);
            mSetUIThemeCommand = new RelayCommand(ExecuteSetUIThemeCommand, CanExecuteSetUIThemeCommand);
            mOpenRecordManagerCommand = new RelayCommand(ExecuteOpenRecordManagerCommand, CanExecuteOpenRecordManagerCommand);

            // Set last so that every view model and command exists when bindings first read the
            // properties above.
            this.DataContext = this;
        }

        /// <summary>
        /// Restores startup state in a fixed order. UseDefaultSecurityLibrary is set before the
        /// cached security-library check and before the password step, because both read it. A load
        /// that faults inside a continuation becomes a notification, and the rest of the restore
        /// still runs.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cache load runs only when caching is on and a cached file exists. The
            // continuation runs on the UI synchronization context, so the notification is added on
            // the UI thread. Awaiting the continuation rather than the load keeps a load fault
            // from throwing here.
            if (mAppCacheManagerViewModel.IsCachingEnabled && mAppCacheManagerViewModel.HasCachedDatabaseFile)
            {
                await mConnectionsViewModel.LoadDatabase(mAppCacheManagerViewModel.CachedDatabaseFile)
                    .ContinueWith((tsk) =>
                    {
                        if (tsk.IsFaulted)
                            mUserNotificationsListViewModel.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Error, "Database Cache Load Error", "Failed to load cached database '" + Path.GetFileName(mAppCacheManagerViewModel.CachedDatabaseFile) + ".'" + "\n" + tsk.Exception.GetBaseException().Message), mUserNotificationsListViewModel.RemoveNotification));
                        else
                            mUserNotificationsListViewModel.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Information, "Database Loaded From Cache", "Successfully loaded cached database '" + Path.GetFileName(mAppCacheManagerViewModel.CachedDatabaseFile) + ".'"), mUserNotificationsListViewModel.RemoveNotification));
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }

            // Must precede the check below, which skips the cached security library whenever the
            // default library is in use.
            mConnectionsViewModel.UseDefaultSecurityLibrary = LECMAuxKnockRTCDC.Properties.Settings.Default.UseDefaultSecurityLibrary;

            if (mAppCacheManagerViewModel.IsCachingEnabled && mAppCacheManagerViewModel.HasCachedSecurityLibraryFile && mConnectionsViewModel.UseDefaultSecurityLibrary == false)
            {
                await mConnectionsViewModel.LoadSecurityLibrary(mAppCacheManagerViewModel.CachedSecurityLibraryFile)
                    .ContinueWith((tsk) =>
                    {
                        if (tsk.IsFaulted)
                            mUserNotificationsListViewModel.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Error, "Security Library Cache Load Error", "Failed to load cached security library '" + Path.GetFileName(mAppCacheManagerViewModel.CachedSecurityLibraryFile) + ".'" + "\n" + tsk.Exception.GetBaseException().Message), mUserNotificationsListViewModel.RemoveNotification));
                        else
                            mUserNotificationsListViewModel.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Information, "Security Library Loaded From Cache", "Successfully loaded cached security library '" + Path.GetFileName(mAppCacheManagerViewModel.CachedSecurityLibraryFile) + ".'"), mUserNotificationsListViewModel.RemoveNotification));
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }

            // Runs only when a device name was saved and the device list exists; if no device has
            // that exact name, the current device stays.
            if (string.IsNullOrEmpty(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedDeviceName) == false && ConnectionsViewModel.Aux.Devices != null)
            {
                if (ConnectionsViewModel.Aux.Devices.FirstOrDefault(x => x.Name.Equals(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedDeviceName)) != null)
                    ConnectionsViewModel.SetDeviceCommand.Execute(ConnectionsViewModel.Aux.Devices.First(x => x.Name.Equals(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedDeviceName)));
            }

            // The channel is set only on an exact match with an available channel; otherwise the
            // current channel is kept.
            if (string.IsNullOrEmpty(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedXCPKvaserChannel) == false)
            {
                foreach (string channel in ConnectionsViewModel.Aux.AvailableChannels)
                {
                    if (channel.Equals(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedXCPKvaserChannel))
                    {
                        ConnectionsViewModel.Aux.Channel = channel;
                        break;
                    }
                }
            }

            ConnectionsViewModel.Aux.InitializeAccess = LECMAuxKnockRTCDC.Properties.Settings.Default.InitializeAccess;

            MotoSim.Core.CAN.CANBaudRate canBaudRate;

            // An empty or unparsable saved value leaves the current baud rate unchanged; closing
            // saves the enum name, which TryParse reads back here.
            if (Enum.TryParse(LECMAuxKnockRTCDC.Properties.Settings.Default.BaudRate, out canBaudRate))
                ConnectionsViewModel.Aux.BaudRate = canBaudRate;

            // Each saved configuration string is offered to each monitor connection, so 2 strings
            // and 3 connections make 6 restore attempts; whether an attempt applies is left to
            // TryRestoreSettingsFromConfigurationString.
            if (LECMAuxKnockRTCDC.Properties.Settings.Default.MonitoredKvaserChannels != null)
            {
                foreach (string configuration in LECMAuxKnockRTCDC.Properties.Settings.Default.MonitoredKvaserChannels)
                {
                    foreach (SharedMemoryRegionCANConnectionViewModel madtConnection in ConnectionsViewModel.Aux.MonitorConnections)
                        madtConnection.TryRestoreSettingsFromConfigurationString(configuration);
                }
            }

            // The password is restored only when a custom security library is used, and a null
            // saved value becomes an empty string.
            if (mConnectionsViewModel.UseDefaultSecurityLibrary == false)
                ConnectionsViewModel.Aux.Connection.SecurityPassword = LECMAuxKnockRTCDC.Properties.Settings.Default.Password != null ? LECMAuxKnockRTCDC.Properties.Settings.Default.Password : string.Empty;

            ConnectionsViewModel.AttemptReconnectOnLoss = LECMAuxKnockRTCDC.Properties.Settings.Default.AttemptReconnectOnLoss;

            ConnectionsViewModel.UseDefaultCommunicationIdentifiers = LECMAuxKnockRTCDC.Properties.Settings.Default.UseDefaultIdentifiers;

            // When an identifier object is null, its saved identifier and extended flag are not
            // applied; closing skips it the same way.
            if (ConnectionsViewModel.CustomCommandIdentifier != null)
            {
                ConnectionsViewModel.CustomCommandIdentifier.IsExtended = LECMAuxKnockRTCDC.Properties.Settings.Default.CustomCommandIdentifierIsExtended;
                ConnectionsViewModel.CustomCommandIdentifier.Identifier = LECMAuxKnockRTCDC.Properties.Settings.Default.CustomCommandIdentifier;
            }

            if (ConnectionsViewModel.CustomResponseIdentifier != null)
            {
                ConnectionsViewModel.CustomResponseIdentifier.IsExtended = LECMAuxKnockRTCDC.Properties.Settings.Default.CustomResponseIdentifierIsExtended;
                ConnectionsViewModel.CustomResponseIdentifier.Identifier = LECMAuxKnockRTCDC.Properties.Settings.Default.CustomResponseIdentifier;
            }

            // Closing writes both capacities back, so these values carry over from one run to the
            // next.
            OverviewViewModel.RTCDCRecorder.Capacity = LECMAuxKnockRTCDC.Properties.Settings.Default.OverviewRecorderCapacity;
            MonitorViewModel.Recorder.Capacity = LECMAuxKnockRTCDC.Properties.Settings.Default.MonitorRecorderCapacity;

            // If no overview user view has the saved name, FirstOrDefault yields null, and that
            // null is what the command receives.
            if (string.IsNullOrEmpty(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedOverviewUserView) == false)
                OverviewViewModel.SetViewCommand.Execute(mAppCacheManagerViewModel.OverviewUserViews.FirstOrDefault(x => x.Name == LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedOverviewUserView));

            if (string.IsNullOrEmpty(LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedMonitorUserView) == false)
            {
                // Looked up once and kept, because the ribbon gallery below needs the same object.
                var selectedMonitorUserView = mAppCacheManagerViewModel.MonitorUserViews.FirstOrDefault(x => x.Name == LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedMonitorUserView);
                MonitorViewModel.SetViewCommand.Execute(selectedMonitorUserView);
                // The gallery selection changes only when a view was found, so it matches the view
                // the monitor was set to.
                if (selectedMonitorUserView != null)
                    MonitorSetViewRibbonGallery.SelectedItem = selectedMonitorUserView;
            }
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Disconnects before anything is cached or saved. If any step in this block
                // throws, the catch below replaces all settings.
                mConnectionsViewModel.Aux.Connection.Disconnect();

                if (mAppCacheManagerViewModel.IsCachingEnabled)
                {
                    // The database is cached under its path with the extension changed, so ecu.a2l
                    // is cached as ecu.a2ls; the cache command's CanExecute must accept that path
                    // before Execute runs.
                    if (ConnectionsViewModel.Database != null && mAppCacheManagerViewModel.CacheDatabaseCommand.CanExecute(Path.ChangeExtension(ConnectionsViewModel.Database.FilePath, ".a2ls")))
                        mAppCacheManagerViewModel.CacheDatabaseCommand.Execute(Path.ChangeExtension(ConnectionsViewModel.Database.FilePath, ".a2ls"));

                    // The security library is cached under its own path, gated by the same
                    // CanExecute check.
                    if (ConnectionsViewModel.SecurityLibrary != null && mAppCacheManagerViewModel.CacheSecurityLibraryCommand.CanExecute(ConnectionsViewModel.SecurityLibrary.FilePath))
                        mAppCacheManagerViewModel.CacheSecurityLibraryCommand.Execute(ConnectionsViewModel.SecurityLibrary.FilePath);
                }

                // Each value restored in OnLoaded is written back here so the next start reapplies
                // it.
                LECMAuxKnockRTCDC.Properties.Settings.Default.IsCachingEnabled = mAppCacheManagerViewModel.IsCachingEnabled;
                LECMAuxKnockRTCDC.Properties.Settings.Default.UseDefaultSecurityLibrary = mConnectionsViewModel.UseDefaultSecurityLibrary;
                LECMAuxKnockRTCDC.Properties.Settings.Default.Password = ConnectionsViewModel.Aux.Connection.SecurityPassword;
                // With no device selected, null is saved, and OnLoaded's empty-name check then
                // skips the device step.
                LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedDeviceName = (mConnectionsViewModel.Aux.Device != null) ? mConnectionsViewModel.Aux.Device.Name : null;
                LECMAuxKnockRTCDC.Properties.Settings.Default.UseDefaultIdentifiers = ConnectionsViewModel.UseDefaultCommunicationIdentifiers;
                LECMAuxKnockRTCDC.Properties.Settings.Default.AttemptReconnectOnLoss = ConnectionsViewModel.AttemptReconnectOnLoss;

                if (ConnectionsViewModel.CustomCommandIdentifier != null)
                {
                    LECMAuxKnockRTCDC.Properties.Settings.Default.CustomCommandIdentifier = ConnectionsViewModel.CustomCommandIdentifier.Identifier;
                    LECMAuxKnockRTCDC.Properties.Settings.Default.CustomCommandIdentifierIsExtended = ConnectionsViewModel.CustomCommandIdentifier.IsExtended;
                }

                if (ConnectionsViewModel.CustomResponseIdentifier != null)
                {
                    LECMAuxKnockRTCDC.Properties.Settings.Default.CustomResponseIdentifier = ConnectionsViewModel.CustomResponseIdentifier.Identifier;
                    LECMAuxKnockRTCDC.Properties.Settings.Default.CustomResponseIdentifierIsExtended = ConnectionsViewModel.CustomResponseIdentifier.IsExtended;
                }

                LECMAuxKnockRTCDC.Properties.Settings.Default.OverviewRecorderCapacity = OverviewViewModel.RTCDCRecorder.Capacity;
                LECMAuxKnockRTCDC.Properties.Settings.Default.MonitorRecorderCapacity = MonitorViewModel.Recorder.Capacity;

                LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedXCPKvaserChannel = mConnectionsViewModel.Aux.Channel;
                LECMAuxKnockRTCDC.Properties.Settings.Default.InitializeAccess = mConnectionsViewModel.Aux.InitializeAccess;
                // Saved as the enum's name so that Enum.TryParse in OnLoaded can read it back.
                LECMAuxKnockRTCDC.Properties.Settings.Default.BaudRate = mConnectionsViewModel.Aux.BaudRate.ToString();

                // A new collection replaces the old one, so only the monitor connections present
                // now are saved, one string each.
                LECMAuxKnockRTCDC.Properties.Settings.Default.MonitoredKvaserChannels = new StringCollection();
                foreach (SharedMemoryRegionCANConnectionViewModel madtConnection in ConnectionsViewModel.Aux.MonitorConnections)
                    LECMAuxKnockRTCDC.Properties.Settings.Default.MonitoredKvaserChannels.Add(madtConnection.SaveConfigurationsToString());

                // Only the names are stored; OnLoaded looks the views up by name in the cache
                // manager's view lists.
                LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedOverviewUserView = OverviewViewModel.GetLastSelectedUserViewName();
                LECMAuxKnockRTCDC.Properties.Settings.Default.SelectedMonitorUserView = MonitorViewModel.GetLastSelectedUserViewName();

                // Save runs only after every value above has been set.
                LECMAuxKnockRTCDC.Properties.Settings.Default.Save();
            }
            catch
            {
                // Any exception above resets all settings to their defaults and turns caching off
                // before saving, so the next start reloads no cached files.
                LECMAuxKnockRTCDC.Properties.Settings.Default.Reset();
                LECMAuxKnockRTCDC.Properties.Settings.Default.IsCachingEnabled = false;
                LECMAuxKnockRTCDC.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Passes the A2L filter, the database loader and the labels for its error notification to
        /// LoadChosenFile.
        /// </summary>
        private async void OnLoadDatabaseClick(object sender, RoutedEventArgs e)
        {
            await LoadChosenFile("A2L Database (*.a2l)|*.a2l", mConnectionsViewModel.LoadDatabase, "Database Load Error", "database");
        }

        private async void OnLoadSecurityLibraryClick(object sender, RoutedEventArgs e)
        {
            // Same path as the database handler, but with the DLL filter and the security-library
            // loader.
            await LoadChosenFile("Security Library (*.dll)|*.dll", mConnectionsViewModel.LoadSecurityLibrary, "Security Library Load Error", "security library");
        }

        /// <summary>
        /// Loads the file the user chooses; a failure is reported as an error notification, as OnLoaded reports a
        /// cached file that fails.
        /// </summary>
        private async Task LoadChosenFile(string filter, Func<string, Task> load, string header, string fileKind)
        {
            OpenFileDialog dialog = new OpenFileDialog() { Filter = filter };
            // ShowDialog returns true only when the user accepts a file; a cancelled or closed
            // dialog returns without loading anything.
            if (dialog.ShowDialog(this) != true)
                return;

            // Only a fault is reported, as an error notification on the UI thread; a successful
            // load adds no notification, unlike the cache loads in OnLoaded.
            await load(dialog.FileName)
                .ContinueWith((tsk) =>
                {
                    if (tsk.IsFaulted)
                        mUserNotificationsListViewModel.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Error, header, "Failed to load " + fileKind + " '" + Path.GetFileName(dialog.FileName) + ".'" + "\n" + tsk.Exception.GetBaseException().Message), mUserNotificationsListViewModel.RemoveNotification));
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private bool CanExecuteExit(object parameter)
        {
            return true;
        }

        private void ExecuteExit(object parameter)
        {
            // Closing the window this way raises the same Closing event as closing it from the
            // title bar.
            Close();
        }

        private bool CanExecuteSwitchToHomeViewCommand(object parameter)
        {
            return true;
        }

        private void ExecuteSwitchToHomeViewCommand(object parameter)
        {
            // Selecting index 0 switches the ribbon back to its first tab.
            MainRibbon.SelectedIndex = 0;
        }

        private bool CanExecuteSetUIThemeCommand(object parameter)
        {
            // Returns false for anything that is not an AppTheme, so Execute's cast holds whenever
            // callers check CanExecute first.
            return (parameter is AppTheme);
        }

        /// <summary>
        /// Casts the current application to App and leaves the theme change itself to
        /// App.ChangeTheme.
        /// </summary>
        private void ExecuteSetUIThemeCommand(object parameter)
        {
            ((App)(Application.Current)).ChangeTheme((AppTheme)parameter);
        }
        
        /// <summary>
        /// Unlike the RelayCommand handlers, help uses routed-command handlers; help availability
        /// decides whether the command is enabled.
        /// </summary>
        private void CanExecuteHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Help.HelpProvider.HelpIsAvailable;
        }

        private void ExecuteHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // Availability is checked again at execute time, so nothing opens when help is
            // unavailable.
            if(Help.HelpProvider.HelpIsAvailable)
                Help.HelpProvider.OpenHelp();
        }

        private bool CanExecuteOpenRecordManagerCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Opens the record manager, or focuses it when it is already open.
        /// </summary>
        private void ExecuteOpenRecordManagerCommand(object parameter)
        {
            // An open window is activated instead of being duplicated.
            if (mRecordManagerView != null)
            {
                mRecordManagerView.Activate();
                return;
            }

            //Initialize the manager view
            string settingsFile = Path.Combine(mAppCacheManagerViewModel.AppCacheDirectory, "RecordManagerSettings.xml");

            // The record manager gets the Aux model and three recorders: the overview RTCDC and
            // knock recorders and the monitor recorder. Two of these are the same objects whose
            // capacities OnLoaded sets.
            mRecordManagerView = new RecordManagerWindowView(new RecordManagerWindowViewModel(new BelvoRo.Core.Models.RecordManager(
                mConnectionsViewModel.Aux.Model, mOverviewViewModel.RTCDCRecorder, mOverviewViewModel.KnockRecorder, mMonitorViewModel.Recorder)))
            {
                // Setting the owner lets CenterOwner center the new window over this one.
                Owner = this,
                ShowActivated = true,
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // On close, the manager's settings are saved to the captured file path and the field
            // is cleared, so the next command builds a new window.
            mRecordManagerView.Closed += delegate(object s, EventArgs e)
            {
                (mRecordManagerView.DataContext as RecordManagerWindowViewModel).Manager.GetSettings().Save(settingsFile);
                mRecordManagerView = null;
            };

            // Settings are restored only when the file exists, so on the first open nothing is
            // restored; this happens before Show, so the window first appears with the restored
            // state.
            if (File.Exists(settingsFile))
                (mRecordManagerView.DataContext as RecordManagerWindowViewModel).Manager.Restore(new MotoSim.Common.Settings.UserSettings(settingsFile));

            // Show is modeless, so the main window stays usable while the record manager is open.
            mRecordManagerView.Show();
        }
      
    }
}
