/*
 * Generic edit operation: a typed, settable new value plus undo, redo and the edited property
 * name.
 */
namespace Obtanix.ToolKit.Tool.UndoRedo
{
public interface IEditOperation<T> : IChangeOperation, INonGenericEditOperation
{
    T NewValue { get; set; }
}
}
