namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The direction a bar chart's bars grow.
    /// </summary>
    public enum ChartOrientation
    {
    }
}
