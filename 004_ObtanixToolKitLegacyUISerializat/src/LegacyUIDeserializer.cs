/*
 * Rebuilds images from older serialized UI data, choosing the stored keys by document version and
 * recording the results in a shared image repository. Single images are converted and added at
 * once. Switchable image sets are first parked in the serialization context with a callback per
 * descriptor. When the context reports that deserialization has finished, each parked set is
 * turned into repository images and handed to its callback.
 */
using Obtanix.DataAccess;
using Obtanix.DataAccess.Serialization;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Obtanix.ToolKit.LegacyUISerialization
{
    /// <summary>
    /// Used to deserialize legacy UI.
    /// </summary>
    public class LegacyUIDeserializer : ILegacyUIDeserializer
    {
        /// <summary>
        /// Holds every image added by DeserializeImage; switchable sets are later matched against
        /// it through FindEquivalentImage.
        /// </summary>
        private readonly ImageRepository _imageRepository = new ImageRepository();
        public ImageRepository ImageRepository
        {
            get { return _imageRepository; }
        }

        /// <summary>
        /// Keyed by descriptor, so Dictionary.Add throws if the same descriptor is registered
        /// twice.
        /// </summary>
        private Dictionary<SwitchableImageDescriptor, Action<Dictionary<string, SerializableImage>>> _switchableImageDescriptorCallbacks = new Dictionary<SwitchableImageDescriptor, Action<Dictionary<string, SerializableImage>>>();

        /// <summary>
        /// Never reset, so only the first context passed in gets the finished handler attached.
        /// </summary>
        private bool _deserializationFinishedListenerAdded;

        public SerializableImage DeserializeImage(string name, SerializationInfo info, DocumentSerializationContext tdsContext)
        {
            Image image;
            string imageName;

            // Up to version 24 the image sits under the bare name with no stored name, so "Image"
            // is used instead. For example, name "Icon" at version 25 reads "Icon.Image" and
            // "Icon.ImageName".
            if (tdsContext.Version <= 24)
            {
                image = (Image)info.GetValue(name, typeof(Image));
                // A missing image returns null before anything reaches the repository.
                if (image == null) return null;
                imageName = "Image";
            }
            else
            {
                image = (Image)info.GetValue(name + ".Image", typeof(Image));
                if (image == null) return null;
                imageName = info.GetString(name + ".ImageName");
            }

            // Refactor code to discard transient graphical attributes of image and just serialize the actual Width and Height
            var bitmap = new Bitmap(image, image.Size);
            // Width and height come from the bitmap copy, matching the bytes that ImageConverter
            // encodes.
            return _imageRepository.Add(new SerializableImage(ConvertToByteArray(bitmap), imageName, bitmap.Width, bitmap.Height));
        }

        public void DeserializeSwitchableImageImages(SwitchableImageDescriptor descriptor, Action<Dictionary<string, SerializableImage>> setImages, SerializationInfo info, DocumentSerializationContext tdsContext)
        {
            // The stash key records the dictionary type: Bitmap values under
            // "_toolKitImage.Bitmaps" up to version 21, Image values under "_toolKitImage.Images"
            // after that.
            if (tdsContext.Version <= 21)
            {
                // Put off setting the images until the end. Before the switchable image is done deserializing it's possible that not all of the
                // otherImages are deserialized. We'll assume the descriptor is still sitting around at the end so we can use it to locate the actual switchable image and
                // set it's images appropriately. This is a limitation which allows about one level max depth.
                tdsContext.StoreTemporary(info.GetValue("_toolKitImage.Images", typeof(Dictionary<string, Bitmap>)), descriptor, "_toolKitImage.Bitmaps");
                AddDeserializationFinishedListener(tdsContext);
            }
            else
            {
                tdsContext.StoreTemporary(info.Get<Dictionary<string, Image>>("_toolKitImage.Images"), descriptor, "_toolKitImage.Images");
                AddDeserializationFinishedListener(tdsContext);
            }
            // The callback is not run here; it waits for the finished event.
            _switchableImageDescriptorCallbacks.Add(descriptor, setImages);
        }

        private void DeserializationFinished(DocumentSerializationContext context)
        {
            // Each recorded descriptor is processed, in the dictionary's enumeration order.
            foreach (var item in _switchableImageDescriptorCallbacks)
            {
                FinishSwitchableImageDeserialization(context, item.Key, item.Value);
            }
        }

        private void AddDeserializationFinishedListener(DocumentSerializationContext tdsContext)
        {
            if (_deserializationFinishedListenerAdded) return;
            tdsContext.DeserializationFinished += DeserializationFinished;
            _deserializationFinishedListenerAdded = true;
        }

        private byte[] ConvertToByteArray(Image image)
        {
            var converter = new ImageConverter();
            return (byte[])converter.ConvertTo(image, typeof(byte[]));
        }

        private void FinishSwitchableImageDeserialization(DocumentSerializationContext context, SwitchableImageDescriptor descriptor, Action<Dictionary<string, SerializableImage>> setImages)
        {
            var images = new Dictionary<string, SerializableImage>();

            // The Bitmaps stash is tried first. If it is absent, the Images stash is used. If
            // neither exists, the method returns without calling setImages.
            var bitmaps = context.RetrieveTemporary(descriptor, "_toolKitImage.Bitmaps") as Dictionary<string, Bitmap>;
            if (bitmaps != null)
            {
                foreach (var pair in bitmaps)
                {
                    var bitmap = pair.Value;
                    // Each entry is re-encoded and looked up in the repository rather than added,
                    // so the result depends on images DeserializeImage already stored.
                    var serializableImage = _imageRepository.FindEquivalentImage(
                        new SerializableImage(ConvertToByteArray(bitmap), pair.Key, bitmap.Width, bitmap.Height));
                    images.Add(pair.Key, serializableImage);
                }
            }
            else
            {
                var allImages = context.RetrieveTemporary(descriptor, "_toolKitImage.Images") as Dictionary<string, Image>;
                if (allImages == null) return;
                foreach (var pair in allImages)
                {
                    var img = pair.Value;
                    images.Add(pair.Key,
                        _imageRepository.FindEquivalentImage(new SerializableImage(ConvertToByteArray(img), pair.Key, img.Width, img.Height)));
                }
            }

            // Keys in the dictionary passed on are the original image names from the stash.
            setImages(images);
        }
    }
}
