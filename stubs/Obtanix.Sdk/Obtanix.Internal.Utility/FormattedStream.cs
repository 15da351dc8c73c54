// Stands in for the Obtanix SDK (Obtanix.Internal.Utility): a file stream that starts with a header naming its
// format type and format version, so a reader can tell what the file holds before reading it.
using System;
using System.IO;

namespace Obtanix.Internal.Utility
{
    public class FormattedStream
    {
        public enum FormatTypes : ulong
        {
            DataLog = 1,
            DataLogPartial = 2
        }

        /// <summary>"OBTXFMT" and a zero: marks a formatted file.</summary>
        static readonly byte[] Signature = { 0x4F, 0x42, 0x54, 0x58, 0x46, 0x4D, 0x54, 0x00 };
        /// <summary>Signature, format type (8 bytes), format version (2 bytes).</summary>
        public const int HeaderSize = 18;

        readonly Stream _stream;

        /// <summary>
        /// Opens a formatted stream: reads and checks the header; the stream is left after it.
        /// </summary>
        public FormattedStream(Stream stream)
        {
            _stream = stream;
            var reader = new BinaryReader(stream);
            byte[] signature = reader.ReadBytes(Signature.Length);
            for (int i = 0; i < Signature.Length; i++)
            {
                if (signature.Length != Signature.Length || signature[i] != Signature[i])
                    throw new FormatException("Not a formatted file.");
            }
            FormatType = reader.ReadUInt64();
            FormatVersion = reader.ReadUInt16();
        }

        /// <summary>
        /// Starts a formatted stream: writes the header at the start of the (empty) stream.
        /// </summary>
        public FormattedStream(Stream stream, FormatTypes formatType, ushort formatVersion)
        {
            _stream = stream;
            FormatType = (ulong)formatType;
            FormatVersion = formatVersion;
            var writer = new BinaryWriter(stream);
            writer.Write(Signature);
            writer.Write(FormatType);
            writer.Write(FormatVersion);
            writer.Flush();
        }

        public ulong FormatType { get; }

        public ushort FormatVersion { get; }

        /// <summary>The file, for reading and writing the content after the header.</summary>
        public Stream Stream
        {
            get { return _stream; }
        }

        public void Close()
        {
            _stream.Close();
        }
    }
}
