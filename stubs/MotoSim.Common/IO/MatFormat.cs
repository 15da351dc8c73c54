// Stand-in for MotoSim.Common.IO (MotoSim library): the MAT-file Level 5 format shared by
// MatFileWriter and MatFileReader, written from the published format description. Little-endian;
// a file is a 128-byte header followed by data elements (8-byte tag: type and byte count, then
// the data, padded to 8 bytes). An array is a miMATRIX element holding the array flags (class),
// the dimensions, the name and the data: doubles as miDOUBLE, text as miUINT16, a struct as the
// field name length, the field names and one unnamed miMATRIX per field.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace MotoSim.Common.IO
{
    internal static class MatFormat
    {
        #region Constants

        public const int HeaderLength = 128;

        public const int miINT8 = 1, miUINT16 = 4, miINT32 = 5, miUINT32 = 6, miDOUBLE = 9, miMATRIX = 14;

        #endregion

        #region Writing

        public static void WriteMatrix(BinaryWriter writer, MatArray array, string name)
        {
            using (MemoryStream content = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(content))
            {
                WriteElement(w, miUINT32, Int32Bytes((int)array.Class, 0));

                if (array is MatDoubleMatrix)
                {
                    MatDoubleMatrix matrix = (MatDoubleMatrix)array;
                    WriteHead(w, matrix.Rows, matrix.Columns, name);
                    WriteElement(w, miDOUBLE, matrix.Values.SelectMany(BitConverter.GetBytes).ToArray());
                }
                else if (array is MatCharMatrix)
                {
                    string text = ((MatCharMatrix)array).Value;
                    WriteHead(w, 1, text.Length, name);
                    WriteElement(w, miUINT16, Encoding.Unicode.GetBytes(text));
                }
                else
                {
                    MatStruct matStruct = (MatStruct)array;
                    int nameLength = matStruct.Fields.Select(x => x.Name.Length).DefaultIfEmpty(0).Max() + 1;
                    byte[] names = new byte[nameLength * matStruct.Fields.Count];

                    for (int i = 0; i < matStruct.Fields.Count; i++)
                        Encoding.ASCII.GetBytes(matStruct.Fields[i].Name, 0, matStruct.Fields[i].Name.Length, names, i * nameLength);

                    WriteHead(w, 1, 1, name);
                    WriteElement(w, miINT32, Int32Bytes(nameLength));
                    WriteElement(w, miINT8, names);
                    foreach (MatStructField field in matStruct.Fields)
                        WriteMatrix(w, field.Value, string.Empty);
                }

                w.Flush();
                WriteElement(writer, miMATRIX, content.ToArray());
            }
        }

        private static void WriteHead(BinaryWriter writer, int rows, int columns, string name)
        {
            WriteElement(writer, miINT32, Int32Bytes(rows, columns));
            WriteElement(writer, miINT8, Encoding.ASCII.GetBytes(name ?? string.Empty));
        }

        private static void WriteElement(BinaryWriter writer, int type, byte[] data)
        {
            writer.Write(type);
            writer.Write(data.Length);
            writer.Write(data);
            writer.Write(new byte[Padded(data.Length) - data.Length]);
        }

        private static byte[] Int32Bytes(params int[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        #endregion

        #region Reading

        public static int Padded(int size)
        {
            return (size + 7) & ~7;
        }

        /// <summary>
        /// Reads the array flags, dimensions and name of the miMATRIX element whose tag was just read.
        /// </summary>
        public static void ReadHead(BinaryReader reader, out MatFileArrayClasses arrayClass, out int[] dimensions, out string name)
        {
            int type;

            arrayClass = (MatFileArrayClasses)ReadElement(reader, out type)[0];
            dimensions = ToInt32s(ReadElement(reader, out type));
            name = Encoding.ASCII.GetString(ReadElement(reader, out type));
        }

        /// <summary>
        /// Reads the double matrix (miMATRIX element) at the reader's position.
        /// </summary>
        public static MatArray ReadMatrix(BinaryReader reader)
        {
            MatFileArrayClasses arrayClass;
            int[] dimensions;
            string name;
            int type;

            if (reader.ReadInt32() != miMATRIX)
                throw new InvalidDataException("A MAT-file array was expected.");
            reader.ReadInt32();

            ReadHead(reader, out arrayClass, out dimensions, out name);
            if (arrayClass != MatFileArrayClasses.MAT_CLASS_DOUBLE)
                throw new NotSupportedException(string.Format("MAT-file array class {0} is not supported.", (int)arrayClass));

            byte[] data = ReadElement(reader, out type);
            if (type != miDOUBLE)
                throw new InvalidDataException(string.Format("MAT-file data type {0} is not double.", type));
            return new MatDoubleMatrix(name, dimensions[0], dimensions.Skip(1).Aggregate(1, (x, y) => x * y),
                Enumerable.Range(0, data.Length / 8).Select(i => BitConverter.ToDouble(data, i * 8)).ToArray());
        }

        private static byte[] ReadElement(BinaryReader reader, out int type)
        {
            type = reader.ReadInt32();
            int size = reader.ReadInt32();
            byte[] data = reader.ReadBytes(size);
            reader.BaseStream.Position += Padded(size) - size;
            return data;
        }

        private static int[] ToInt32s(byte[] data)
        {
            return Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToInt32(data, i * 4)).ToArray();
        }

        #endregion
    }
}
