namespace Obtanix.ToolKit.Tool.Threshold
{
    /// <summary>
    /// The colour of a threshold line on a bar chart.
    /// </summary>
    public enum ThresholdLineColor
    {
    }
}
