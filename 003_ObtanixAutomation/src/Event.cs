namespace Obtanix.Automation
{
    /// <summary>
    /// One event held by a device (EventValue).
    /// </summary>
    public class Event
    {
    }
}
