using System;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// What a control's help button shows.
    /// </summary>
    public class HelpInformationDescriptorViewModel
    {
        readonly HelpInformationDescriptor _helpInformation;
        readonly Func<LocalizedString> _getDescription;

        /// <summary>
        /// The description comes from the given function, so the owner decides between its own text
        /// and the SID's.
        /// </summary>
        public HelpInformationDescriptorViewModel(HelpInformationDescriptor helpInformation, IServiceProvider serviceProvider, Func<LocalizedString> getDescription)
        {
            _helpInformation = helpInformation;
            _getDescription = getDescription;
        }

        public LocalizedString Description
        {
            get { return _getDescription(); }
        }

        public string HelpLink
        {
            get { return _helpInformation.HelpLink; }
        }
    }
}
