using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Obtanix.ToolKit.ImageRepresentations
{
    /// <summary>
    /// A picture as its encoded file bytes with its pixel size; two images are equivalent when
    /// size and bytes are equal, whatever their names.
    /// </summary>
    [Serializable]
    public class SerializableImage
    {
        readonly byte[] _data;
        readonly string _name;
        readonly int _width;
        readonly int _height;

        public SerializableImage(byte[] data, string name, int width, int height)
        {
            _data = data;
            _name = name;
            _width = width;
            _height = height;
        }

        public string Name
        {
            get { return _name; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public bool IsEquivalentTo(SerializableImage other)
        {
            return other != null && other._width == _width && other._height == _height && other._data.SequenceEqual(_data);
        }

        /// <summary>
        /// Hash of the size and bytes, equal for equivalent images.
        /// </summary>
        public int ContentHash
        {
            get
            {
                int hash = _width * 31 + _height;
                foreach (byte b in _data)
                    hash = hash * 31 + b;
                return hash;
            }
        }

        /// <summary>
        /// Decodes the picture for display at the given size.
        /// </summary>
        public BitmapImage GetBitmapImage(Size size)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(_data);
            bitmap.DecodePixelWidth = size.Width;
            bitmap.DecodePixelHeight = size.Height;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
    }
}
