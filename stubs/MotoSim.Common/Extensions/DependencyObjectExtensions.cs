// Stand-in for MotoSim.Common.Extensions (MotoSim library): visual-tree and DataGrid selection
// helpers used by 007's views.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MotoSim.Common.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest visual ancestor of type T, or null when there is none.
        /// </summary>
        public static T GetVisualParentOrDefault<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = (element == null) ? null : VisualTreeHelper.GetParent(element);

            while ((parent != null) && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);

            return parent as T;
        }

        /// <summary>
        /// The smallest row index and the smallest column index among the selected cells; -1 for
        /// both when nothing is selected.
        /// </summary>
        public static void GetFirstSelectedRowAndColumnIndices(this DataGrid grid, out int row, out int column)
        {
            GetSelectedRowAndColumnIndices(grid, true, out row, out column);
        }

        /// <summary>
        /// The largest row index and the largest column index among the selected cells; -1 for
        /// both when nothing is selected.
        /// </summary>
        public static void GetLastSelectedRowAndColumnIndices(this DataGrid grid, out int row, out int column)
        {
            GetSelectedRowAndColumnIndices(grid, false, out row, out column);
        }

        private static void GetSelectedRowAndColumnIndices(DataGrid grid, bool first, out int row, out int column)
        {
            row = -1;
            column = -1;

            foreach (DataGridCellInfo cell in grid.SelectedCells)
            {
                int r = grid.Items.IndexOf(cell.Item);
                int c = grid.Columns.IndexOf(cell.Column);

                if ((row < 0) || (first ? r < row : r > row))
                    row = r;
                if ((column < 0) || (first ? c < column : c > column))
                    column = c;
            }
        }
    }
}
