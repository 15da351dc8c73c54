// Written for this build: the ToolKit's own ThresholdLineColor, the colour of a threshold line on a bar chart, missing from the first commit.
namespace Obtanix.ToolKit.Tool.Threshold
{
    public enum ThresholdLineColor
    {
    }
}
