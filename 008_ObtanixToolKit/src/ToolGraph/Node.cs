using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Obtanix.ToolKit.Tool.UndoRedo;
using Obtanix.Utility;

namespace Obtanix.ToolKit.ToolGraph
{
    /// <summary>
    /// A node of the tool graph: it owns child nodes, answers services through its parent chain,
    /// raises property changes, and serializes its children.
    /// </summary>
    [Serializable]
    public class Node : ISerializable, INotifyPropertyChanged, IDisposable, IServiceProvider
    {
        #region Fields
        List<Node> _children = new List<Node>();
        bool _isShared;
        [NonSerialized] Node _parent;
        [NonSerialized] IServiceProvider _serviceProvider;
        [NonSerialized] int _aggregationDepth;
        #endregion

        #region Constructors
        public Node()
        {
        }

        protected Node(SerializationInfo info, StreamingContext context)
        {
            _children = info.Get<List<Node>>("_children");
            _isShared = info.GetBoolean("_isShared");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_children", _children);
            info.AddValue("_isShared", _isShared);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties
        public IEnumerable<Node> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// True when the node sits on a shared page and so appears in more than one place.
        /// </summary>
        public bool IsShared
        {
            get { return _isShared; }
            set { _isShared = value; }
        }

        /// <summary>
        /// Services for this node and its descendants; a node without one asks its parent.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            set { _serviceProvider = value; }
        }
        #endregion

        #region Methods
        public void AddChild(Node child)
        {
            _children.Add(child);
            child._parent = this;
        }

        public object GetService(Type serviceType)
        {
            if (_serviceProvider != null)
                return _serviceProvider.GetService(serviceType);
            return _parent?.GetService(serviceType);
        }

        /// <summary>
        /// True when some ancestor of this node is of the given type.
        /// </summary>
        public bool IsParentedBy(Type type)
        {
            for (Node node = _parent; node != null; node = node._parent)
            {
                if (type.IsInstanceOfType(node))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the renderer about this node; a node type the renderer has no method for is
        /// rendered as unsupported.
        /// </summary>
        public virtual void Specify(IGraphRenderer renderer)
        {
            renderer.RenderUnsupportedControl(this);
        }

        public virtual void DeserializationFinished()
        {
            foreach (Node child in _children)
                child.DeserializationFinished();
        }

        public virtual void Dispose()
        {
            foreach (Node child in _children)
                child.Dispose();
        }

        protected void SignalPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the change of the property the operation edited. The undo history that keeps
        /// the operation belongs to the tool editor.
        /// </summary>
        protected void SignalPropertyChanged(IChangeOperation operation)
        {
            SignalPropertyChanged(((INonGenericEditOperation)operation).PropertyName);
        }

        /// <summary>
        /// Changes signalled until the matching End form one step for the undo history; the calls
        /// nest.
        /// </summary>
        protected void BeginAggregatingChangeOperations(string name)
        {
            _aggregationDepth++;
        }

        protected void EndAggregatingChangeOperations()
        {
            _aggregationDepth--;
        }
        #endregion
    }
}
