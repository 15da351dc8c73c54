using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The frame that lays controls out as rows.
    /// </summary>
    public class ParameterGroupDescriptor : Node
    {
    }
}
