// Stand-in for MotoSim.Common.IO.MatFileReader and MatLazyLoadedArray (MotoSim library): lists the
// arrays of a MATLAB MAT-file (Level 5 format, little-endian, see MatFormat) by name and class and
// loads a double matrix when asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MotoSim.Common.IO
{
    public class MatFileReader : IDisposable
    {
        private readonly string mFileName;
        private BinaryReader mReader;

        public MatFileReader(string fileName)
        {
            mFileName = fileName;
            mReader = new BinaryReader(File.OpenRead(fileName));

            byte[] header = mReader.ReadBytes(MatFormat.HeaderLength);
            if ((header.Length < MatFormat.HeaderLength) || (header[126] != 'I') || (header[127] != 'M'))
                throw new InvalidDataException(string.Format("{0} is not a little-endian Level 5 MAT-file.", fileName));
        }

        /// <summary>
        /// The top-level arrays that match the predicate. Each one loads its data from the file
        /// when Load is called, also after this reader is disposed.
        /// </summary>
        public IEnumerable<MatLazyLoadedArray> ReadFiltered(Func<MatLazyLoadedArray, bool> predicate)
        {
            List<MatLazyLoadedArray> arrays = new List<MatLazyLoadedArray>();
            Stream stream = mReader.BaseStream;

            stream.Position = MatFormat.HeaderLength;
            while (stream.Position + 8 <= stream.Length)
            {
                long start = stream.Position;
                int type = mReader.ReadInt32();
                int size = mReader.ReadInt32();

                if ((type == MatFormat.miMATRIX) && (size > 0))
                {
                    MatFileArrayClasses arrayClass;
                    int[] dimensions;
                    string name;

                    MatFormat.ReadHead(mReader, out arrayClass, out dimensions, out name);
                    arrays.Add(new MatLazyLoadedArray(mFileName, start, name, arrayClass));
                }

                stream.Position = start + 8 + MatFormat.Padded(size);
            }

            return arrays.Where(predicate).ToList();
        }

        public void Dispose()
        {
            mReader?.Dispose();
            mReader = null;
        }
    }

    public class MatLazyLoadedArray
    {
        private readonly string mFileName;
        private readonly long mPosition;

        internal MatLazyLoadedArray(string fileName, long position, string name, MatFileArrayClasses arrayClass)
        {
            mFileName = fileName;
            mPosition = position;
            Name = name;
            Class = arrayClass;
        }

        public string Name { get; }

        public MatFileArrayClasses Class { get; }

        /// <summary>
        /// Reads the array from the file.
        /// </summary>
        public MatArray Load()
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(mFileName)))
            {
                reader.BaseStream.Position = mPosition;
                return MatFormat.ReadMatrix(reader);
            }
        }
    }
}
