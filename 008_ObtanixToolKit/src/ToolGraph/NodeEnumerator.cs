// Written for this build: the ToolKit's own NodeEnumerator, which walks the nodes of one type in a tool graph, missing from the first commit.
using System.Collections;
using System.Collections.Generic;

namespace Obtanix.ToolKit.ToolGraph
{
    public class NodeEnumerator<T> : IEnumerator<T> where T : Node
    {
        readonly IEnumerator<T> _nodes;

        public NodeEnumerator(IEnumerable<T> nodes)
        {
            _nodes = nodes.GetEnumerator();
        }

        public T Current
        {
            get { return _nodes.Current; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return _nodes.MoveNext();
        }

        public void Reset()
        {
            _nodes.Reset();
        }

        public void Dispose()
        {
            _nodes.Dispose();
        }
    }
}
