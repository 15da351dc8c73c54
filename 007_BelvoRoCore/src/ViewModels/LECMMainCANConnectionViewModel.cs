#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using BelvoRo.Core.Models;
using MotoSim.Common.Commands;
using MotoSim.Core;
using MotoSim.Core.CAN;
using MotoSim.Core.XCP;
using MotoSim.Core.XCP.CAN;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Protocols.Xcp;

#endregion

namespace BelvoRo.Core.ViewModels
{
  /// <summary>
  /// View model for one CAN calibration link. State moves Offline to Initializing to Online and
  /// back, and every State change is posted to the UI context captured at construction.
  /// </summary>
  public sealed class LECMMainCANConnectionViewModel : INotifyPropertyChanged
  {

    #region Member Variables

    private LECMMainCANConnection mModel;

    private ASAPDatabaseViewModel mDatabase;
    private XCPSecurityLibraryViewModel mSecurityLibrary;
    private ObservableCollection<ASAPDeviceInstanceViewModel> mDevices;

    private string mChannel;
    private bool mInitializeAccess;

    private LECMMainDataInterfaceListViewModel mDataInterfaceListViewModel;

    private CancellationTokenSource mCancelTokenSource;

    private LECMConnectionState mState;

    private readonly SynchronizationContext mUIContext;

    private ObservableCollection<GenericDatalogInterfaceListViewModel> mDatalogInterfaceListViewModels;

    #endregion

    #region Public Events

    /// <summary>
    /// Occurs when a secondary data interface is changed.
    /// </summary>
    public event EventHandler<EventArgs> DataInterfaceChanged;

    /// <summary>
    /// Occurs when the <see cref="State"/> is changed.
    /// </summary>
    public event EventHandler<EventArgs> StateChanged;

    #endregion

    #region Private Commands

    private ICommand mConnectCommand;
    /// <summary>
    /// Gets the command used to connect to a listener.
    /// </summary>
    public ICommand ConnectCommand
    {
      get { return mConnectCommand; }
    }

    private ICommand mDisconnectCommand;
    /// <summary>
    /// Gets the command used to disconnect from a listener.
    /// </summary>
    public ICommand DisconnectCommand
    {
      get { return mDisconnectCommand; }
    }

    private ICommand mResetConnectionCommand;
    /// <summary>
    /// Gets the command used to reset a connection.
    /// </summary>
    public ICommand ResetConnectionCommand
    {
      get { return mResetConnectionCommand; }
    }

    #endregion

    #region Public Constructor(s)
    
    /// <summary>
    /// Initializes a new instance of the <see cref="LECMMainCANConnectionViewModel"/> class.
    /// </summary>
    public LECMMainCANConnectionViewModel()
    {
      //Construct variables
      mDatabase = null;
      // Captured once, so the instance must be built on the UI thread. Without a context this is
      // null and every later Post throws.
      mUIContext = SynchronizationContext.Current;
      mState = LECMConnectionState.Offline;
      mDevices = new ObservableCollection<ASAPDeviceInstanceViewModel>();
      mDatalogInterfaceListViewModels = new ObservableCollection<GenericDatalogInterfaceListViewModel>();

      //Construct and set the model
      mModel = new LECMMainCANConnection();
      mModel.InterfaceChanged += OnModelDataInterfaceChanged;
      mModel.PropertyChanged += OnModelPropertyChanged;
      mModel.XCPMaster.Connected += OnXCPMasterConnected;
      mModel.XCPMaster.Disconnected += OnXCPMasterDisconnected;

      //Set the default settings
      Channel = AvailableChannels.FirstOrDefault();
      mInitializeAccess = true;

      //Construct child view model
      mDataInterfaceListViewModel = new LECMMainDataInterfaceListViewModel(this);

      //Initialize Commands
      mConnectCommand = new RelayCommand(ExecuteConnect, CanExecuteConnect);
      mDisconnectCommand = new RelayCommand(ExecuteDisconnect, CanExecuteDisconnect);
      mResetConnectionCommand = new RelayCommand(ExecuteResetConnection, CanExecuteResetConnection);
    }

    #endregion  
    
    #region EventHandlers

