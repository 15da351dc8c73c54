using BelvoRo.Core.Enumerations;
using MotoSim.Protocols.Xcp;
using MotoSim.Protocols.Xcp.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides a data item that contains a 1-D vector of single-precision floating point values.
    /// </summary>
    public sealed class FloatVectorDataItemModel : VectorDataItemModel<float>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FloatVectorDataItemModel"/> class.
        /// </summary>
        public FloatVectorDataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable, MatrixDim dimensions) : base(name, updateType, variable, dimensions) { }
    }
}
