// Stand-in for the variables of MotoSim's A2L database: a MEASUREMENT or CHARACTERISTIC with its address and data type.
using System;
using System.Runtime.InteropServices;
using MotoSim.Protocols.Xcp.Interfaces;

namespace MotoSim.Protocols.Xcp
{
    public sealed class XCPVariable : IXCPVariable
    {
        public string Name { get; }

        /// <summary>A2L data type, e.g. UBYTE, SLONG, FLOAT32_IEEE.</summary>
        public string DataType { get; internal set; }

        public MatrixDim MatrixDim { get; internal set; } = MatrixDim.Scalar;

        public string Conversion { get; }

        /// <summary>Address in the device's memory (ECU_ADDRESS, or the address of a CHARACTERISTIC).</summary>
        public uint Address { get; internal set; }

        public XCPVariable(string name, string dataType, string conversion, uint address)
        {
            Name = name;
            DataType = dataType;
            Conversion = conversion;
            Address = address;
        }

        /// <summary>
        /// The .NET type of one element, or null for a data type the master cannot read.
        /// </summary>
        internal Type ElementType
        {
            get
            {
                switch (DataType)
                {
                    case "UBYTE": return typeof(byte);
                    case "SBYTE": return typeof(sbyte);
                    case "UWORD": return typeof(ushort);
                    case "SWORD": return typeof(short);
                    case "ULONG": return typeof(uint);
                    case "SLONG": return typeof(int);
                    case "A_UINT64": return typeof(ulong);
                    case "A_INT64": return typeof(long);
                    case "FLOAT32_IEEE": return typeof(float);
                    case "FLOAT64_IEEE": return typeof(double);
                    default: return null;
                }
            }
        }

        /// <summary>Number of bytes the variable takes in memory.</summary>
        internal int ByteLength => Marshal.SizeOf(ElementType) * MatrixDim.TotalNumberOfElements;

        /// <summary>The elements held by the bytes (little-endian).</summary>
        internal Array Decode(byte[] bytes)
        {
            Array values = Array.CreateInstance(ElementType, MatrixDim.TotalNumberOfElements);
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            return values;
        }

        /// <summary>The bytes (little-endian) that hold the values, converted to the variable's data type.</summary>
        internal byte[] Encode(double[] values)
        {
            Array typed = Array.CreateInstance(ElementType, values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                typed.SetValue(Convert.ChangeType(values[i], ElementType), i);
            }
            byte[] bytes = new byte[Buffer.ByteLength(typed)];
            Buffer.BlockCopy(typed, 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
