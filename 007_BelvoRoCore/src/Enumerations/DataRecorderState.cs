/*
 * Recorder states; an unset value reads as Stopped, which is 0.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum DataRecorderState
    {
        Stopped,
        Suspended,
        Running
    }
}
