using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a single-precision floating point value.
    /// </summary>
    public sealed class FloatDataItemModel : DataItemModel
    {
        private float mValue;

        /// <summary>
        /// Gets the value of the data item.
        /// </summary>
        public override System.IConvertible Value
        {
            get { return mValue; }
            protected set
            {
                // This is an unboxing cast, so the value must already be a boxed float; other
                // types throw. UpdateValue passes a float from ToSingle.
                mValue = (float)value;
                UpdateProperty("Value");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FloatDataItemModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="updateType">Type of the update.</param>
        /// <param name="variable">The variable.</param>
        public FloatDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable) : base(name, updateType, variable, MatrixDim.Scalar) { }

        /// <summary>
        /// Updates the value of the data item.
        /// </summary>
        /// <param name="value">The value argument is converted to <see cref="System.Single"/>.</param>
        public override void UpdateValue(System.IConvertible value)
        {
            // A null value or any conversion failure, such as a non-numeric string, resets to NaN
            // and marks the data invalid instead of throwing. ToSingle(null) parses strings with
            // the current culture.
            try
            {
                if (value != null)
                {
                    Value = value.ToSingle(null);
                    // Set only after Value was assigned, so a failed conversion never leaves
                    // IsDataValid true.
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
            // Cleared before Value changes, so anything reacting to the Value update already sees
            // invalid data.
            IsDataValid = false;
            Value = float.NaN;
        }
    }
}
