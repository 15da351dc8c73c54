// Written for this build: the ToolKit's own SwitchablePanel, one of the panels a switchable panel view chooses from, missing from the first commit.
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class SwitchablePanel : Node
    {
    }
}
