/*
 * Filters a collection view to items whose Title starts with the search box text, ignoring case,
 * and shows everything when the box is empty.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace ItemFilterBehaviors
{
    internal class TextBoxItemFilter
    {
        public TextBoxItemFilter(ICollectionView ItemsView, TextBox SearchBox)
        {
            // Both lambdas capture this local, so the TextChanged handler's update changes what
            // the filter tests.
            string SearchText = SearchBox.Text;
            ItemsView.Filter = item =>
            {
                if (!string.IsNullOrEmpty(SearchText))
                {
                    WPFHelpers.Controls.Images.ImagesItem imagesItem = item as WPFHelpers.Controls.Images.ImagesItem;
                    // While text is entered, non-ImagesItem entries and untitled items are hidden.
                    if (imagesItem == null || imagesItem.Title == null)
                        return false;
                    else
                        return imagesItem.Title.ToUpper().StartsWith(SearchText.ToUpper());
                }
                else
                    return true;
            };
            SearchBox.TextChanged += (s, e) =>
            {
                SearchText = SearchBox.Text;
                // Refresh re-runs the filter, or the view keeps stale results.
                ItemsView.Refresh();
            };
        }
    }
}
