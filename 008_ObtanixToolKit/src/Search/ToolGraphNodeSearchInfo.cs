// Written for this build: the ToolKit's own ToolGraphNodeSearchInfo, where in the tool graph a search result lies, missing from the first commit.
using System.Collections.Generic;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    public class ToolGraphNodeSearchInfo
    {
        public ToolGraphNodeSearchInfo(Node node, Stack<Node> parents)
        {
        }
    }
}