    /// <summary>
    /// Handles the Connected event of the XCPMaster model.
    /// </summary>
    private void OnXCPMasterConnected(object sender, XCPConnectionEventArgs e)
    {
      // Each connect triggers a full validation pass. The pass reports Initializing, then Online
      // once all four interfaces are checked.
      ValidateDataInterfaces();
    }

    /// <summary>
    /// Handles the Disconnected event of the XCPMaster model.
    /// </summary>
    private void OnXCPMasterDisconnected(object sender, XCPConnectionEventArgs e)
    {
      // Posted rather than set directly, so StateChanged and the bindings run on the UI context
      // whatever thread raises Disconnected.
      mUIContext.Post(x => State = LECMConnectionState.Offline, this);
    }

    #endregion

    #region Model EventHandlers

    /// <summary>
    /// Handles the PropertyChanged event of the model.
    /// </summary>
    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      //Notify the UI
      UpdateProperty(e.PropertyName);
      // Model and Connection expose the model directly, so they are re-announced on every model
      // change.
      UpdateProperty("Model");
      UpdateProperty("Connection");

      //Check model changes
      if (e.PropertyName == "CANConfigurations")
      {
        // These getters read the master's CAN configuration, so a configuration change can alter
        // all three.
        UpdateProperty("BaudRate");
        UpdateProperty("Device");
        UpdateProperty("AvailableChannels");
      }
      else if (e.PropertyName == "DatalogInterfaces")
      {
        // The wrappers are rebuilt from scratch on each change, so earlier wrapper instances are
        // dropped rather than updated.
        mDatalogInterfaceListViewModels.Clear();
        foreach (var model in mModel.DatalogInterfaces)
          mDatalogInterfaceListViewModels.Add(new GenericDatalogInterfaceListViewModel(model));
      }
    }
    
    /// <summary>
    /// Handles the InterfaceChanged event of the model.
    /// </summary>
    private void OnModelDataInterfaceChanged(object sender, EventArgs e)
    {
      DataInterfaceChanged?.Invoke(this, e);
    }

    #endregion

    #region Connect Commands

    /// <summary>
    /// Determines If <see cref="ExecuteConnect"/> can execute.
    /// </summary>
    private bool CanExecuteConnect(object parameter)
    {
      // Connect is allowed only from NotConnected, and only with both a device and a channel chosen.
      return Device != null && mModel.XCPMaster.ConnectionState == XCPMasterConnectionState.NotConnected && !string.IsNullOrEmpty(Channel);
    }

    /// <summary>
    /// Executes the <see cref="ConnectCommand"/> command.
    /// </summary>
    private void ExecuteConnect(object parameter)
    {
      //Initialize the baud rate
      int baudRate = 250;
      switch (BaudRate)
      {
        case CANBaudRate.Rate125Kbps: baudRate = 125; break;
        case CANBaudRate.Rate500Kbps: baudRate = 500; break;
        case CANBaudRate.Rate1Mbps: baudRate = 1000; break;
      }

      //Try to connect
      mModel.XCPMaster.Connect(Channel, baudRate, InitializeAccess);
    }

    #endregion

    #region Disconnect Commands

    /// <summary>
    /// Determines If <see cref="ExecuteDisconnect"/> can execute.
    /// </summary>
    private bool CanExecuteDisconnect(object parameter)
    {
      return true;
    }

    /// <summary>
    /// Executes the <see cref="DisconnectCommand"/> command.
    /// </summary>
    private void ExecuteDisconnect(object parameter)
    {
      // The validation that follows sees the master disconnected, so it resets the data interfaces
      // and reports Offline.
      mModel.XCPMaster.Disconnect();
      ValidateDataInterfaces();
    }

    #endregion

    #region Reset Commands

    /// <summary>
    /// Determines If <see cref="ResetConnectionCommand"/> can execute.
    /// </summary>
    private bool CanExecuteResetConnection(object parameter)
    {
      // Reset is offered only after a connection error, with the same device and channel
      // conditions as Connect.
      return Device != null && mModel.XCPMaster.ConnectionState == XCPMasterConnectionState.ConnectionError && !string.IsNullOrEmpty(Channel);
    }

