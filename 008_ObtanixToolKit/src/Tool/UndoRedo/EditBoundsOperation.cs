using System.Drawing;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool.UndoRedo
{
    /// <summary>
    /// Keeps the whole rectangle before and after, whichever of Location or Size was edited.
    /// </summary>
    public class EditBoundsOperation : EditOperation<Rectangle>
    {
        public EditBoundsOperation(Node node, string propertyName, Rectangle oldBounds, Rectangle newBounds)
            : base(node, propertyName, oldBounds, newBounds)
        {
        }

        protected override void Apply(Rectangle bounds)
        {
            Node.GetType().GetProperty("Location").SetValue(Node, bounds.Location, null);
            Node.GetType().GetProperty("Size").SetValue(Node, bounds.Size, null);
        }
    }
}
