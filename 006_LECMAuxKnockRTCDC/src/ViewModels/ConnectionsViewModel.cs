using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using BelvoRo.Core.Enumerations;
using BelvoRo.Core.Models;
using BelvoRo.Core.Resources;
using BelvoRo.Core.ViewModels;
using MotoSim.Common.Commands;
using MotoSim.Core.CAN;
using MotoSim.Core.XCP;
using MotoSim.Protocols.Xcp;

namespace LECMAuxKnockRTCDC.ViewModels
{
    /// <summary>
    /// Owns the one LECM Aux connection that every other view model shares, and what it connects
    /// with: the A2L database, the security library, the device and the CAN identifiers.
    /// </summary>
    public sealed class ConnectionsViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        private static readonly TimeSpan ReconnectInterval = TimeSpan.FromSeconds(1);

        private UserNotificationListViewModel mNotifications;
        private AppCacheManagerViewModel mAppCacheManager;
        private AppOverlayManagerViewModel mOverlayManager;
        private LECMAuxCANConnectionViewModel mAux;
        private LECMConnectionState mAuxState;
        private bool mUseDefaultSecurityLibrary;
        private bool mAttemptReconnectOnLoss;

        private ICommand mSetDeviceCommand;
        #endregion Private Variables

        #region Commands
        /// <summary>
        /// Selects the device instance (an ASAPDeviceInstanceViewModel of the database) to connect to.
        /// </summary>
        public ICommand SetDeviceCommand => mSetDeviceCommand;
        #endregion Commands

        #region Accessors
        public LECMAuxCANConnectionViewModel Aux => mAux;

        public ASAPDatabaseViewModel Database => mAux.Database;

        public XCPSecurityLibraryViewModel SecurityLibrary => mAux.SecurityLibrary;

        /// <summary>
        /// True: the default security library that BelvoRo.Core embeds is used. When the program
        /// has none, no library is set, so an access that needs one fails.
        /// </summary>
        public bool UseDefaultSecurityLibrary
        {
            get
            {
                return mUseDefaultSecurityLibrary;
            }

            set
            {
                if (mUseDefaultSecurityLibrary == value)
                    return;

                mUseDefaultSecurityLibrary = value;
                mAux.SecurityLibrary = value ? GetDefaultSecurityLibrary() : null;
                UpdateProperty(nameof(UseDefaultSecurityLibrary));
            }
        }

        /// <summary>
        /// True: when an Online connection is lost, it is connected again until that succeeds or
        /// the user (or the timeout) cancels.
        /// </summary>
        public bool AttemptReconnectOnLoss
        {
            get { return mAttemptReconnectOnLoss; }
            set { mAttemptReconnectOnLoss = value; UpdateProperty(nameof(AttemptReconnectOnLoss)); }
        }

        /// <summary>
        /// True: the XCP master uses the identifiers of the database; false: the custom ones.
        /// </summary>
        public bool UseDefaultCommunicationIdentifiers
        {
            get { return mAux.Connection.CANConfigurations.UseDefaultIdentifiers; }
            set { mAux.Connection.CANConfigurations.UseDefaultIdentifiers = value; UpdateProperty(nameof(UseDefaultCommunicationIdentifiers)); }
        }

        public CANIdentifier CustomCommandIdentifier => mAux.Connection.CANConfigurations.CommandIdentifier;

        public CANIdentifier CustomResponseIdentifier => mAux.Connection.CANConfigurations.ResponseIdentifier;
        #endregion Accessors

