// Written for this build: the ToolKit's own ChartOrientation, the direction a bar chart's bars grow, missing from the first commit.
namespace Obtanix.ToolKit.Tool
{
    public enum ChartOrientation
    {
    }
}
