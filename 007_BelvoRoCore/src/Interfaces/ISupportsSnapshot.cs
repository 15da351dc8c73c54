/*
 * Bindable commands that take a snapshot and clear it.
 */
using System.Windows.Input;

namespace BelvoRo.Core.Interfaces
{
    public interface ISupportsSnapshot
    {
        ICommand SnapCommand { get; }
        ICommand ClearSnapCommand { get; }
    }
}
