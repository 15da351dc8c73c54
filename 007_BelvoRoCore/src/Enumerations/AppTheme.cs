/*
 * Two theme choices; Light is value 0 and so the default.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum AppTheme
    {
        Light,
        Dark
    }
}
