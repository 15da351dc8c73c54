// Stand-in for MotoSim.Common.IO.TextWriter (MotoSim library, not System.IO.TextWriter): builds
// delimited text in a buffer and writes it to a file on FlushBuffer and on Dispose.
using System;
using System.IO;
using System.Text;

namespace MotoSim.Common.IO
{
    public class TextWriter : IDisposable
    {
        #region Fields

        private readonly string mDelimiter;
        private readonly StringBuilder mBuffer = new StringBuilder();
        private StreamWriter mWriter;

        #endregion

        #region Construction

        /// <summary>
        /// Creates (or overwrites) the file.
        /// </summary>
        public TextWriter(string fileName, string delimiter)
        {
            mDelimiter = delimiter;
            mWriter = new StreamWriter(fileName, false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a field, followed by the delimiter unless appendDelimiter is false (last field).
        /// </summary>
        public void Buffer(string value, bool appendDelimiter = true)
        {
            mBuffer.Append(value);
            if (appendDelimiter)
                mBuffer.Append(mDelimiter);
        }

        /// <summary>
        /// Adds a field and ends the line.
        /// </summary>
        public void BufferLine(string value, bool appendDelimiter = false)
        {
            Buffer(value, appendDelimiter);
            mBuffer.AppendLine();
        }

        /// <summary>
        /// Ends the line, after a delimiter when appendDelimiter is true.
        /// </summary>
        public void BufferNewLine(bool appendDelimiter = false)
        {
            BufferLine(string.Empty, appendDelimiter);
        }

        /// <summary>
        /// Writes the buffered text to the file and empties the buffer.
        /// </summary>
        public void FlushBuffer()
        {
            mWriter.Write(mBuffer.ToString());
            mWriter.Flush();
            mBuffer.Clear();
        }

        public void Dispose()
        {
            if (mWriter != null)
            {
                FlushBuffer();
                mWriter.Dispose();
                mWriter = null;
            }
        }

        #endregion
    }
}
