// Written for this build: the ToolKit's own EditImageOperation, the undo step for a change of picture, missing from the first commit.
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool.UndoRedo
{
    public class EditImageOperation : EditOperation<SerializableImage>
    {
        public EditImageOperation(Node node, string propertyName, SerializableImage oldImage, SerializableImage newImage)
            : base(node, propertyName, oldImage, newImage)
        {
        }
    }
}
