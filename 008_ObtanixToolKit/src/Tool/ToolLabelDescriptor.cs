using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// A text label on a page.
    /// </summary>
    public class ToolLabelDescriptor : Node
    {
        public enum TextDir
        {
        }
    }
}
