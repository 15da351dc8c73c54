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

        public const int miINT8 = 1, miUINT8 = 2, miINT16 = 3, miUINT16 = 4, miINT32 = 5, miUINT32 = 6;
        public const int miSINGLE = 7, miDOUBLE = 9, miINT64 = 12, miUINT64 = 13;
        public const int miMATRIX = 14, miCOMPRESSED = 15, miUTF8 = 16;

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
        /// Reads the miMATRIX element at the reader's position; a struct field takes its name from
        /// fieldName.
        /// </summary>
        public static MatArray ReadMatrix(BinaryReader reader, string fieldName = null)
        {
            MatFileArrayClasses arrayClass;
            int[] dimensions;
            string name;
            int type;

            if (reader.ReadInt32() != miMATRIX)
                throw new InvalidDataException("A MAT-file array was expected.");
            int size = reader.ReadInt32();
            long end = reader.BaseStream.Position + size;

            // An empty array ([]) may be written as a matrix element without content.
            if (size == 0)
                return new MatDoubleMatrix(fieldName ?? string.Empty, 0, 0, new double[0]);

            ReadHead(reader, out arrayClass, out dimensions, out name);
            name = fieldName ?? name;
            int rows = dimensions[0];
            int columns = dimensions.Skip(1).Aggregate(1, (x, y) => x * y);
            MatArray result;

            switch (arrayClass)
            {
                case MatFileArrayClasses.MAT_CLASS_DOUBLE:
                    result = new MatDoubleMatrix(name, rows, columns, ToDoubles(ReadElement(reader, out type), type));
                    break;

                case MatFileArrayClasses.MAT_CLASS_CHAR:
                    byte[] text = ReadElement(reader, out type);
                    result = new MatCharMatrix(name, (type == miUINT16) ? Encoding.Unicode.GetString(text) : Encoding.UTF8.GetString(text));
                    break;

                case MatFileArrayClasses.MAT_CLASS_STRUCT:
                    if (rows * columns != 1)
                        throw new NotSupportedException("Only 1 x 1 structs are supported.");
                    int nameLength = ToInt32s(ReadElement(reader, out type))[0];
                    byte[] names = ReadElement(reader, out type);
                    string[] fieldNames = Enumerable.Range(0, names.Length / nameLength)
                        .Select(i => Encoding.ASCII.GetString(names, i * nameLength, nameLength).TrimEnd('\0')).ToArray();
                    result = new MatStruct(name, fieldNames.Select(x => new MatStructField(x, ReadMatrix(reader, x))).ToList());
                    break;

                default:
                    throw new NotSupportedException(string.Format("MAT-file array class {0} is not supported.", (int)arrayClass));
            }

            reader.BaseStream.Position = end;
            return result;
        }

        /// <summary>
        /// Reads one data element in the normal or the small (4-byte data) format.
        /// </summary>
        private static byte[] ReadElement(BinaryReader reader, out int type)
        {
            uint tag = reader.ReadUInt32();

            if ((tag >> 16) != 0)
            {
                type = (int)(tag & 0xFFFF);
                return reader.ReadBytes(4).Take((int)(tag >> 16)).ToArray();
            }

            type = (int)tag;
            int size = reader.ReadInt32();
            byte[] data = reader.ReadBytes(size);
            reader.BaseStream.Position += Padded(size) - size;
            return data;
        }

        private static int[] ToInt32s(byte[] data)
        {
            return Enumerable.Range(0, data.Length / 4).Select(i => BitConverter.ToInt32(data, i * 4)).ToArray();
        }

        /// <summary>
        /// Numeric data may be stored in a smaller type than its class (MATLAB does so when the
        /// values fit); every element is widened to double.
        /// </summary>
        private static double[] ToDoubles(byte[] data, int type)
        {
            switch (type)
            {
                case miINT8: return data.Select(x => (double)(sbyte)x).ToArray();
                case miUINT8: return data.Select(x => (double)x).ToArray();
                case miINT16: return Values(data, 2, i => BitConverter.ToInt16(data, i));
                case miUINT16: return Values(data, 2, i => BitConverter.ToUInt16(data, i));
                case miINT32: return Values(data, 4, i => BitConverter.ToInt32(data, i));
                case miUINT32: return Values(data, 4, i => BitConverter.ToUInt32(data, i));
                case miSINGLE: return Values(data, 4, i => BitConverter.ToSingle(data, i));
                case miDOUBLE: return Values(data, 8, i => BitConverter.ToDouble(data, i));
                case miINT64: return Values(data, 8, i => BitConverter.ToInt64(data, i));
                case miUINT64: return Values(data, 8, i => BitConverter.ToUInt64(data, i));
                default: throw new InvalidDataException(string.Format("MAT-file data type {0} is not numeric.", type));
            }
        }

        private static double[] Values(byte[] data, int width, Func<int, double> read)
        {
            return Enumerable.Range(0, data.Length / width).Select(i => read(i * width)).ToArray();
        }

        #endregion
    }
}
