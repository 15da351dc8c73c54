/*
 * A derived constructor sets its own fields and then calls Initialize. Initialize builds the help
 * view model through the derived factory and registers with the registry. The registry then drives
 * ParametersAvailable, ParametersUnavailable and SecurityLevelChanged. Status starts Inactive,
 * becomes Valued on the first value update, and returns to Inactive when the parameter is
 * released. Dispose unregisters and releases the parameter.
 */
using System;
using System.ComponentModel;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// Binds a control descriptor's parameter to the device: once the parameter document is
    /// available the parameter is looked up, joins the polling group and its updates reach
    /// SetValue; the derived view model decides what it shows.
    /// </summary>
    public abstract class SingleParameterComponentViewModel : ToolControlViewModelBase, IParameterDocumentUser, IDisposable
    {
        #region Fields
        /// <summary>
        /// DeviceName and ParameterName cast this descriptor, so it must implement IDeviceAssociate
        /// and IParameterAssociate, or those getters throw InvalidCastException.
        /// </summary>
        readonly IControlDescriptor _descriptor;
        readonly ParameterDocumentUserRegistry _registry;
        readonly ParameterDocumentUserRegistry.PollingGroupProviderDelegate _pollingGroupProvider;
        /// <summary>
        /// This is the group the current Parameter was added to; UnassignParameter removes the
        /// parameter from this group.
        /// </summary>
        IParameterPollingGroup _pollingGroup;
        ParameterStatus _status = ParameterStatus.Inactive;
        string _parameterValue;
        string _error;
        #endregion

        protected SingleParameterComponentViewModel(IControlDescriptor descriptor, ParameterDocumentUserRegistry registry,
            ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider, IServiceProvider serviceProvider)
        {
            _descriptor = descriptor;
            _registry = registry;
            _pollingGroupProvider = pollingGroupProvider;
            ServiceProvider = serviceProvider;
            // Every descriptor property change is forwarded to DescriptorPropertyChanged for the
            // derived class to handle.
            _descriptor.PropertyChanged += (sender, e) => DescriptorPropertyChanged(e);
        }

        /// <summary>
        /// Called by the derived constructor once its own fields are set.
        /// </summary>
        protected void Initialize()
        {
            // This runs here rather than in the constructor because the abstract factory runs
            // derived code that may need the derived fields.
            HelpInformation = CreateHelpInformationViewModel();
            _registry.RegisterIndependentParameterDocumentUser(this, _pollingGroupProvider);
        }

        public void Dispose()
        {
            // The view model is unregistered first, and then any assigned parameter is
            // unsubscribed, removed from polling, and Status is set to Inactive.
            _registry.UnregisterIndependentParameterDocumentUser(this);
            UnassignParameter();
        }

        #region Properties
        public IServiceProvider ServiceProvider { get; }

        public HelpInformationDescriptorViewModel HelpInformation { get; private set; }

        public IBasicOrArrayParameter Parameter { get; private set; }

        public string ParameterValue
        {
            get { return _parameterValue; }
        }

        public ParameterStatus Status
        {
            get { return _status; }
            private set
            {
                // Setting the same status again does nothing, so OnStatusChanged fires only on a
                // real change.
                if (_status == value)
                    return;
                _status = value;
                OnStatusChanged(value);
            }
        }

        public DeviceName DeviceName
        {
            get { return ((IDeviceAssociate)_descriptor).DeviceName; }
        }

        public ParameterName ParameterName
        {
            get { return ((IParameterAssociate)_descriptor).ParameterName; }
        }

        public string Error
        {
            get { return _error; }
            // The setter signals a change even when the value is the same.
            set
            {
                _error = value;
                SignalPropertyChanged("Error");
            }
        }

        /// <summary>
        /// True while the user edits the value, so device updates do not overwrite the edit.
        /// </summary>
        public bool IsUserChangingValue { get; set; }
        #endregion

        #region IParameterDocumentUser
        public void ParametersAvailable(IParameterDocument paramDocument, IParameterPollingGroup pollingGroup)
        {
            // Any earlier parameter is released first, so a repeated availability call never
            // leaves two parameters subscribed and polled.
            UnassignParameter();
            var deviceApplications = (DeviceApplications)GetService(typeof(DeviceApplications));
            // With no DeviceApplications service, or no descriptor for this device and parameter
            // name, the control stays unassigned.
            ParameterDescriptor descriptor = deviceApplications?.ParameterDescriptor(new ToolParameterName(DeviceName, ParameterName));
            IBasicParameter parameter = descriptor == null ? null : paramDocument.Parameter(descriptor);
            // An incompatible or missing parameter leaves Parameter null and Status Inactive.
            if (parameter == null || !ParameterIsCompatible(parameter))
                return;
            Parameter = parameter;
            _pollingGroup = pollingGroup;
            // The parameter is added to polling, then subscribed, and only then is the derived
            // hook called; Status stays Inactive until the first update arrives.
            _pollingGroup.Add(parameter);
            parameter.ValueUpdated += ParameterValueUpdated;
            ParameterAssigned(parameter);
        }

        public void ParametersUnavailable(IParameterPollingGroup pollingGroup)
        {
            // The argument is not used; the parameter is removed from the group stored when it was
            // assigned.
            UnassignParameter();
        }

        public void SecurityLevelChanged(IParameterPollingGroup pollingGroup)
        {
            SecurityLevelChanged();
        }
        #endregion

        #region Methods
        public object GetService(Type serviceType)
        {
            // A null ServiceProvider gives null for every service.
            return ServiceProvider?.GetService(serviceType);
        }

        protected void SetValue(string value)
        {
            _parameterValue = value;
        }

        protected string ValueAsString(IBasicOrArrayParameter parameter)
        {
            // An unvalued parameter gives null instead of text.
            return parameter.IsValued ? parameter.TextValue.AsString() : null;
        }

        /// <summary>
        /// Writes the value to the device; WriteFinished is called with the outcome.
        /// </summary>
        protected void WriteValue(TextValue value)
        {
            ((IBasicParameter)Parameter).WriteValue(value, WriteFinished, 250, null);
        }

        /// <summary>
        /// Ends the user's edit; after a failed write the device's value is shown again.
        /// </summary>
        protected void WriteFinished(bool succeeded)
        {
            // The edit flag is cleared whether or not the write succeeded. For example, if the
            // user types 5, the write fails and the device holds 3, SetValue(Parameter) shows 3
            // again; after a success, the display waits for the next update.
            IsUserChangingValue = false;
            if (!succeeded && Parameter != null && Parameter.IsValued)
                SetValue(Parameter);
        }

        /// <summary>
        /// Adds this control's parameter to the running trend, when the tool has a trend service
        /// that can take it.
        /// </summary>
        protected void AddToTrend(LocalizedString label, LocalizedString units, LocalizedEnumeration enumeration, NumberFormat numberFormat)
        {
            var trendService = GetService(typeof(ITrendService)) as ITrendService;
            var toolParameterName = new ToolParameterName(DeviceName, ParameterName);
            // Without a trend service, or when the service refuses this parameter, nothing
            // happens; with no parameter assigned, a null descriptor is passed.
            if (trendService != null && trendService.CanAddToTrendOnTheFly(toolParameterName))
                trendService.AddToTrendOnTheFly(toolParameterName, Parameter?.Descriptor, label, units, numberFormat, enumeration);
        }

        void ParameterValueUpdated(IUpdateValue value)
        {
            // Any update marks the parameter Valued, even during an edit; only the displayed value
            // is held back.
            Status = ParameterStatus.Valued;
            if (!IsUserChangingValue)
                SetValue(Parameter);
        }

        void UnassignParameter()
        {
            // With nothing assigned this does nothing, so Dispose or repeated unavailability calls
            // are no-ops.
            if (Parameter == null)
                return;
            ((IBasicParameter)Parameter).ValueUpdated -= ParameterValueUpdated;
            _pollingGroup.Remove((IBasicParameter)Parameter);
            Parameter = null;
            // Status is reset after unsubscribing, which fires OnStatusChanged if the status was
            // Valued; the derived hook then runs last.
            Status = ParameterStatus.Inactive;
            ParameterUnassigned();
        }
        #endregion

        #region Overridables
        /// <summary>
        /// Turns the parameter into the displayed value; it is called on each device update outside
        /// an edit and after a failed write.
        /// </summary>
        protected abstract void SetValue(IBasicOrArrayParameter parameter);

        protected virtual void ParameterAssigned(IBasicOrArrayParameter parameter)
        {
        }

        protected virtual void ParameterUnassigned()
        {
        }

        /// <summary>
        /// Checked in ParametersAvailable; false keeps the parameter unassigned.
        /// </summary>
        protected abstract bool ParameterIsCompatible(IBasicOrArrayParameter parameter);

        /// <summary>
        /// Called once, from Initialize.
        /// </summary>
        protected abstract HelpInformationDescriptorViewModel CreateHelpInformationViewModel();

        protected virtual void SecurityLevelChanged()
        {
        }

        protected virtual void DescriptorPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        protected virtual void OnStatusChanged(ParameterStatus newStatus)
        {
            // An override that skips this base call stops the Status change notification.
            SignalPropertyChanged("Status");
        }

        protected virtual string GetWriteConstraintString(IBasicOrArrayParameter parameter)
        {
            return string.Empty;
        }
        #endregion
    }
}
