/*
 * Non-generic view of an edit operation that exposes only the name of the edited property.
 */
namespace Obtanix.ToolKit.Tool.UndoRedo
{
public interface INonGenericEditOperation
{
    string PropertyName { get; }
}
}
