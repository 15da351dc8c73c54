/*
 * Contract for a change that can be undone and redone.
 */
namespace Obtanix.ToolKit.Tool.UndoRedo
{
public interface IChangeOperation
{
    void Undo();
    void Redo();
}
}
