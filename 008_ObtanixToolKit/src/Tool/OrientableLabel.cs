namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// The label control that draws a ToolLabelDescriptor.
    /// </summary>
    public class OrientableLabel
    {
        public enum StringFormats
        {
        }
    }
}
