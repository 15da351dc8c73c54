// Written for this build: the ToolKit's own Page, one page of a tool, missing from the first commit.
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class Page : Node
    {
    }
}
