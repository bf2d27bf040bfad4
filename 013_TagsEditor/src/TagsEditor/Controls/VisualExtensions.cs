using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace TagsEditor.Controls
{
    /// <summary>
    /// The grid and visual tree lookups the tags grid calls on its elements
    /// (dgTags.GetCell(row, column), presenter.GetVisualChild&lt;T&gt;()): WPFHelpers' DataGridHelper.
    /// </summary>
    public static class VisualExtensions
    {
        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            return DataGridHelper.GetCell(grid, row, column);
        }

        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            return DataGridHelper.GetVisualChild<T>(parent);
        }
    }
}
