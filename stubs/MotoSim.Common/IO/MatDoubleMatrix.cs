// Stand-in for MotoSim.Common.IO.MatDoubleMatrix (MotoSim library): a 2-D matrix of doubles
// (MATLAB class double), stored column by column as in a MAT-file.
using System.Collections.Generic;
using System.Linq;

namespace MotoSim.Common.IO
{
    /// <summary>
    /// Arrays become 1 x N row vectors, a sequence an N x 1 column vector, a double[,] keeps its
    /// rows and columns. Only a double[] given with copy false is kept without copying; every other
    /// form is converted into a new array.
    /// </summary>
    public class MatDoubleMatrix : MatArray
    {
        #region Fields

        private readonly double[] mValues;

        #endregion

        #region Construction

        public MatDoubleMatrix(string name, double value) : this(name, 1, 1, new[] { value }) { }

        public MatDoubleMatrix(string name, double[] value, bool copy = true)
            : this(name, 1, value.Length, copy ? (double[])value.Clone() : value) { }

        public MatDoubleMatrix(string name, float[] value, bool copy = true)
            : this(name, 1, value.Length, value.Select(x => (double)x).ToArray()) { }

        public MatDoubleMatrix(string name, int[] value, bool copy = true)
            : this(name, 1, value.Length, value.Select(x => (double)x).ToArray()) { }

        public MatDoubleMatrix(string name, uint[] value, bool copy = true)
            : this(name, 1, value.Length, value.Select(x => (double)x).ToArray()) { }

        public MatDoubleMatrix(string name, IEnumerable<double> value, bool copy = true)
            : this(name, value.ToArray()) { }

        public MatDoubleMatrix(string name, double[,] value, bool copy = true)
            : this(name, value.GetLength(0), value.GetLength(1), ColumnMajor(value)) { }

        private MatDoubleMatrix(string name, double[] column) : this(name, column.Length, 1, column) { }

        internal MatDoubleMatrix(string name, int rows, int columns, double[] columnMajorValues) : base(name)
        {
            Rows = rows;
            Columns = columns;
            mValues = columnMajorValues;
        }

        #endregion

        #region Properties

        public double this[int row, int column]
        {
            get { return mValues[row + (column * Rows)]; }
        }

        public int NumberOfElements
        {
            get { return mValues.Length; }
        }

        internal int Rows { get; }

        internal int Columns { get; }

        /// <summary>
        /// All elements, column after column.
        /// </summary>
        internal double[] Values
        {
            get { return mValues; }
        }

        internal override MatFileArrayClasses Class
        {
            get { return MatFileArrayClasses.MAT_CLASS_DOUBLE; }
        }

        #endregion

        #region Methods

        public IEnumerable<double> GetColumn(int column)
        {
            return mValues.Skip(column * Rows).Take(Rows);
        }

        private static double[] ColumnMajor(double[,] value)
        {
            int rows = value.GetLength(0);
            int columns = value.GetLength(1);
            double[] result = new double[rows * columns];

            for (int c = 0; c < columns; c++)
                for (int r = 0; r < rows; r++)
                    result[r + (c * rows)] = value[r, c];
            return result;
        }

        #endregion
    }
}
