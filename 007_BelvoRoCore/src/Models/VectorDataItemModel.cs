using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Base of the 1-D vector data items. The elements are enumerable directly, and Value wraps them
    /// so that Value.ToType(typeof(float[]), typeof(double[]) or typeof(byte[])) gives a typed array.
    /// </summary>
    public abstract class VectorDataItemModel<T> : DataItemModel, IEnumerable<T>
    {
        private T[] mValues;

        /// <summary>
        /// Gets the elements of the data item, wrapped as an <see cref="IConvertible"/>.
        /// </summary>
        public override IConvertible Value
        {
            get { return new VectorValue(mValues); }
            protected set
            {
                // Any IConvertible that converts to T[] is accepted, such as an uploaded vector.
                mValues = (T[])value.ToType(typeof(T[]), null);
                UpdateProperty("Value");
            }
        }

        protected VectorDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable, MatrixDim dimensions) : base(name, updateType, variable, dimensions) { }

        /// <summary>
        /// Updates the elements of the data item.
        /// </summary>
        /// <param name="value">The value argument is converted to an array of the element type.</param>
        public override void UpdateValue(IConvertible value)
        {
            // A null value or a failed conversion resets the item and marks it invalid.
            try
            {
                if (value != null)
                {
                    Value = value;
                    IsDataValid = true;
                }
                else
                    ResetValue();
            }
            catch (Exception)
            {
                ResetValue();
            }
        }

        /// <summary>
        /// Resets the data item to no elements.
        /// </summary>
        public override void ResetValue()
        {
            IsDataValid = false;
            Value = new VectorValue(new T[0]);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)mValues).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// An array of T seen as an IConvertible: it converts only to arrays, element by element.
        /// </summary>
        private sealed class VectorValue : IConvertible
        {
            private readonly T[] mElements;

            public VectorValue(T[] elements)
            {
                mElements = elements;
            }

            public object ToType(Type conversionType, IFormatProvider provider)
            {
                if (conversionType == typeof(T[]))
                    return mElements.ToArray();
                if (!conversionType.IsArray)
                    throw new InvalidCastException($"Cannot convert a vector to {conversionType}.");

                Type elementType = conversionType.GetElementType();
                Array result = Array.CreateInstance(elementType, mElements.Length);
                for (int i = 0; i < mElements.Length; i++)
                    result.SetValue(Convert.ChangeType(mElements[i], elementType, provider), i);
                return result;
            }

            public TypeCode GetTypeCode() { return TypeCode.Object; }

            public override string ToString() { return string.Join(", ", mElements); }
            public string ToString(IFormatProvider provider) { return ToString(); }

            public bool ToBoolean(IFormatProvider provider) { throw new InvalidCastException(); }
            public byte ToByte(IFormatProvider provider) { throw new InvalidCastException(); }
            public char ToChar(IFormatProvider provider) { throw new InvalidCastException(); }
            public DateTime ToDateTime(IFormatProvider provider) { throw new InvalidCastException(); }
            public decimal ToDecimal(IFormatProvider provider) { throw new InvalidCastException(); }
            public double ToDouble(IFormatProvider provider) { throw new InvalidCastException(); }
            public short ToInt16(IFormatProvider provider) { throw new InvalidCastException(); }
            public int ToInt32(IFormatProvider provider) { throw new InvalidCastException(); }
            public long ToInt64(IFormatProvider provider) { throw new InvalidCastException(); }
            public sbyte ToSByte(IFormatProvider provider) { throw new InvalidCastException(); }
            public float ToSingle(IFormatProvider provider) { throw new InvalidCastException(); }
            public ushort ToUInt16(IFormatProvider provider) { throw new InvalidCastException(); }
            public uint ToUInt32(IFormatProvider provider) { throw new InvalidCastException(); }
            public ulong ToUInt64(IFormatProvider provider) { throw new InvalidCastException(); }
        }
    }
}
