namespace Obtanix.Automation
{
    /// <summary>
    /// The handler of ProgressAdapter.ProgressUpdated.
    /// </summary>
    public delegate void ProgressUpdatedAction(string message, int count, int total);
}
