namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// A chart bound given as a constant or a parameter.
    /// </summary>
    public class DoubleValueSourceDescriptor
    {
    }
}
