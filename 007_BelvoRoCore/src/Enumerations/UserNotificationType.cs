/*
 * Notification levels: Information is 0, Warning 1 and Error 2.
 */
namespace BelvoRo.Core.Enumerations
{
    public enum UserNotificationType
    {
        Information,
        Warning,
        Error
    }
}
