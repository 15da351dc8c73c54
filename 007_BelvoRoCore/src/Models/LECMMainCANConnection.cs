using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelvoRo.Core.Interfaces;
using BelvoRo.Core.ViewModels;
using MotoSim.Core.XCP.CAN;
using MotoSim.Core.XCP.Interfaces;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// LECMMain <see cref="ILECMConnection"/> implementation for CAN-based XCP connections.
    /// </summary>
    public sealed class LECMMainCANConnection : ILECMConnection, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// XCP master instance.
        /// </summary>
        private XCPCANMaster mXCPMaster;

        /// <summary>
        /// Data interface instance associated with a single value variable viewer.
        /// </summary>
        private LECMMainOSDataInterfaceViewModel mOSDataInterface;

        /// <summary>
        /// Data interface instance associated with a waveform (z-only) viewer.
        /// </summary>
        private LECMMainWaveformDataInterfaceViewModel mWaveformDataInterface;

        /// <summary>
        /// Data interface instance associated with a waveform viewer (includes z-values and reference).
        /// </summary>
        private LECMMainWaveformAndReferenceDataInterfaceViewModel mWaveformAndReferenceDataInterface;

        /// <summary>
        /// Data interface instance associated with waveform viewers (includes z-values and volume).
        /// </summary>
        private LECMMainWaveformVolumeDataInterfaceViewModel mWaveformVolumeDataInterface;

        /// <summary>
        /// Datalog interface instance collection.
        /// </summary>
        private List<GenericDatalogInterface> mDatalogInterfaces;

        #endregion Private Fields

        #region Event(s)

        /// <summary>
        /// Re-raised from the inner data interfaces with their own sender, not this connection, so
        /// handlers can tell which interface changed.
        /// </summary>
        public event EventHandler<EventArgs> InterfaceChanged;

        #endregion Event(s)

        #region Public Properties

        /// <summary>
        /// XCP master.
        /// </summary>
        public IXCPMaster XCPMaster
        {
            // Exposed only through the interface type. The concrete master is assigned once in the
            // constructor and never replaced.
            get { return mXCPMaster; }
        }

        /// <summary>
        /// ASAP device instance.
        /// </summary>
        public ASAPDeviceInstanceViewModel Device
        {
            get { return mXCPMaster.Device; }
            set
            {
                // The master takes the new device first, because UpdateInterfaces and the name
                // properties read it back from the master. The change for Device is raised last,
                // after all dependent interfaces are rebuilt.
                mXCPMaster.Device = value;
                UpdateInterfaces();
                UpdateProperty("Device");
            }
        }

        /// <summary>
        /// ASAP "Application Identifier" (in the ECU Definition File, under the "&lt;XCPoCAN&gt;" entry.
        /// </summary>
        public string ApplicationIdentifier
        {
            // Read from the master's connection info on each call. No change event is raised for
            // it here.
            get { return mXCPMaster.ConnectionInfo.ApplicationIdentifier; }
        }

        /// <summary>
        /// Gets if the application identifier of the current connection is conflicted.
        /// </summary>
        public bool IsApplicationIdentifierConflicted
        {
            get { return mXCPMaster.ConnectionInfo.IsApplicationIdentifierConflicted; }
        }

        /// <summary>
        /// Device name.
        /// </summary>
        public string DeviceName
        {
            // Null when no device is set or the device has no parent.
            get { return mXCPMaster.Device?.Parent?.Name; }
        }

        /// <summary>
        /// Device instance name.
        /// </summary>
        public string DeviceInstanceName
        {
            get { return mXCPMaster.Device?.Name; }
        }

        /// <summary>
        /// Data interface instance associated with a single value variable viewer.
        /// </summary>
        public LECMMainOSDataInterfaceViewModel OSDataInterface
        {
            get { return mOSDataInterface; }
        }

        /// <summary>
        /// Data interface instance associated with a waveform (z-only) viewer.
        /// </summary>
        public LECMMainWaveformDataInterfaceViewModel WaveformDataInterface
        {
            get { return mWaveformDataInterface; }
        }

        /// <summary>
        /// Data interface instance associated with a waveform viewer (includes z-values and reference).
        /// </summary>
        public LECMMainWaveformAndReferenceDataInterfaceViewModel WaveformAndReferenceDataInterface
        {
            get { return mWaveformAndReferenceDataInterface; }
        }

        /// <summary>
        /// Data interface instance associated with waveform viewers (includes z-values and volume).
        /// </summary>
        public LECMMainWaveformVolumeDataInterfaceViewModel WaveformVolumeDataInterface
        {
            get { return mWaveformVolumeDataInterface; }
        }

        /// <summary>
        /// Datalog interface instances.
        /// </summary>
        public IEnumerable<GenericDatalogInterface> DatalogInterfaces
        {
            // Always the same list instance. It is cleared and refilled in place when the device
            // changes.
            get { return mDatalogInterfaces; }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of an <see cref="LECMMainCANConnection"/> object.
        /// </summary>
        public LECMMainCANConnection()
        {
            // The master is created before anything else, since every property that reads the
            // device goes through it.
            mXCPMaster = new XCPCANMaster();
            // Each interface model receives this connection and is wrapped in its view model. The
            // wrappers stay the same for the connection's life; only their models are
            // reinitialized.
            mOSDataInterface = new LECMMainOSDataInterfaceViewModel(new LECMMainOSDataInterface(this));
            mWaveformDataInterface = new LECMMainWaveformDataInterfaceViewModel(new LECMMainWaveformDataInterface(this));
            mWaveformAndReferenceDataInterface = new LECMMainWaveformAndReferenceDataInterfaceViewModel(new LECMMainWaveformAndReferenceDataInterface(this));
            mWaveformVolumeDataInterface = new LECMMainWaveformVolumeDataInterfaceViewModel(new LECMMainWaveformVolumeDataInterface(this));
            // Forwarding keeps the original sender and arguments.
            mOSDataInterface.InterfaceChanged += (sender, e) => InterfaceChanged?.Invoke(sender, e);
            mWaveformDataInterface.InterfaceChanged += (sender, e) => InterfaceChanged?.Invoke(sender, e);
            mWaveformAndReferenceDataInterface.InterfaceChanged += (sender, e) => InterfaceChanged?.Invoke(sender, e);
            mWaveformVolumeDataInterface.InterfaceChanged += (sender, e) => InterfaceChanged?.Invoke(sender, e);
            mDatalogInterfaces = new List<GenericDatalogInterface>();
        }

        #endregion Constructor(s)

        #region Private Method(s)        

        /// <summary>
        /// Updates all data variable interfaces.
        /// </summary>
        private void UpdateInterfaces()
        {            
            // Runs after the new device is set on the master, so each interface initializes
            // against that device.
            mOSDataInterface.Model.InitializeDataInterface();
            mWaveformDataInterface.Model.InitializeDataInterface();
            mWaveformAndReferenceDataInterface.Model.InitializeDataInterface();
            mWaveformVolumeDataInterface.Model.InitializeDataInterface();
            // The list is rebuilt from scratch, so datalogs of a previous device never remain.
            // With no device, null is passed to the database lookup.
            mDatalogInterfaces.Clear();
            var datalogs = GenericDatalogInterface.GetDatalogsFromDatabase(Device?.Parent?.Device);
            foreach (Obtanix.Datalog.Common.Datalog datalog in datalogs)
            {
                mDatalogInterfaces.Add(new GenericDatalogInterface(datalog));
            }
            // The interface instances are unchanged, but raising these names lets bindings re-read
            // their reinitialized content.
            UpdateProperty("OSDataInterface");
            UpdateProperty("WaveformDataInterface");
            UpdateProperty("WaveformAndReferenceDataInterface");
            UpdateProperty("WaveformVolumeDataInterface");
            UpdateProperty("DatalogInterfaces");
        }

        #endregion Private Method(s)

        #region Public Method(s)

        /// <summary>
        /// Tries to retrieve an <see cref="IXCPVariable"/> reference that matches a given name, regardless
        /// of case-sensitivity.
        /// </summary>
        /// <param name="name">Name to search for.</param>
        /// <param name="variable">The variable.</param>
        /// <returns>True if a variable was found, false otherwise.</returns>
        public bool TryGetVariable(string name, out IXCPVariable variable)
        {
            // With no device, this returns false without a lookup. On false the out value is
            // always null.
            if (Device != null && Device.Parent.Device.TryGetXCPVariable(name, out variable))
            {
                return true;
            }
            variable = null;
            return false;
        }

        #endregion Public Method(s)        

        #region Event(s)

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event(s)

        #region Private Method(s)

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Method(s)
    }
}
