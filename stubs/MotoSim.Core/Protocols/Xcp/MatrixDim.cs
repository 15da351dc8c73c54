// Stand-in for MotoSim.Protocols.Xcp.MatrixDim (an A2L MATRIX_DIM in MotoSim's database).
using System.Linq;

namespace MotoSim.Protocols.Xcp
{
    /// <summary>
    /// Dimensions of a variable; a variable without MATRIX_DIM is a scalar.
    /// </summary>
    public sealed class MatrixDim
    {
        private readonly int[] mDimensions;

        public static MatrixDim Scalar { get; } = new MatrixDim(1);

        public MatrixDim(params int[] dimensions)
        {
            mDimensions = dimensions;
        }

        public int TotalNumberOfElements => mDimensions.Aggregate(1, (x, y) => x * y);

        public bool IsScalar => TotalNumberOfElements == 1;

        /// <summary>Exactly one dimension holds more than one element.</summary>
        public bool Is1DVector => mDimensions.Count(x => x > 1) == 1;

        public override string ToString() => string.Join("x", mDimensions);
    }
}
