using System.Collections.Generic;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    /// <summary>
    /// Where in the tool graph a search result lies.
    /// </summary>
    public class ToolGraphNodeSearchInfo
    {
        public ToolGraphNodeSearchInfo(Node node, Stack<Node> parents)
        {
        }
    }
}
