/*
 * Coordinates one XCP-over-CAN connection. A privately created model owns the XCP master and the
 * data interface view models; this class exposes them, builds a device list from an ASAP database,
 * and offers connect, disconnect, reset and monitoring commands. When the master reports a
 * connection, ValidateDataInterfaces validates the interfaces one after another and moves State
 * from Initializing to Online; when it is not connected, the interfaces are reset and State
 * becomes Offline. State changes are posted to the SynchronizationContext captured at
 * construction, so the object needs a current context when it is created, or those Post calls
 * throw NullReferenceException. Model property changes are forwarded as this object's own
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

using MotoSim.Common.Commands;
using MotoSim.Core.CAN;
using MotoSim.Core.XCP;
using MotoSim.Core.XCP.CAN;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Protocols.Xcp;

using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxCANConnectionViewModel : INotifyPropertyChanged
    {
        #region Events
        public event EventHandler<EventArgs> DataInterfaceChanged;
        public event EventHandler<EventArgs> StateChanged;
        #endregion Events

        #region Private Variables
        private LECMAuxCANConnectionModel mModel;
        private ASAPDatabaseViewModel mDatabase;
        private XCPSecurityLibraryViewModel mSecurityLibrary;
        private ObservableCollection<ASAPDeviceInstanceViewModel> mDevices;
        private string mChannel;
        private bool mInitializeAccess;
        private ECUSystemMetricsViewModel mECUSystemMetrics;
        private LECMAuxDataInterfaceListViewModel mDataInterfaceListViewModel;
        /// <summary>
        /// Replaced on each validation pass that finds the master connected; the previous source is
        /// cancelled first, so a pass still in progress is given a cancelled token.
        /// </summary>
        private CancellationTokenSource mCancelTokenSource;

        private LECMConnectionState mState;
        /// <summary>
        /// Captured once in the constructor; every State change made from the XCP event handlers or
        /// the validation pass goes through this context.
        /// </summary>
        private SynchronizationContext mUIContext;

        private ICommand mConnectCommand;
        private ICommand mDisconnectCommand;
        private ICommand mResetConnectionCommand;
        private ICommand mSetMonitoringStateCommand;
        #endregion Private Variables

        #region Commands
        public ICommand ConnectCommand => mConnectCommand;

        public ICommand DisconnectCommand => mDisconnectCommand;

        public ICommand ResetConnectionCommand => mResetConnectionCommand;

        public ICommand SetMonitoringStateCommand => mSetMonitoringStateCommand;
        #endregion Commands

        #region Accessors
        public LECMConnectionState State
        {
            get
            {
                return (mState);
            }

            // Assigns and notifies even when the value is unchanged, raising StateChanged before
            // PropertyChanged, so listeners run on every assignment.
            private set
            {
                mState = value;

                StateChanged?.Invoke(this, EventArgs.Empty);
                UpdateProperty("State");
            }
        }

        public LECMAuxCANConnectionModel Model => mModel;

        public IXCPMaster Connection => mModel.XCPMaster;

        public LECMAuxRTCDCDataInterfaceViewModel RTCDCDataInterface => mModel.RTCDCDataInterface;

        public LECMAuxRTCDCDemoDataInterfaceViewModel RTCDCDemoDataInterface => mModel.RTCDCDemoDataInterface;

        public LECMAuxKnockDataInterfaceViewModel KnockDataInterface => mModel.KnockDataInterface;

        public LECMAuxKnockReferenceDataInterfaceViewModel KnockReferenceDataInterface => mModel.KnockReferenceDataInterface;

        public LECMAuxEncoderDataInterfaceViewModel EncoderDataInterface => mModel.EncoderDataInterface;

        public LECMAuxOSDataInterfaceViewModel OSDataInterface => mModel.OSDataInterface;

        public LECMAuxEngineConfigurationDataInterfaceViewModel EngineConfigurationDataInterface => mModel.EngineConfigurationDataInterface;

        public LECMAuxKnockConfigurationDataInterfaceViewModel KnockConfigurationDataInterface => mModel.KnockConfigurationDataInterface;

        public ASAPDatabaseViewModel Database
        {
            get
            {
                return mDatabase;
            }

            // Rebuilds the device list from the Master instances of every device in the database,
            // then selects the first one, which writes through to the model's device. For example,
            // two devices that each have one Master instance and one other instance give two
            // entries, and Device becomes the first device's Master instance. A null database, or
            // one with no Master instances, leaves the list empty and sets Device to null.
            set
            {
                mDatabase = value;

                mDevices.Clear();
                if (mDatabase != null)
                {
                    foreach (var device in mDatabase.Devices)
                    {
                        foreach (var instance in device.Instances)
                        {
                            if (instance.InstanceType == XCPInstanceType.Master)
                            {
                                mDevices.Add(instance);
                            }
                        }
                    }
                }

                Device = mDevices.FirstOrDefault();
                UpdateProperty("Database");
            }
        }

        public XCPSecurityLibraryViewModel SecurityLibrary
        {
            get
            {
                return mSecurityLibrary;
            }

            // The library's DLL is pushed onto the XCP master as soon as this is set, and null
            // clears it, so the master always holds the library chosen last.
            set
            {
                mSecurityLibrary = value;
                if (mSecurityLibrary == null)
                {
                    Connection.SecurityDll = null;
                }
                else
                {
                    Connection.SecurityDll = mSecurityLibrary.SecurityDll;
                }

                UpdateProperty("SecurityLibrary");
            }
        }

        public ECUSystemMetricsViewModel ECUSystemMetrics => mECUSystemMetrics;

        public LECMAuxDataInterfaceListViewModel DataInterfaceListViewModel => mDataInterfaceListViewModel;

        public IEnumerable<ASAPDeviceInstanceViewModel> Devices => mDevices;

        /// <summary>
        /// The selection lives in the model, not in this class, so the model keeps the device that
        /// connections are made against.
        /// </summary>
        public ASAPDeviceInstanceViewModel Device
        {
            get
            {
                return mModel.Device;
            }

            set
            {
                mModel.Device = value;
                UpdateProperty("Device");
            }
        }

        /// <summary>
        /// Read straight from the master's CAN configuration, which is why a CANConfigurations
        /// change in the model re-raises this name.
        /// </summary>
        public IEnumerable<string> AvailableChannels => mModel.XCPMaster.CANConfigurations.AvailableChannels;

        public string Channel
        {
            get
            {
                return mChannel;
            }

            set
            {
                mChannel = value;
                UpdateProperty("Channel");
            }
        }

        public bool InitializeAccess
        {
            get
            {
                return mInitializeAccess;
            }

            set
            {
                mInitializeAccess = value;
                UpdateProperty("InitializeAccess");
            }
        }

        /// <summary>
        /// Stored in the master's CAN configuration; ExecuteConnect reads it back and turns it into
        /// a number in kbps.
        /// </summary>
        public CANBaudRate BaudRate
        {
            get
            {
                return mModel.XCPMaster.CANConfigurations.BaudRate;
            }

            set
            {
                mModel.XCPMaster.CANConfigurations.BaudRate = value;
                UpdateProperty("BaudRate");
            }
        }

        public IEnumerable<RTCDCCylinderCyclicRegionDataInterface> RTCDCCylinderCyclicDataInterfaces => mModel.RTCDCCylinderCyclicDataInterfaces;

        public IEnumerable<KnockCylinderIntensityRegionDataInterface> KnockRatioDataInterfaces => mModel.KnockRatioDataInterfaces;

        public IEnumerable<SharedMemoryRegionCANConnectionViewModel> MonitorConnections => mModel.MonitorConnections;

        public IEnumerable<SharedMemoryRegionDataInterfaceListViewModel> SharedMemoryRegionDataInterfaceListViewModels => mModel.SharedMemoryRegionDataInterfaceListViewModels;

        #endregion Accessors

        #region Constructors
        /// <summary>
        /// Order matters here: the model must exist before any getter runs, because the getters
        /// dereference mModel. Channel is set through its property, which raises PropertyChanged
        /// before anyone can have subscribed, and takes the first available channel or null when
        /// there are none.
        /// </summary>
        public LECMAuxCANConnectionViewModel()
        {
            mDatabase = null;
            mUIContext = SynchronizationContext.Current;
            mState = LECMConnectionState.Offline;
            mDevices = new ObservableCollection<ASAPDeviceInstanceViewModel>();
            mModel = new LECMAuxCANConnectionModel();
            mModel.InterfaceChanged += OnModelDataInterfaceChanged;
            mModel.PropertyChanged += OnModelPropertyChanged;

            mModel.XCPMaster.Connected += OnXCPMasterConnected;
            mModel.XCPMaster.Disconnected += OnXCPMasterDisconnected;

            Channel = AvailableChannels.FirstOrDefault();
            mInitializeAccess = true;

            // The list view model is built after the model and the metrics exist, because its
            // constructor calls GetAllDataInterfaces, which invokes every public getter on this
            // object. The commands are still null at that point, and null values are skipped.
            mECUSystemMetrics = new ECUSystemMetricsViewModel();
            mDataInterfaceListViewModel = new LECMAuxDataInterfaceListViewModel(this);

            mConnectCommand = new RelayCommand(ExecuteConnect, CanExecuteConnect);
            mDisconnectCommand = new RelayCommand(ExecuteDisconnect, CanExecuteDisconnect);
            mResetConnectionCommand = new RelayCommand(ExecuteResetConnection, CanExecuteResetConnection);
            mSetMonitoringStateCommand = new RelayCommand(ExecuteSetMonitoringStateCommand, CanExecuteSetMonitoringStateCommand);
        }
        #endregion Constructors

        #region EventHandlers
        /// <summary>
        /// ValidateDataInterfaces is async void, so this handler returns at its first await, and
        /// the state changes that follow arrive later through the UI context.
        /// </summary>
        private void OnXCPMasterConnected(object sender, XCPConnectionEventArgs e)
        {
            ValidateDataInterfaces();
        }

        /// <summary>
        /// The metrics are reset on whatever thread raised the event, while State is marshalled to
        /// the UI context.
        /// </summary>
        private void OnXCPMasterDisconnected(object sender, XCPConnectionEventArgs e)
        {
            mECUSystemMetrics.Reset();

            mUIContext.Post(x =>
            {
                ((LECMAuxCANConnectionViewModel)x).State = LECMConnectionState.Offline;
            }, this);
        }

        /// <summary>
        /// Every model property name is forwarded unchanged, together with Model and Connection. A
        /// CANConfigurations change also refreshes BaudRate and AvailableChannels, both read from
        /// that configuration, and Device.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperty(e.PropertyName);
            UpdateProperty("Model");
            UpdateProperty("Connection");
            if (e.PropertyName == "CANConfigurations")
            {
                UpdateProperty("BaudRate");
                UpdateProperty("Device");
                UpdateProperty("AvailableChannels");
            }
        }

        private void OnModelDataInterfaceChanged(object sender, EventArgs e)
        {
            DataInterfaceChanged?.Invoke(this, e);
        }

        #endregion EventHandlers

        #region Command Methods

        /// <summary>
        /// Connecting needs a selected device, a non-empty channel and a master in the NotConnected
        /// state, so this returns false while the master is in any other state.
        /// </summary>
        private bool CanExecuteConnect(object parameter)
        {
            return (Device != null && mModel.XCPMaster.ConnectionState == XCPMasterConnectionState.NotConnected && !string.IsNullOrEmpty(Channel));
        }

        /// <summary>
        /// Turns the baud rate enum into kbps for the master. For example, Rate500Kbps gives 500
        /// and Rate1Mbps gives 1000; any value not listed in the switch keeps the 250 default.
        /// </summary>
        private void ExecuteConnect(object parameter)
        {
            int baudRate = 250;
            switch (BaudRate)
            {
                case CANBaudRate.Rate125Kbps:
                    {
                        baudRate = 125;
                        break;
                    }
                case CANBaudRate.Rate500Kbps:
                    {
                        baudRate = 500;
                        break;
                    }
                case CANBaudRate.Rate1Mbps:
                    {
                        baudRate = 1000;
                        break;
                    }
            }
            mModel.XCPMaster.Connect(Channel, baudRate, InitializeAccess);
        }

        /// <summary>
        /// Always true, so disconnect is offered whatever the connection state.
        /// </summary>
        private bool CanExecuteDisconnect(object parameter)
        {
            return (true);
        }

        /// <summary>
        /// Validation runs straight after the disconnect, so if the master then reports that it is
        /// not connected, the data interfaces are reset and Offline is posted.
        /// </summary>
        private void ExecuteDisconnect(object parameter)
        {
            mModel.XCPMaster.Disconnect();
            ValidateDataInterfaces();
        }

        private bool CanExecuteResetConnection(object parameter)
        {
            return (Device != null && mModel.XCPMaster.ConnectionState == XCPMasterConnectionState.Connected && !string.IsNullOrEmpty(Channel));
        }

        /// <summary>
        /// Disconnects through the public command, then reconnects only if CanExecuteConnect
        /// passes. If the master does not report NotConnected right after the disconnect, no
        /// reconnect is attempted.
        /// </summary>
        private void ExecuteResetConnection(object parameter)
        {
            DisconnectCommand.Execute(parameter);
            if (CanExecuteConnect(parameter) == true)
            {
                ExecuteConnect(parameter);
            }
        }

        /// <summary>
        /// The parameter must be a boxed bool, which CanExecuteSetMonitoringStateCommand checks;
        /// otherwise the cast throws InvalidCastException. Status and errors on every shared-memory
        /// list are cleared first. Then only the connections whose state differs from the request
        /// are touched: turning monitoring on connects the enabled ones, and a disabled one takes
        /// the else branch and is sent Disconnect, which keeps it off.
        /// </summary>
        private void ExecuteSetMonitoringStateCommand(object parameter)
        {
            bool state = (bool)parameter;

            foreach (var sharedMemoryRegionDataInterfaceListViewModel in SharedMemoryRegionDataInterfaceListViewModels)
            {
                sharedMemoryRegionDataInterfaceListViewModel.ResetStatusAndError();
            }

            foreach (SharedMemoryRegionCANConnectionViewModel connection in MonitorConnections)
            {
                if (connection.Connection.IsConnected != state)
                {
                    if ((state == true) && (connection.IsEnabled == true))
                    {
                        connection.Connection.Connect();
                    }
                    else
                    {
                        connection.Connection.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Enabled only when the parameter is a bool, so a null or missing parameter disables the
        /// command.
        /// </summary>
        private bool CanExecuteSetMonitoringStateCommand(object parameter)
        {
            return (parameter is bool);
        }
        #endregion Command Methods

        #region ValidationMethod
        /// <summary>
        /// Callers cannot await this method, because it is async void. Cancelling the previous
        /// source first stops any earlier pass from running alongside this one through its token.
        /// </summary>
        private async void ValidateDataInterfaces()
        {
            mCancelTokenSource?.Cancel();

            if (mModel.XCPMaster.IsConnected == false)
            {
                // When the master is not connected, each data interface's ResetDataCommand runs
                // here, so stale values are cleared before Offline is posted.
                mModel.OSDataInterface.ResetDataCommand.Execute(null);
                mModel.EngineConfigurationDataInterface.ResetDataCommand.Execute(null);
                mModel.EncoderDataInterface.ResetDataCommand.Execute(null);
                mModel.KnockDataInterface.ResetDataCommand.Execute(null);
                mModel.KnockReferenceDataInterface.ResetDataCommand.Execute(null);
                mModel.RTCDCDataInterface.ResetDataCommand.Execute(null);
                mModel.RTCDCDemoDataInterface.ResetDataCommand.Execute(null);
                mModel.KnockConfigurationDataInterface.ResetDataCommand.Execute(null);

                mUIContext.Post(x =>
                {
                    ((LECMAuxCANConnectionViewModel)x).State = LECMConnectionState.Offline;
                }, this);
            }
            else
            {
                // A fresh source is created for this pass and its token is shared by all eight
                // validations below; cancellation reaches them only through this token.
                mCancelTokenSource = new CancellationTokenSource();
                CancellationToken token = mCancelTokenSource.Token;

                mUIContext.Post(x =>
                {
                    ((LECMAuxCANConnectionViewModel)x).State = LECMConnectionState.Initializing;
                }, this);

                // The validations run one at a time in this fixed order. If one of the awaited
                // calls throws, the method exits and Online is never posted.
                await OSDataInterface.ValidateDataInterface(token);
                await EngineConfigurationDataInterface.ValidateDataInterface(token);
                await EncoderDataInterface.ValidateDataInterface(token);
                await RTCDCDataInterface.ValidateDataInterface(token);
                await RTCDCDemoDataInterface.ValidateDataInterface(token);
                await KnockDataInterface.ValidateDataInterface(token);
                await KnockReferenceDataInterface.ValidateDataInterface(token);
                await KnockConfigurationDataInterface.ValidateDataInterface(token);

                // Online is posted only after all eight validations have completed.
                mUIContext.Post(x =>
                {
                    ((LECMAuxCANConnectionViewModel)x).State = LECMConnectionState.Online;
                }, this);
            }
        }
        #endregion Validation Methods

        #region Public Methods
        /// <summary>
        /// Uses reflection to call every public getter of the runtime type and keep the results
        /// that are LECMDataInterfaceViewModel instances. A null value fails the type test and is
        /// skipped, and each match is read twice. The order follows Type.GetProperties, which .NET
        /// does not guarantee.
        /// </summary>
        public IEnumerable<LECMDataInterfaceViewModel> GetAllDataInterfaces()
        {
            List<LECMDataInterfaceViewModel> allInterfaces = new List<LECMDataInterfaceViewModel>();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                if (property.GetValue(this) is LECMDataInterfaceViewModel)
                {
                    allInterfaces.Add((LECMDataInterfaceViewModel)property.GetValue(this));
                }
            }

            return (allInterfaces);
        }
        #endregion Public Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this object as the sender; when no handler is attached the
        /// call does nothing.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