        #region Constructors
        public ConnectionsViewModel(UserNotificationListViewModel notifications, AppCacheManagerViewModel appCacheManager, AppOverlayManagerViewModel overlayManager)
        {
            mNotifications = notifications;
            mAppCacheManager = appCacheManager;
            mOverlayManager = overlayManager;

            mAux = new LECMAuxCANConnectionViewModel();
            mAuxState = mAux.State;
            mAux.StateChanged += OnAuxStateChanged;

            mSetDeviceCommand = new RelayCommand(ExecuteSetDevice, CanExecuteSetDevice);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Reads the A2L database while the loading overlay shows its progress, then sets it on the
        /// connection. A file that can't be read faults the task.
        /// </summary>
        public async Task LoadDatabase(string path)
        {
            XCPDatabaseLoadingViewModel loadingViewModel = new XCPDatabaseLoadingViewModel(Path.GetFileName(path));
            mOverlayManager.ApplyOverlay(loadingViewModel);
            try
            {
                mAux.Database = await ASAPDatabaseViewModel.LoadAsync(path, loadingViewModel.ProgressReporter, loadingViewModel.CancellationToken);
            }
            finally
            {
                mOverlayManager.ClearOverlay();
            }
        }

        /// <summary>
        /// Loads the security library file and sets it on the connection.
        /// </summary>
        public async Task LoadSecurityLibrary(string path)
        {
            XCPSecurityDll securityDll = await Task.Run(() => new XCPSecurityDll(new FileInfo(path)));
            mAux.SecurityLibrary = new XCPSecurityLibraryViewModel(securityDll);
        }
        #endregion Public Methods

        #region Command Methods
        private bool CanExecuteSetDevice(object parameter)
        {
            return parameter is ASAPDeviceInstanceViewModel;
        }

        private void ExecuteSetDevice(object parameter)
        {
            mAux.Device = (ASAPDeviceInstanceViewModel)parameter;
        }
        #endregion Command Methods

        #region EventHandlers
        /// <summary>
        /// A connection that goes from Online to Offline while the master reports a connection
        /// error was lost, not disconnected.
        /// </summary>
        private void OnAuxStateChanged(object sender, EventArgs e)
        {
            bool wasOnline = mAuxState == LECMConnectionState.Online;
            mAuxState = mAux.State;

            if (wasOnline && mAuxState == LECMConnectionState.Offline && mAttemptReconnectOnLoss && mAux.Connection.ConnectionState == XCPMasterConnectionState.ConnectionError)
                ReconnectOnLoss();
        }
        #endregion EventHandlers

        #region Private Methods
        /// <summary>
        /// Shows the reconnection overlay and connects again every second until the master is
        /// connected or the overlay is cancelled; a cancelled reconnection is reported.
        /// </summary>
        private async void ReconnectOnLoss()
        {
            bool cancelled = false;
            mOverlayManager.ApplyOverlay(new AttemptingReconnectionOnLossViewModel(() => cancelled = true));

            while (!cancelled && !mAux.Connection.IsConnected)
            {
                await Task.Delay(ReconnectInterval);
                if (cancelled)
                    break;

                // The lost connection is closed first: Connect needs a master that is not connected.
                mAux.Connection.Disconnect();
                if (mAux.ConnectCommand.CanExecute(null))
                    mAux.ConnectCommand.Execute(null);
            }

            mOverlayManager.ClearOverlay();
            if (cancelled)
                mNotifications.AddNotification(new UserNotificationViewModel(new UserNotificationModel(UserNotificationType.Error, "Connection Lost", "The connection to the LECM Aux was lost and was not reconnected."), mNotifications.RemoveNotification));
        }

        /// <summary>
        /// The embedded default library, written to a file for loading; null when the program has
        /// none.
        /// </summary>
        private XCPSecurityLibraryViewModel GetDefaultSecurityLibrary()
        {
            using (Stream stream = LECMAuxResourceManager.GetResourceStream(ResourceItems.DefaultXCPSecurityLibrary))
            {
                if (stream == null)
                    return null;

                string file = Path.Combine(mAppCacheManager.AppCacheDirectory, "LECMAux_XCP_Security_1_Default.dll");
                using (FileStream fileStream = File.Create(file))
                    stream.CopyTo(fileStream);

                return new XCPSecurityLibraryViewModel(new XCPSecurityDll(new FileInfo(file)));
            }
        }
        #endregion Private Methods

        #region INotifyPropertyChanged
        /// <summary>
        /// Raised for the settings MainWindow restores after its Home tab has read them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
}
