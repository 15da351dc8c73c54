using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// One of the panels a switchable panel view chooses from.
    /// </summary>
    public class SwitchablePanel : Node
    {
    }
}
