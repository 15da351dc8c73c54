// Written for this build: the ToolKit's own ParameterGroupDescriptor, the frame that lays controls out as rows, missing from the first commit.
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class ParameterGroupDescriptor : Node
    {
    }
}
