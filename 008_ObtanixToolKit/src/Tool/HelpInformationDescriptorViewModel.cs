using System;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// What a control's help button shows.
    /// </summary>
    public class HelpInformationDescriptorViewModel
    {
        public HelpInformationDescriptorViewModel(HelpInformationDescriptor helpInformation, IServiceProvider serviceProvider, Func<LocalizedString> getDescription)
        {
        }
    }
}
