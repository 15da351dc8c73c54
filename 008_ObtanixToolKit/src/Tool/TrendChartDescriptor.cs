// Written for this build: the ToolKit's own TrendChartDescriptor, the trend chart control, missing from the first commit.
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    public class TrendChartDescriptor : Node
    {
    }
}
