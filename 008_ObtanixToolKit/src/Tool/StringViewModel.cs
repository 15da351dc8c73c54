/*
 * Binds a string-typed parameter to a tool control: it exposes the layout and label settings of
 * its StringViewDescriptor, checks text the user types, and writes accepted text to the parameter.
 * Both the check and the commit wrap the input in a TextValue using the current culture, so
 * CanCommitValue is meant to be called before CommitValue. The base-class hooks for parameter
 * assignment, value refresh and status change each raise a ParameterValue notification so the
 * bound view reads the value again. Descriptor edits to the parameter name or the search highlight
 * are passed on as AutoSizeValue or HighlightedIdentifierText notifications.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.Tool;

namespace Obtanix.ToolKit.Tool
{

    /// <summary>
    /// View model for StringViewDescriptor
    /// </summary>
    public class StringViewModel : SingleParameterComponentViewModel
    {
        /// <summary>
        /// Typed reference to the descriptor that is also passed to the base constructor, read by
        /// the getters below for string-specific settings.
        /// </summary>
        readonly StringViewDescriptor _descriptor;

        public StringViewModel(StringViewDescriptor descriptor, ParameterDocumentUserRegistry registry, ParameterDocumentUserRegistry.PollingGroupProviderDelegate pollingGroupProvider, IServiceProvider serviceProvider)
            : base(descriptor, registry, pollingGroupProvider, serviceProvider)
        {
            _descriptor = descriptor;
            // Assigned before Initialize runs, so any overridden member that Initialize reaches
            // already sees the typed descriptor.
            Initialize();
        }

        public LocalizedString Identifier
        {
            get { return _descriptor.Identifier; }
        }

        public MatchCollection HighlightedIdentifierText
        {
            get
            {
                // Matches are returned only when the active highlight targets the Identifier
                // property; any other highlighted property, or no highlight, gives null.
                if (_descriptor.HighlightedProperty != null && _descriptor.HighlightedProperty.PropertyName == "Identifier")
                    return _descriptor.HighlightedProperty.MatchingTextValues;
                return null;
            }
        }

        public ToolControlViewModelBase.IdentifierPosition IdentifierPosition
        {
            get { return _descriptor.IdentifierPosition; }
        }

        public int MaxCharacterCount
        {
            get { return _descriptor.MaxCharacterCount; }
        }

        public bool AutoSizeValue
        {
            get { return _descriptor.AutoSizeValue; }
        }

        protected override string GetWriteConstraintString(IBasicOrArrayParameter parameter)
        {
            return parameter.GetWriteConstraintString();
        }

        public bool IsRowLayout
        {
            // True when the descriptor is parented by a ParameterGroupDescriptor.
            get { return _descriptor.IsParentedBy(typeof(ParameterGroupDescriptor)); }
        }

        /// <summary>
        /// Check if the value can be assigned to the parameter of the view model
        /// </summary>
        /// <param name="value">Value to validate</param>
        public bool CanCommitValue(object value)
        {
            // Only values coming from user editing are checked; any other value is accepted
            // unchecked.
            if (!IsUserChangingValue)
                return true;

            // ToString is called unconditionally, so value must not be null.
            var newValue = new TextValue(value.ToString(), CultureInfo.CurrentCulture);

            if (!Parameter.IsValidValue(newValue))
            {
                // For input abc the message reads "abc" in quotes, followed by the rejection text,
                // a blank line and the parameter's write constraint text.
                Error = String.Format("\"{0}\" is either too long or contains invalid characters.\n\n", value) + Parameter.GetWriteConstraintString();
                return false;
            }
            // On success the error is reset to the text mapped from the current Status rather than
            // to an empty string.
            Error = ParameterStatusTextImageMap.GetText(Status);
            return true;
        }

        /// <summary>
        /// Performs the operations necessary to assign the given value to the parameter of the view model
        /// </summary>
        /// <param name="value">Value to assign</param>
        public void CommitValue(object value)
        {
            try
            {
                var val = new TextValue(value.ToString(), CultureInfo.CurrentCulture);

                // The local value is set from the TextValue's string form before the write, so the
                // control shows the edit at once.
                SetValue(val.AsString());

                WriteValue(val);
            }
            catch (Exception e)
            {
                // The cast expects the service provider to supply a UserInteractionProvider; the
                // user is told only when it exposes a UserInteraction.
                var userInteraction = ((UserInteractionProvider) GetService(typeof (UserInteractionProvider))).UserInteraction;
                if (userInteraction != null)
                    userInteraction.InformUser("Edit failed", e.Message);

                // Any failure in conversion, local update or write ends here and marks the write
                // as finished without success.
                WriteFinished(false);
            }
        }

        protected override void SetValue(IBasicOrArrayParameter parameter)
        {
            SetValue(ValueAsString(parameter));
            SignalPropertyChanged("ParameterValue");
        }

        protected override void ParameterAssigned(IBasicOrArrayParameter parameter)
        {
            SignalPropertyChanged("ParameterValue");
        }

        protected override void ParameterUnassigned()
        {
            SignalPropertyChanged("ParameterValue");
        }

        protected override bool ParameterIsCompatible(IBasicOrArrayParameter parameter)
        {
            // Only parameters whose data type is described by a StringDescriptor can be bound.
            return parameter.Descriptor.DataTypeDescriptor is StringDescriptor;
        }

        protected override HelpInformationDescriptorViewModel CreateHelpInformationViewModel()
        {
            return new HelpInformationDescriptorViewModel(_descriptor.HelpInformation, ServiceProvider, () =>
                                                                                                            {
                                                                                                                // The text is computed on demand: the descriptor's
                                                                                                                // own description, unless UseSidDescription is set,
                                                                                                                // in which case it is built from the bound
                                                                                                                // parameter's description, or from null when no
                                                                                                                // parameter is bound.
                                                                                                                if (!_descriptor.HelpInformation.UseSidDescription)
                                                                                                                    return _descriptor.HelpInformation.Description;
                                                                                                                return _descriptor.HelpInformation.GetSidDescription(Parameter?.Descriptor?.Description);
                                                                                                            });
        }

        protected override void OnStatusChanged(ParameterStatus newStatus)
        {
            base.OnStatusChanged(newStatus);
            SignalPropertyChanged("ParameterValue");
        }

        protected override void DescriptorPropertyChanged(PropertyChangedEventArgs e)
        {
            base.DescriptorPropertyChanged(e);

            // A renamed parameter raises AutoSizeValue only while auto sizing is on.
            if (e.PropertyName == "ParameterName" && AutoSizeValue)
            {
                SignalPropertyChanged("AutoSizeValue");
            }
            else if (e.PropertyName == "HighlightedProperty")
            {
                SignalPropertyChanged("HighlightedIdentifierText");
            }
        }
    }
}
