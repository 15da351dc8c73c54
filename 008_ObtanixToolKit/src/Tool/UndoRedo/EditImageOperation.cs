using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool.UndoRedo
{
    /// <summary>
    /// The undo step for a change of picture.
    /// </summary>
    public class EditImageOperation : EditOperation<SerializableImage>
    {
        public EditImageOperation(Node node, string propertyName, SerializableImage oldImage, SerializableImage newImage)
            : base(node, propertyName, oldImage, newImage)
        {
        }
    }
}
