// Stands in for the Obtanix SDK: Obtanix.Utility.DataStream, reads and writes device-encoded numbers on a stream in either byte order.
using System;
using System.IO;
using System.Text;

namespace Obtanix.Utility
{
    public class DataStream : IDisposable
    {
        readonly Stream _stream;
        readonly bool _isLittleEndian;
        readonly bool _ownsStream;

        /// <summary>
        /// With ownsStream set, disposing this closes the underlying stream.
        /// </summary>
        public DataStream(Stream stream, bool isLittleEndian, bool ownsStream)
        {
            _stream = stream;
            _isLittleEndian = isLittleEndian;
            _ownsStream = ownsStream;
        }

        protected Stream BaseStream
        {
            get { return _stream; }
        }

        public long Length
        {
            get { return _stream.Length; }
        }

        public long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public void WriteUInt8(byte value)
        {
            _stream.WriteByte(value);
        }

        public void WriteUInt16(ushort value)
        {
            WriteNumber(value, 2);
        }

        public void WriteInt32(int value)
        {
            WriteNumber(unchecked((uint)value), 4);
        }

        public void WriteUInt32(uint value)
        {
            WriteNumber(value, 4);
        }

        public void WriteBytes(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// A string goes as its UTF-8 byte count (two bytes) and then the bytes.
        /// </summary>
        public void WriteString(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt16((ushort)bytes.Length);
            WriteBytes(bytes);
        }

        public byte ReadUInt8()
        {
            int value = _stream.ReadByte();
            if (value < 0)
                throw new EndOfStreamException();
            return (byte)value;
        }

        public ushort ReadUInt16()
        {
            return (ushort)ReadNumber(2);
        }

        public int ReadInt32()
        {
            return unchecked((int)ReadNumber(4));
        }

        public uint ReadUInt32()
        {
            return (uint)ReadNumber(4);
        }

        public byte[] ReadBytes(int count)
        {
            var bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(bytes, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return bytes;
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes(ReadUInt16()));
        }

        public void Dispose()
        {
            if (_ownsStream)
                _stream.Dispose();
        }

        /// <summary>Writes the low byteCount bytes of the value in the stream's byte order.</summary>
        public void WriteNumber(ulong value, int byteCount)
        {
            for (int i = 0; i < byteCount; i++)
            {
                int shift = 8 * (_isLittleEndian ? i : byteCount - 1 - i);
                _stream.WriteByte((byte)(value >> shift));
            }
        }

        public ulong ReadNumber(int byteCount)
        {
            ulong value = 0;
            for (int i = 0; i < byteCount; i++)
            {
                int shift = 8 * (_isLittleEndian ? i : byteCount - 1 - i);
                value |= (ulong)ReadUInt8() << shift;
            }
            return value;
        }
    }
}
