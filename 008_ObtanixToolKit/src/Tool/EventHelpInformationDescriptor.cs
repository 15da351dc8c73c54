using System;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// Help for an event status control.
    /// </summary>
    [Serializable]
    public class EventHelpInformationDescriptor : HelpInformationDescriptor
    {
    }
}
