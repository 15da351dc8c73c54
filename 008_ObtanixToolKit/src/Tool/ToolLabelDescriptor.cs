// Written for this build: the ToolKit's own ToolLabelDescriptor, a text label on a page (only its text direction type here), missing from the first commit.
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class ToolLabelDescriptor : Node
    {
        public enum TextDir
        {
        }
    }
}
