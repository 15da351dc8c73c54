// Written for this build: the ToolKit's own ToolGraphNodeSearchInfo, where in the tool graph a search result lies, missing from the first commit.
using System.Collections.Generic;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Search
{
    public class ToolGraphNodeSearchInfo
    {
        /// <summary>
        /// The parents are copied, so the path stays as it was when the node was found.
        /// </summary>
        public ToolGraphNodeSearchInfo(Node node, Stack<Node> parents)
        {
            Node = node;
            Parents = parents.ToArray();
        }

        public Node Node { get; }

        /// <summary>The node's ancestors, nearest first.</summary>
        public Node[] Parents { get; }
    }
}
