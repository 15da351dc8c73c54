// Written for this build: Automation's own ProgressUpdatedAction, missing from the first commit: the handler of
// ProgressAdapter.ProgressUpdated.
namespace Obtanix.Automation
{
    public delegate void ProgressUpdatedAction(string message, int count, int total);
}
