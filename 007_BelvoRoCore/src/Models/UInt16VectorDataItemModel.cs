using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a 1-D vector of 16-bit unsigned integer values.
    /// </summary>
    public sealed class UInt16VectorDataItemModel : VectorDataItemModel<ushort>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UInt16VectorDataItemModel"/> class.
        /// </summary>
        public UInt16VectorDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable, MatrixDim dimensions) : base(name, updateType, variable, dimensions) { }
    }
}
