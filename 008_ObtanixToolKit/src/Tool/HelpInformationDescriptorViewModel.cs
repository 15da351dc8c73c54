// Written for this build: the ToolKit's own HelpInformationDescriptorViewModel, what a control's help button shows, missing from the first commit.
using System;
using Obtanix.Localize;

namespace Obtanix.ToolKit.Tool
{
    public class HelpInformationDescriptorViewModel
    {
        public HelpInformationDescriptorViewModel(HelpInformationDescriptor helpInformation, IServiceProvider serviceProvider, Func<LocalizedString> getDescription)
        {
        }
    }
}
