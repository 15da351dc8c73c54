using System;
using System.Linq;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Helpers for exporting the array fields of records.
    /// </summary>
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Puts each vector into one column of a matrix, so column j holds record j. Vectors shorter
        /// than the longest one are padded with NaN; a null vector is an empty column.
        /// </summary>
        public static double[,] StackAsColumnVectors(this float[][] vectors)
        {
            int rows = vectors.Length == 0 ? 0 : vectors.Max(v => v == null ? 0 : v.Length);
            var matrix = new double[rows, vectors.Length];

            for (int column = 0; column < vectors.Length; column++)
            {
                for (int row = 0; row < rows; row++)
                {
                    matrix[row, column] = (vectors[column] != null && row < vectors[column].Length) ? vectors[column][row] : double.NaN;
                }
            }

            return matrix;
        }
    }
}
