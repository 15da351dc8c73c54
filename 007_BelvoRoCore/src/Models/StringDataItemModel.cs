using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a text value.
    /// </summary>
    public sealed class StringDataItemModel : DataItemModel
    {
        private string mValue;

        /// <summary>
        /// Gets the value of the data item, boxed as <see cref="System.String"/>.
        /// </summary>
        public override System.IConvertible Value
        {
            get { return mValue; }
            protected set
            {
                // A string is its own IConvertible, so this is a reference cast.
                mValue = (string)value;
                UpdateProperty("Value");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringDataItemModel"/> class.
        /// </summary>
        public StringDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable) : base(name, updateType, variable, MatrixDim.Scalar) { }

        /// <summary>
        /// Updates the value of the data item.
        /// </summary>
        /// <param name="value">The value argument is converted to <see cref="System.String"/>.</param>
        public override void UpdateValue(System.IConvertible value)
        {
            // A null value or a failed conversion resets the item and marks it invalid.
            try
            {
                if (value != null)
                {
                    // A text variable uploads as a vector of character codes; those are read as
                    // ASCII up to the first NUL.
                    Value = (value.GetTypeCode() == System.TypeCode.Object)
                        ? System.Text.Encoding.ASCII.GetString((byte[])value.ToType(typeof(byte[]), null)).Split('\0')[0]
                        : value.ToString(null);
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
            Value = string.Empty;
        }
    }
}
