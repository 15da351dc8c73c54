/*
 * Records whether options are uninitialized or where their first values came from.
 */
namespace Obtanix.ToolKit.ToolOptions
{
public enum OptionsInitalizationStatus
{
    NotInitialized,
    InitializedFromWpf,
    InitializedDefault,
    InitializedFromOptionFile
}
}
