using System.Windows.Media;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// The visual tree search the views of WPFHelpers.Controls call (TagsObject finds the filter box
    /// in its clear button); the same search as DataGridHelper.GetVisualChild.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// The first descendant of type T (depth first), or null.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            return DataGridHelper.GetVisualChild<T>(parent);
        }
    }
}
