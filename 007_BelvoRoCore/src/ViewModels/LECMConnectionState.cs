/*
 * Connection states in order: Offline (0), Initializing (1), Online (2).
 */
namespace BelvoRo.Core.ViewModels
{
    public enum LECMConnectionState
    {
        Offline,
        Initializing,
        Online,
    }
}
