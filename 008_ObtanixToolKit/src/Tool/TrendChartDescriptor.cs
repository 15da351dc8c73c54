using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The trend chart control.
    /// </summary>
    public class TrendChartDescriptor : Node
    {
    }
}
