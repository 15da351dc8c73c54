// Written for this build: the ToolKit's own NodeEnumerator, the enumerator of a tool's pages that IPageCollection
// names, missing from the first commit; nothing in this build enumerates pages.
namespace Obtanix.ToolKit.ToolGraph
{
    public class NodeEnumerator<T> where T : Node
    {
    }
}
