/*
 * Ties one XCP-over-CAN master to a fixed set of data-interface view models and a CAN monitor, and
 * exposes them for binding. The constructor builds the master, then wraps each data interface
 * around a model that receives this connection, and re-raises every interface's InterfaceChanged
 * through its own event. Assigning Device hands it to the master, re-initializes every
 * data-interface model and raises property-change notifications, so device selection drives all
 * interface setup. Variable names are resolved through TryGetVariable against the parent of the
 * selected device.
 */
namespace BelvoRo.Core.Models
{
    using BelvoRo.Core.Interfaces;
    using BelvoRo.Core.ViewModels;
    using MotoSim.Common.Interfaces;
    using MotoSim.Core.XCP.CAN;
    using MotoSim.Core.XCP.Interfaces;
    using MotoSim.Protocols.Xcp;
    using MotoSim.Protocols.Xcp.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public sealed class LECMAuxCANConnectionModel
        : ILECMConnection, INotifyPropertyChanged
    {
        public event EventHandler<EventArgs> InterfaceChanged;

        /// <summary>
        /// Kept as the concrete CAN type so the constructor can create it and Device can be read
        /// and written on it; outside callers see only the IXCPMaster interface.
        /// </summary>
        private XCPCANMaster mXCPMaster;
        public IXCPMaster XCPMaster
        {
            get => mXCPMaster;
        }

        public ASAPDeviceInstanceViewModel Device
        {
            get => mXCPMaster.Device;
            set
            {
                // The master must hold the new device before the models re-initialize, so anything
                // resolved through this connection, such as TryGetVariable, already sees the new
                // device.
                mXCPMaster.Device = value;
                UpdateInterfaces();
                UpdateProperty(nameof(Device));
            }
        }

        private LECMAuxOSDataInterfaceViewModel mOSDataInterface;
        public LECMAuxOSDataInterfaceViewModel OSDataInterface
        {
            get => mOSDataInterface;
        }

        private LECMAuxEncoderDataInterfaceViewModel mEncoderDataInterface;
        public LECMAuxEncoderDataInterfaceViewModel EncoderDataInterface
        {
            get => mEncoderDataInterface;
        }

        private LECMAuxEngineConfigurationDataInterfaceViewModel mEngineConfigurationDataInterface;
        public LECMAuxEngineConfigurationDataInterfaceViewModel EngineConfigurationDataInterface
        {
            get => mEngineConfigurationDataInterface;
        }

        private LECMAuxRTCDCDataInterfaceViewModel mRTCDCDataInterface;
        public LECMAuxRTCDCDataInterfaceViewModel RTCDCDataInterface
        {
            get => mRTCDCDataInterface;
        }

        private LECMAuxRTCDCDemoDataInterfaceViewModel mRTCDCDemoDataInterface;
        public LECMAuxRTCDCDemoDataInterfaceViewModel RTCDCDemoDataInterface
        {
            get => mRTCDCDemoDataInterface;
        }

        private LECMAuxKnockDataInterfaceViewModel mKnockDataInterface;
        public LECMAuxKnockDataInterfaceViewModel KnockDataInterface
        {
            get => mKnockDataInterface;
        }

        private LECMAuxKnockReferenceDataInterfaceViewModel mKnockReferenceDataInterface;
        public LECMAuxKnockReferenceDataInterfaceViewModel KnockReferenceDataInterface
        {
            get => mKnockReferenceDataInterface;
        }

        private LECMAuxKnockConfigurationDataInterfaceViewModel mKnockConfigurationDataInterface;
        public LECMAuxKnockConfigurationDataInterfaceViewModel KnockConfigurationDataInterface
        {
            get => mKnockConfigurationDataInterface;
        }

        /// <summary>
        /// Supplies the region interfaces and connections exposed below; it has to be assigned
        /// before any of those properties is read.
        /// </summary>
        private LECMAuxCANMonitor mMonitor;

        /// <summary>
        /// Pass-through to the master's connection info, read on each access with nothing cached
        /// here.
        /// </summary>
        public string ApplicationIdentifier
        {
            get => mXCPMaster.ConnectionInfo.ApplicationIdentifier;
        }

        public bool IsApplicationIdentifierConflicted
        {
            get => mXCPMaster.ConnectionInfo.IsApplicationIdentifierConflicted;
        }

        public string DeviceName
        {
            // The null-conditional reads give null when no device is selected or the device has no
            // parent.
            get => mXCPMaster.Device?.Parent?.Name;
        }

        public string DeviceInstanceName
        {
            get => mXCPMaster.Device?.Name;
        }

        public IEnumerable<RTCDCCylinderCyclicRegionDataInterface> RTCDCCylinderCyclicDataInterfaces
        {
            get => mMonitor.RTCDCCylinderCyclicDataInterfaces;
        }

        public IEnumerable<KnockCylinderIntensityRegionDataInterface> KnockRatioDataInterfaces
        {
            get => mMonitor.KnockCylinderIntensityDataInterfaces;
        }

        public IEnumerable<SharedMemoryRegionCANConnectionViewModel> MonitorConnections
        {
            get => mMonitor.Connections;
        }

        private List<SharedMemoryRegionDataInterfaceListViewModel> mSharedMemoryRegionDataInterfaceListViewModels;
        public IEnumerable<SharedMemoryRegionDataInterfaceListViewModel> SharedMemoryRegionDataInterfaceListViewModels
        {
            get => mSharedMemoryRegionDataInterfaceListViewModels;
        }

        /// <summary>
        /// Creation order is required: the engine configuration interface comes first because the
        /// knock interface takes its model, and the monitor must be assigned before the loops at
        /// the end read its region interfaces through the properties.
        /// </summary>
        public LECMAuxCANConnectionModel()
        {
            mXCPMaster = new XCPCANMaster();
            mEngineConfigurationDataInterface = new LECMAuxEngineConfigurationDataInterfaceViewModel(
                new LECMAuxEngineConfigurationDataInterfaceModel(
                    connection: this
                )
            );
            mEngineConfigurationDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mOSDataInterface = new LECMAuxOSDataInterfaceViewModel(
                new LECMAuxOSDataInterfaceModel(
                    connection: this
                )
            );
            mOSDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mEncoderDataInterface = new LECMAuxEncoderDataInterfaceViewModel(
                new LECMAuxEncoderDataInterfaceModel(
                    connection: this
                )
            );
            mEncoderDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mRTCDCDataInterface = new LECMAuxRTCDCDataInterfaceViewModel(
                new LECMAuxRTCDCDataInterfaceModel(
                    connection: this
                )
            );
            mRTCDCDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mRTCDCDemoDataInterface = new LECMAuxRTCDCDemoDataInterfaceViewModel(
                new LECMAuxRTCDCDemoDataInterfaceModel(
                    connection: this
                )
            );
            mRTCDCDemoDataInterface.InterfaceChanged += OnDataInterfaceChanged;
            // Shares the engine configuration model built above; if this ran before that
            // construction, reading its Model would throw a NullReferenceException.
            mKnockDataInterface = new LECMAuxKnockDataInterfaceViewModel(
                model: new LECMAuxKnockDataInterfaceModel(
                    connection: this
                ),
                engineConfigurationModel: mEngineConfigurationDataInterface.Model
            );
            mKnockDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mKnockReferenceDataInterface = new LECMAuxKnockReferenceDataInterfaceViewModel(
                model: new LECMAuxKnockReferenceDataInterfaceModel(
                    connection: this
                )
            );
            mKnockReferenceDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mKnockConfigurationDataInterface = new LECMAuxKnockConfigurationDataInterfaceViewModel(
                model: new LECMAuxKnockConfigurationDataInterfaceModel(
                    connection: this
                )
            );
            mKnockConfigurationDataInterface.InterfaceChanged += OnDataInterfaceChanged;

            mMonitor = new LECMAuxCANMonitor();
            // The list is filled only once, here, with RTCDC cylinder regions first and knock
            // intensity regions after, each wrapped in its own list view model.
            mSharedMemoryRegionDataInterfaceListViewModels = new List<SharedMemoryRegionDataInterfaceListViewModel>();

            foreach (RTCDCCylinderCyclicRegionDataInterface regionDataInterface in RTCDCCylinderCyclicDataInterfaces)
            {
                mSharedMemoryRegionDataInterfaceListViewModels.Add(new SharedMemoryRegionDataInterfaceListViewModel(regionDataInterface));
            }

            foreach (KnockCylinderIntensityRegionDataInterface regionDataInterface in KnockRatioDataInterfaces)
            {
                mSharedMemoryRegionDataInterfaceListViewModels.Add(new SharedMemoryRegionDataInterfaceListViewModel(regionDataInterface));
            }
        }

        /// <summary>
        /// Re-raises a child interface's event unchanged, keeping the original sender so
        /// subscribers can tell which interface changed.
        /// </summary>
        private void OnDataInterfaceChanged(object sender, EventArgs e)
        {
            InterfaceChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Every model is re-initialized before any notification is raised, so bindings refreshed
        /// by these events read interfaces already set up for the current device; engine
        /// configuration is initialized first.
        /// </summary>
        private void UpdateInterfaces()
        {
            mEngineConfigurationDataInterface.Model.InitializeDataInterface();
            mOSDataInterface.Model.InitializeDataInterface();
            mEncoderDataInterface.Model.InitializeDataInterface();
            mRTCDCDataInterface.Model.InitializeDataInterface();
            mRTCDCDemoDataInterface.Model.InitializeDataInterface();
            mKnockDataInterface.Model.InitializeDataInterface();
            mKnockReferenceDataInterface.Model.InitializeDataInterface();
            mKnockConfigurationDataInterface.Model.InitializeDataInterface();

            UpdateProperty(nameof(EngineConfigurationDataInterface));
            UpdateProperty(nameof(EncoderDataInterface));
            UpdateProperty(nameof(OSDataInterface));
            UpdateProperty(nameof(RTCDCDataInterface));
            UpdateProperty(nameof(RTCDCDemoDataInterface));
            UpdateProperty(nameof(KnockDataInterface));
            UpdateProperty(nameof(KnockReferenceDataInterface));
            UpdateProperty(nameof(KnockConfigurationDataInterface));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(
                    propertyName: propertyName
                )
            );
        }

        /// <summary>
        /// Succeeds only when a device is selected and has a parent; the name is then looked up on
        /// that parent's Device.
        /// </summary>
        public bool TryGetVariable(
            string name,
            out IXCPVariable variable
        )
        {
            if (Device is not null
                && Device.Parent is not null
                && Device.Parent.Device.TryGetXCPVariable(name, out variable)
            )
            {
                return true;
            }

            // Reached when the device or its parent is missing or the lookup fails; any value the
            // lookup wrote to variable is replaced by null.
            variable = null;
            return false;
        }
    }
}
