/*
 * Checks that images read from a legacy serialization store are shared: pixel-equal pictures come
 * back as one SerializableImage instance. Each test fills one SerializationInfo with entries named
 * after a field and then asks the deserializer for images. The second test uses a context with
 * layout number 23 instead of 40. It shows that a switchable image set is handed to its setter
 * only once the context signals that reading has finished, and that it then reuses the instance
 * read earlier.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.LegacyUISerialization;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.Tool.Serialization;
using Xunit;

namespace Obtanix.ToolKit.Tests
{
    public class LegacyUIDeserializerTests
    {
        readonly LegacyUIDeserializer _deserializer = new LegacyUIDeserializer();
        /// <summary>
        /// One SerializationInfo serves every Read in a test, so each field name may be used only
        /// once, because AddValue rejects a name it already holds.
        /// </summary>
        readonly SerializationInfo _info = new SerializationInfo(typeof(object), new FormatterConverter());

        /// <summary>
        /// A 3x2 bitmap cleared to one color: two calls with the same color give distinct Bitmap
        /// objects with equal pixels, which is what sharing is judged on.
        /// </summary>
        static Bitmap Picture(Color color)
        {
            var bitmap = new Bitmap(3, 2);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.Clear(color);
            return bitmap;
        }

        SerializableImage Read(string field, Color color)
        {
            _info.AddValue(field + ".Image", Picture(color), typeof(Image));
            _info.AddValue(field + ".ImageName", field);
            return _deserializer.DeserializeImage(field, _info, new ToolKitDocumentSerializationContext(40, _deserializer));
        }

        [Fact]
        public void EqualImagesShareOneInstance()
        {
            SerializableImage first = Read("A", Color.Red);
            Assert.Same(first, Read("B", Color.Red));
            Assert.NotSame(first, Read("C", Color.Blue));
        }

        [Fact]
        public void SwitchableImageSetOfAnOlderLayoutGetsTheSharedInstancesWhenTheDocumentIsRead()
        {
            SerializableImage red = Read("A", Color.Red);
            var context = new ToolKitDocumentSerializationContext(23, _deserializer);
            _info.AddValue("_toolKitImage.Images", new Dictionary<string, Image> { { "True", Picture(Color.Red) } });
            var descriptor = new SwitchableImageDescriptor(new ToolParameterName(null, new ParameterName("Lamp")), SwitchableImageDescriptorTests.Boolean("Lamp"));
            Dictionary<string, SerializableImage> images = null;
            _deserializer.DeserializeSwitchableImageImages(descriptor, set => images = set, _info, context);
            // The setter has not run yet; the set stays pending until the finish signal below.
            Assert.Null(images);

            context.SignalDeserializationFinished();
            Assert.Same(red, images["True"]);
        }
    }
}
