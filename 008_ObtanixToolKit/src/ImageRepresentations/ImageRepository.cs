using System.Collections.Generic;
using System.Linq;

namespace Obtanix.ToolKit.ImageRepresentations
{
    public class ImageRepository
    {
        readonly Dictionary<int, List<SerializableImage>> _images = new Dictionary<int, List<SerializableImage>>();

        /// <summary>
        /// Returns the stored equivalent image when there is one; otherwise stores and returns the
        /// given image.
        /// </summary>
        public SerializableImage Add(SerializableImage image)
        {
            SerializableImage stored = Find(image);
            if (stored != null)
                return stored;
            int hash = image.ContentHash;
            if (!_images.ContainsKey(hash))
                _images.Add(hash, new List<SerializableImage>());
            _images[hash].Add(image);
            return image;
        }

        /// <summary>
        /// Returns the stored equivalent image, or the given image itself when none is stored.
        /// </summary>
        public SerializableImage FindEquivalentImage(SerializableImage image)
        {
            return Find(image) ?? image;
        }

        SerializableImage Find(SerializableImage image)
        {
            List<SerializableImage> candidates;
            if (!_images.TryGetValue(image.ContentHash, out candidates))
                return null;
            return candidates.FirstOrDefault(image.IsEquivalentTo);
        }
    }
}
