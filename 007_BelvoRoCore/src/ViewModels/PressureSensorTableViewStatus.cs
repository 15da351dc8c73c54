/*
 * Table status levels Valid, Warning and Error; Valid is the zero default.
 */
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public enum PressureSensorTableViewStatus
    {
        Valid,
        Warning,
        Error
    }
}
