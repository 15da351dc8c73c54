using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// One page of a tool.
    /// </summary>
    public class Page : Node
    {
    }
}