    /// <summary>
    /// Executes the <see cref="ResetConnectionCommand"/> command.
    /// </summary>
    private void ExecuteResetConnection(object parameter)
    {
      // The disconnect command can always execute. Connect is retried only if the master is back
      // in NotConnected afterwards.
      DisconnectCommand.Execute(parameter);
      if (CanExecuteConnect(parameter))
        ExecuteConnect(parameter);
    }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Validates the data interfaces, or resets them when not connected.
    /// </summary>
    private async void ValidateDataInterfaces()
    {
      //Cancel last state
      mCancelTokenSource?.Cancel();
      // Cancelling first lets a validation pass still running from an earlier connect stop before
      // the data is reset here.
      if (!mModel.XCPMaster.IsConnected)
      {
        // Reset runs on all four interfaces so no stale data from the last session remains
        // visible.
        mModel.OSDataInterface.ResetDataCommand.Execute(null);
        mModel.WaveformDataInterface.ResetDataCommand.Execute(null);
        mModel.WaveformAndReferenceDataInterface.ResetDataCommand.Execute(null);
        mModel.WaveformVolumeDataInterface.ResetDataCommand.Execute(null);
        mUIContext.Post(x => State = LECMConnectionState.Offline, this);
        return;
      }

      //Initialize
      mCancelTokenSource = new CancellationTokenSource();
      CancellationToken token = mCancelTokenSource.Token;
      // Each pass gets its own token, so the cancel at the top only reaches the pass it replaces.
      mUIContext.Post(x => State = LECMConnectionState.Initializing, this);

      //Validate Each interface
      await OSDataInterface.ValidateDataInterface(token);
      // The interfaces are checked one after another in this fixed order, and Online is posted
      // only after the last await completes.
      await WaveformDataInterface.ValidateDataInterface(token);
      await WaveformAndReferenceDataInterface.ValidateDataInterface(token);
      await WaveformVolumeDataInterface.ValidateDataInterface(token);

      //Set online
      mUIContext.Post(x => State = LECMConnectionState.Online, this);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets all the data interfaces.
    /// </summary>
    public IEnumerable<LECMDataInterfaceViewModel> GetAllDataInterfaces()
    {
      List<LECMDataInterfaceViewModel> retn = new List<LECMDataInterfaceViewModel>();
      // Every public property getter is called, some twice, so getters must stay side-effect free.
      // Any new public property holding an LECMDataInterfaceViewModel is picked up automatically.
      // GetProperties gives no fixed order, so the result order is not guaranteed.
      var properties = GetType().GetProperties();
      foreach (var property in properties)
        if (property.GetValue(this) is LECMDataInterfaceViewModel)
          retn.Add((LECMDataInterfaceViewModel)property.GetValue(this));
      return retn;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the connection state.
    /// </summary>
    public LECMConnectionState State
    {
      get { return mState; } 
      // StateChanged is raised before PropertyChanged, and both fire even when the value is
      // unchanged.
      private set
      {
        mState = value;
        StateChanged?.Invoke(this, EventArgs.Empty);
        UpdateProperty("State");
      }
    }
    
    /// <summary>
    /// Gets the connection model.
    /// </summary>
    public LECMMainCANConnection Model
    {
      get { return mModel; }
    }
    
    /// <summary>
    /// Gets the xcpmaster.
    /// </summary>
    public IXCPMaster Connection
    {
      get { return mModel.XCPMaster; }
    }

    /// <summary>
    /// Gets the OS data interface.
    /// </summary>
    public LECMMainOSDataInterfaceViewModel OSDataInterface
    {
      get { return mModel.OSDataInterface; }
    }

    /// <summary>
    /// Gets the Waveform data interface.
    /// </summary>
    public LECMMainWaveformDataInterfaceViewModel WaveformDataInterface
    {
      get { return mModel.WaveformDataInterface; }
    }

    /// <summary>
    /// Gets the Waveform and Reference data interface.
    /// </summary>
    public LECMMainWaveformAndReferenceDataInterfaceViewModel WaveformAndReferenceDataInterface
    {
      get { return mModel.WaveformAndReferenceDataInterface; }
    }
    
    /// <summary>
    /// Gets the Waveform Volume data interface.
    /// </summary>
    public LECMMainWaveformVolumeDataInterfaceViewModel WaveformVolumeDataInterface
    {
      get { return mModel.WaveformVolumeDataInterface; }
    }

    /// <summary>
    /// Gets the database for A2l. This is used to query modules and devices.
    /// </summary>
    public ASAPDatabaseViewModel Database
    {
      get { return mDatabase; }
      set
      {
        //Update variable
        mDatabase = value;

        //Update devices
        mDevices.Clear();
        // A null database leaves the device list empty, and the selection becomes null below,
        // which disables Connect.
        if (mDatabase != null)
        {
          // Only CAN instances are offered, so devices with other transports never appear.
          foreach (var mod in mDatabase.Devices)
            foreach (var inst in mod.Instances)
              if (inst.InstanceType == XCPInstanceType.CAN)
                mDevices.Add(inst);
        }

        //Set the module
        Device = mDevices.FirstOrDefault();

        //Notify the UI
        UpdateProperty("Database");
      }
    }

    /// <summary>
    /// Gets or sets the security library.
    /// </summary>
    public XCPSecurityLibraryViewModel SecurityLibrary
    {
      get { return mSecurityLibrary; }
      set
      {
        mSecurityLibrary = value;
        // The DLL is handed straight to the master. Clearing the library also clears the master's
        // security DLL.
        if (mSecurityLibrary == null)
          Connection.SecurityDll = null;
        else
          Connection.SecurityDll = mSecurityLibrary.SecurityDll;
        UpdateProperty("SecurityLibrary");
      }
    }

    /// <summary>
    /// Gets the list view models.
    /// </summary>
    public LECMMainDataInterfaceListViewModel DataInterfaceListViewModel
    {
      get { return mDataInterfaceListViewModel; }
    }

    /// <summary>
    /// Gets the generic dlog view models.
    /// </summary>
    public IEnumerable<GenericDatalogInterfaceListViewModel> DatalogInterfaceListViewModels
    {
      get { return mDatalogInterfaceListViewModels; }
    }

    /// <summary>
    /// Gets the generic datalog interfaces.
    /// </summary>
    public IEnumerable<GenericDatalogInterface> DatalogInterfaces
    {
      get { return mModel.DatalogInterfaces; }
    }
    
    /// <summary>
    /// Gets the available modules.
    /// </summary>
    public IEnumerable<ASAPDeviceInstanceViewModel> Devices
    {
      get { return mDevices; }
    }
    
    /// <summary>
    /// Gets or sets the selected module.
    /// </summary>
    public ASAPDeviceInstanceViewModel Device
    {
      get { return mModel.Device; }
      set
      {
        // The selection is stored on the model, so Device always reflects the model's current
        // device.
        mModel.Device = value;
        UpdateProperty("Device");
      }
    }

    /// <summary>
    /// Gets the available channels.
    /// </summary>
    public IEnumerable<string> AvailableChannels
    {
      get { return mModel.XCPMaster.CANConfigurations.AvailableChannels; }
    }

    /// <summary>
    /// Gets or sets the communication channel.
    /// </summary>
    public string Channel
    {
      get { return mChannel; }
      set
      {
        mChannel = value;
        UpdateProperty("Channel");
      }
    }
    /// <summary>
    /// Gets or sets a value indicating whether to initialize the access of the modules on startup.
    /// </summary>
    public bool InitializeAccess
    {
      get { return mInitializeAccess; }
      set
      {
        mInitializeAccess = value;
        UpdateProperty("InitializeAccess");
      }
    }

    /// <summary>
    /// Gets or sets the baud rate of the CAN master.
    /// </summary>
    public CANBaudRate BaudRate
    {
      get { return mModel.XCPMaster.CANConfigurations.BaudRate; }
      set
      {
        // The value lives on the master's CAN configuration and is read back when Connect runs.
        mModel.XCPMaster.CANConfigurations.BaudRate = value;
        UpdateProperty("BaudRate");
      }
    }

    #endregion
    
    #region INotifyPropertyChanged Members

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Updates the property.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    private void UpdateProperty(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
