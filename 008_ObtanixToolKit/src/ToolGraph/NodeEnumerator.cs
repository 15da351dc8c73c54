namespace Obtanix.ToolKit.ToolGraph
{
    /// <summary>
    /// The enumerator of a tool's pages that IPageCollection names.
    /// </summary>
    public class NodeEnumerator<T> where T : Node
    {
    }
}
