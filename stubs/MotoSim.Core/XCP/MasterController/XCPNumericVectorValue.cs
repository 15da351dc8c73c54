// Stand-in for MotoSim.Core.XCP.MasterController.XCPNumericVectorValue (a vector read by MotoSim's XCP master).
using System;
using System.Linq;

namespace MotoSim.Core.XCP.MasterController
{
    /// <summary>
    /// The elements of a vector variable, in the variable's data type; ToType converts them to another array type.
    /// </summary>
    public sealed class XCPNumericVectorValue : IConvertible
    {
        private readonly Array mValues;

        public XCPNumericVectorValue(Array values)
        {
            mValues = values;
        }

        /// <summary>
        /// Converts every element to the element type of an array type (e.g. float[], double[], byte[]).
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if (!conversionType.IsArray)
            {
                throw new InvalidCastException($"A vector value cannot be converted to {conversionType.Name}.");
            }

            Type elementType = conversionType.GetElementType();
            Array result = Array.CreateInstance(elementType, mValues.Length);
            for (int i = 0; i < mValues.Length; i++)
            {
                result.SetValue(Convert.ChangeType(mValues.GetValue(i), elementType, provider), i);
            }
            return result;
        }

        /// <summary>
        /// The elements separated by commas.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return string.Join(", ", mValues.Cast<IConvertible>().Select(x => x.ToString(provider)));
        }

        public override string ToString() => ToString(null);

        public TypeCode GetTypeCode() => TypeCode.Object;

        private InvalidCastException NotScalar() => new InvalidCastException("A vector value cannot be converted to a scalar.");

        public bool ToBoolean(IFormatProvider provider) => throw NotScalar();
        public byte ToByte(IFormatProvider provider) => throw NotScalar();
        public char ToChar(IFormatProvider provider) => throw NotScalar();
        public DateTime ToDateTime(IFormatProvider provider) => throw NotScalar();
        public decimal ToDecimal(IFormatProvider provider) => throw NotScalar();
        public double ToDouble(IFormatProvider provider) => throw NotScalar();
        public short ToInt16(IFormatProvider provider) => throw NotScalar();
        public int ToInt32(IFormatProvider provider) => throw NotScalar();
        public long ToInt64(IFormatProvider provider) => throw NotScalar();
        public sbyte ToSByte(IFormatProvider provider) => throw NotScalar();
        public float ToSingle(IFormatProvider provider) => throw NotScalar();
        public ushort ToUInt16(IFormatProvider provider) => throw NotScalar();
        public uint ToUInt32(IFormatProvider provider) => throw NotScalar();
        public ulong ToUInt64(IFormatProvider provider) => throw NotScalar();
    }
}
