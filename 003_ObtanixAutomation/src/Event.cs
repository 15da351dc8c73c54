// Written for this build: Automation's own Event, missing from the first commit: one event held by a device (EventValue).
namespace Obtanix.Automation
{
    public class Event
    {
    }
}
