namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// Which parameter values show a page.
    /// </summary>
    public class PageVisibilityMap
    {
    }
}
