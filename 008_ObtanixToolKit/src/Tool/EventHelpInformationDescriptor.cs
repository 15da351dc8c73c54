// Written for this build: the ToolKit's own EventHelpInformationDescriptor, help for an event status control, missing from the first commit.
using System;

namespace Obtanix.ToolKit.Tool
{
    [Serializable]
    public class EventHelpInformationDescriptor : HelpInformationDescriptor
    {
    }
}
