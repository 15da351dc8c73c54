// Stand-in for MotoSim.Common.IO.MatFileWriter (MotoSim library): writes arrays to a MATLAB
// MAT-file (Level 5 format, see MatFormat).
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace MotoSim.Common.IO
{
    public class MatFileWriter : IDisposable
    {
        private BinaryWriter mWriter;

        /// <summary>
        /// Creates the file and writes its header; headerText (at most 116 characters are kept)
        /// replaces the default descriptive text.
        /// </summary>
        public MatFileWriter(string fileName, string headerText = null)
        {
            byte[] header = new byte[MatFormat.HeaderLength];
            string text = headerText ?? string.Format(CultureInfo.InvariantCulture,
                "MATLAB 5.0 MAT-file, Created on: {0:ddd MMM dd HH:mm:ss yyyy}", DateTime.Now);

            // 116 bytes of text padded with spaces, 8 bytes of subsystem data offset (none),
            // version 0x0100 and the endian indicator "IM" (little-endian).
            for (int i = 0; i < 116; i++)
                header[i] = (byte)' ';
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, 116), header, 0);
            header[125] = 0x01;
            header[126] = (byte)'I';
            header[127] = (byte)'M';

            mWriter = new BinaryWriter(File.Create(fileName));
            mWriter.Write(header);
        }

        public void Write(MatArray array)
        {
            MatFormat.WriteMatrix(mWriter, array, array.Name);
        }

        public void Dispose()
        {
            mWriter?.Dispose();
            mWriter = null;
        }
    }
}
