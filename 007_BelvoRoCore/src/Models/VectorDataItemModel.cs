using System;
using System.Collections;
using System.Collections.Generic;
using BelvoRo.Core.Enumerations;
using MotoSim.Core.XCP.MasterController;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Base of the 1-D vector data items. The elements are enumerable directly, and Value wraps them
    /// (as an uploaded vector) so that Value.ToType(typeof(float[]), typeof(double[]) or typeof(byte[])) gives a typed array.
    /// </summary>
    public abstract class VectorDataItemModel<T> : DataItemModel, IEnumerable<T>
    {
        private T[] mValues;

        /// <summary>
        /// Gets the elements of the data item, wrapped as an <see cref="IConvertible"/>.
        /// </summary>
        public override IConvertible Value
        {
            get { return new XCPNumericVectorValue(mValues); }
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
            Value = new XCPNumericVectorValue(new T[0]);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)mValues).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
