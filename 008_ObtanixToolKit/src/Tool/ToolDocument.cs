// Written for this build: the ToolKit's own ToolDocument (only its image repository here), missing from the first commit.
using Obtanix.ToolKit.ImageRepresentations;

namespace Obtanix.ToolKit.Tool
{
    public class ToolDocument
    {
        static readonly ImageRepository _imageRepository = new ImageRepository();

        /// <summary>
        /// The repository of the open document, which pasted and inserted pictures join.
        /// </summary>
        public static ImageRepository ImageRepository
        {
            get { return _imageRepository; }
        }
    }
}
