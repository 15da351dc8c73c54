using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool.UndoRedo
{
    /// <summary>
    /// Undo sets the node's property back to the old value; Redo sets it to the new one.
    /// </summary>
    public class EditOperation<T> : IEditOperation<T>
    {
        readonly Node _node;

        public EditOperation(Node node, string propertyName, T oldValue, T newValue)
        {
            _node = node;
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; }

        public T OldValue { get; }

        public T NewValue { get; set; }

        public void Undo()
        {
            Apply(OldValue);
        }

        public void Redo()
        {
            Apply(NewValue);
        }

        protected virtual void Apply(T value)
        {
            _node.GetType().GetProperty(PropertyName).SetValue(_node, value, null);
        }

        protected Node Node
        {
            get { return _node; }
        }
    }
}
