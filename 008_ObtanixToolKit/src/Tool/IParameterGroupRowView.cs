/*
 * Contract for a row view that can drop its size and location bindings.
 */
namespace Obtanix.ToolKit.Tool
{
public interface IParameterGroupRowView
{
    void ClearSizeLocationBindings();
}
}
