/*
 * The two legend placements: to the right or at the bottom.
 */
namespace Obtanix.ToolKit.Tool
{
public enum LegendPosition
{
    Right,
    Bottom
}
}
