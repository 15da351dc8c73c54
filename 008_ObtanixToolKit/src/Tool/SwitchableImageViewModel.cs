/*
 * Drives an image control bound to a Boolean or enumerated parameter and picks which of the
 * descriptor's images to show for the current value. Image gives null when no valued, active
 * parameter is bound, falls back to the else image for a value with no map entry, and otherwise
 * returns the mapped image. Value refreshes, parameter assignment and removal, status and security
 * level changes, and descriptor edits to Images or ElseImage each raise a change notification for
 * Image so the view reads it again. AddToTrend registers the parameter for trending with a fixed
 * format of zero decimals.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.Tool;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// View model for SwitchableImageDescriptor
    /// </summary>
    public class SwitchableImageViewModel : SingleParameterComponentViewModel
    {
        /// <summary>
        /// Typed reference to the descriptor that is also passed to the base constructor, used to
        /// look up images by value.
        /// </summary>
        readonly SwitchableImageDescriptor _descriptor;

        public SwitchableImageViewModel(SwitchableImageDescriptor descriptor, ParameterDocumentUserRegistry registry, ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider, IServiceProvider serviceProvider)
            : base(descriptor, registry, pollingGroupProvider, serviceProvider)
        {
            _descriptor = descriptor;
            Initialize();
        }

        public BitmapSource Image
        {
            get
            {
                // No parameter, no value, or Inactive status all give null, so no image is shown.
                if (Parameter == null || !Parameter.IsValued || Status == ParameterStatus.Inactive)
                    return null;

                // The key check comes first because GetBitmapImage throws for a value name that
                // has no entry in the map.
                if (!_descriptor.Images.ContainsKey(ParameterValue))
                    return _descriptor.GetElseBitmapImage();

                // This can still be null when the value's entry has no image assigned.
                return _descriptor.GetBitmapImage(ParameterValue);
            }
        }

        protected override void SetValue(IBasicOrArrayParameter parameter)
        {
            // The value string is refreshed before Image is signalled, so the view reads the image
            // for the new value.
            SetValue(ValueAsString(parameter));
            SignalValueChanged();
        }

        protected override void ParameterAssigned(IBasicOrArrayParameter parameter)
        {
            SignalValueChanged();
        }

        protected override void ParameterUnassigned()
        {
            SignalValueChanged();
        }

        protected override bool ParameterIsCompatible(IBasicOrArrayParameter parameter)
        {
            // Matches the descriptor's CompatibleDescriptorFilter: only Boolean and enumerated
            // integer data types can be bound.
            return parameter.Descriptor.DataTypeDescriptor is BooleanDescriptor ||
                   parameter.Descriptor.DataTypeDescriptor is EnumeratedIntegerDescriptor;
        }

        protected override HelpInformationDescriptorViewModel CreateHelpInformationViewModel()
        {
            return new HelpInformationDescriptorViewModel(_descriptor.HelpInformation, ServiceProvider, () =>
                                                                                                            {
                                                                                                                if (!_descriptor.HelpInformation.UseSidDescription)
                                                                                                                    return _descriptor.HelpInformation.Description;
                                                                                                                return _descriptor.HelpInformation.GetSidDescription(Parameter?.Descriptor?.Description);
                                                                                                            });
        }

        protected override void SecurityLevelChanged()
        {
            base.SecurityLevelChanged();
            // Image is also read again after a security level change.
            SignalValueChanged();
        }

        protected override void DescriptorPropertyChanged(PropertyChangedEventArgs e)
        {
            base.DescriptorPropertyChanged(e);
            // Only image edits are handled here; the base class handles all descriptor property
            // changes first.
            switch (e.PropertyName)
            {
                case "Images":
                case "ElseImage":
                    SignalValueChanged();
                    break;
            }
        }

        public void AddToTrend()
        {
            // The trend label is the device-qualified parameter name as a string, with an empty
            // second label and no enumeration.
            AddToTrend(new LocalizedString(new ToolParameterName(DeviceName, ParameterName).ToString()), new LocalizedString(string.Empty), LocalizedEnumeration.NullLocalizedEnumeration, new NumberFormat(NumberFormat.NumberFormats.Fixed, 0));
        }

        protected override void OnStatusChanged(ParameterStatus newStatus)
        {
            base.OnStatusChanged(newStatus);
            SignalValueChanged();
        }

        /// <summary>
        /// The only notification this view model raises itself, since Image is the only property it
        /// computes.
        /// </summary>
        void SignalValueChanged()
        {
            SignalPropertyChanged("Image");
        }
    }
}
