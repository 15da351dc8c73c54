using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a 32-bit signed integer value.
    /// </summary>
    public sealed class Int32DataItemModel : DataItemModel
    {
        private int mValue;

        /// <summary>
        /// Gets the value of the data item, boxed as <see cref="System.Int32"/>.
        /// </summary>
        public override System.IConvertible Value
        {
            get { return mValue; }
            protected set
            {
                // Unboxing cast, as in FloatDataItemModel: the value must already be a boxed int.
                mValue = (int)value;
                UpdateProperty("Value");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Int32DataItemModel"/> class.
        /// </summary>
        public Int32DataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable) : base(name, updateType, variable, MatrixDim.Scalar) { }

        /// <summary>
        /// Updates the value of the data item.
        /// </summary>
        /// <param name="value">The value argument is converted to <see cref="System.Int32"/>.</param>
        public override void UpdateValue(System.IConvertible value)
        {
            // A null value or a failed conversion resets the item and marks it invalid.
            try
            {
                if (value != null)
                {
                    Value = value.ToInt32(null);
                    IsDataValid = true;
                }
                else
                    ResetValue();
            }
            catch (System.Exception)
            {
                ResetValue();
            }
        }

        /// <summary>
        /// Resets the value of the data item.
        /// </summary>
        public override void ResetValue()
        {
            IsDataValid = false;
            Value = 0;
        }
    }
}
