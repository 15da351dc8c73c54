using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a 1-D vector of 8-bit unsigned integer values.
    /// </summary>
    public sealed class UInt8VectorDataItemModel : VectorDataItemModel<byte>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UInt8VectorDataItemModel"/> class.
        /// </summary>
        public UInt8VectorDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable, MatrixDim dimensions) : base(name, updateType, variable, dimensions) { }
    }
}
