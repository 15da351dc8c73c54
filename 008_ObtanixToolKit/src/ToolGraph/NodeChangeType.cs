/*
 * Kinds of node change: added, removed, or a property changed.
 */
namespace Obtanix.ToolKit.ToolGraph
{
public enum NodeChangeType
{
    Added,
    Removed,
    PropertyChanged
}
}
