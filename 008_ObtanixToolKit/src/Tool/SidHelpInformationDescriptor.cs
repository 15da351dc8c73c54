using System;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.ToolKit.Tool.UndoRedo;

namespace Obtanix.ToolKit.Tool
{
    [Serializable]
    public class SidHelpInformationDescriptor : HelpInformationDescriptor
    {
        bool _useSidDescription = true;

        public SidHelpInformationDescriptor(ToolParameterName toolParameterName)
        {
        }

        /// <summary>
        /// Copies the given help (when there is one) for another parameter.
        /// </summary>
        public SidHelpInformationDescriptor(SidHelpInformationDescriptor helpInformation, ToolParameterName toolParameterName)
            : this(toolParameterName)
        {
            if (helpInformation == null)
                return;
            _useSidDescription = helpInformation._useSidDescription;
            Description = helpInformation.Description;
            HelpLink = helpInformation.HelpLink;
        }

        /// <summary>
        /// When true the help shows the parameter's description from the SID instead of Description.
        /// </summary>
        public bool UseSidDescription
        {
            get { return _useSidDescription; }
            set
            {
                var operation = new EditOperation<bool>(this, "UseSidDescription", _useSidDescription, value);
                _useSidDescription = value;
                SignalPropertyChanged(operation);
            }
        }

        /// <summary>
        /// The SID's description as help text; no description gives an empty text.
        /// </summary>
        public LocalizedString GetSidDescription(string sidDescription)
        {
            return new LocalizedString(sidDescription ?? string.Empty);
        }
    }
}
