/*
 * Produces named UserSettings from state, and restores state from such settings.
 */
using MotoSim.Common.Settings;

namespace BelvoRo.Core.Interfaces
{
    public interface ISupportsUserSettings
    {
        UserSettings GetSettings(string name);
        void RestoreFromSettings(UserSettings settings);
    }
}
