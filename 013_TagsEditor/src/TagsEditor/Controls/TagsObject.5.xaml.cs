/*
 * Part of the TagsObject control that handles text matching, clearing a text box and sorting the
 * dgTags grid. WildcardMatch turns a pattern with '*' and '?' into an anchored regular expression
 * and tests a string against it. The two sort handlers read a column header's text, map it through
 * MapHeaderToProperty to a property under Data, and switch tagsView to a single sort in one
 * direction or back to no sort. Before changing the sort they close any pending grid edit;
 * afterwards they refresh the sort icons and scroll to the first row.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using ConfigSuite.Data.DAL;
using System;
using System.Windows;
using ConfigSuite.Data.Services;
using ConfigSuite.Internationalization;
using ConfigSuite.PlugIns.ViewModels;
using Editors.Controls;
using Kernel;
using Kernel.Commands;
using Kernel.EditInterfaces;
using WPFHelpers.Controls;
using System.Text.RegularExpressions;
using ConfigSuite.Data.DTO;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for TagsObject.xaml
    /// </summary>

    public partial class TagsObject : UserControl, IDisposable
    {
        /// <summary>
        /// Returns false if either argument is null. A pattern with neither '*' nor '?' becomes a
        /// substring search: "tag" becomes "*tag*", then "^.*[t][a][g].*$", which matches "mytag1".
        /// An empty pattern becomes "**" and matches any string. No RegexOptions are passed, so
        /// matching is case-sensitive.
        /// </summary>
        private bool WildcardMatch(string p, string s)
        {
            string cadena;

            if (p == null || s == null)
                return false;

            if (!p.Contains("*"))
                if (!p.Contains("?"))
                {
                    p = "*" + p + "*";
                }


            cadena = @"^";
            for (int i = 0; i < p.Length; i++)
            {
                switch (p[i])
                {
                    case '*':
                        cadena += ".*";
                        break;

                    case '?':
                        cadena += ".";
                        break;

                    default:
                        // Each literal character is escaped and put in a character class, so a
                        // regex metacharacter such as '.' in the pattern only matches itself.
                        cadena += "[" + Regex.Escape(p[i].ToString()) + "]";
                        break;
                }
            }

            // The '^' and '$' anchors make the whole string match the pattern, not just a part of
            // it.
            return new Regex(cadena + @"$").IsMatch(s);
        }

        private void ClearButtonClick(object sender, RoutedEventArgs e)
        {
            PhiTextBox b = null;

            if (sender is not Button btn) return;

            // The text box is searched for inside the clicked button's visual tree. If none is
            // found, the handler does nothing.
            b = VisualHelper.GetVisualChild<PhiTextBox>(btn);

            if (b is null) return;

            b.Valor = "";
        }

        private void SortDescendingClick(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement senderElement)
                return;

            var headerText = GetPresenterText(senderElement);

            if (string.IsNullOrEmpty(headerText))
            {
                return;
            }

            // A CollectionView throws if its SortDescriptions change during an AddNew or EditItem
            // transaction. The grid edit is cancelled first, and any open view transaction is
            // committed below, before the sort is touched.
            dgTags.CancelEdit();
            dgTags.UnselectAll();
            dgTags.UnselectAllCells();

            if (tagsView.IsAddingNew)
            {
                tagsView.CommitNew();
            }

            if (tagsView.IsEditingItem)
            {
                tagsView.CommitEdit();
            }

            var sortPropertyName = "Data." + MapHeaderToProperty(headerText);

            // Clicking descending again on the column already sorted descending clears all
            // sorting. Any other state replaces every sort description with this one, so at most
            // one column is sorted at a time. Only the first description is checked.
            if (tagsView.SortDescriptions.Count > 0
                && tagsView.SortDescriptions[0].PropertyName == sortPropertyName
                && tagsView.SortDescriptions[0].Direction == ListSortDirection.Descending)
            {
                tagsView.SortDescriptions.Clear();
            }
            else
            {
                tagsView.SortDescriptions.Clear();
                tagsView.SortDescriptions.Add(new SortDescription(sortPropertyName, ListSortDirection.Descending));
            }

            UpdateSortIcons();

            // The guard avoids indexing an empty grid.
            if (dgTags.Items.Count > 0)
            {
                dgTags.ScrollIntoView(dgTags.Items[0]);
            }
        }

        /// <summary>
        /// Same steps as SortDescendingClick, in ascending order.
        /// </summary>
        private void SortAscendingClick(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement senderElement)
                return;

            var headerText = GetPresenterText(senderElement);

            if (string.IsNullOrEmpty(headerText))
            {
                return;
            }

            dgTags.CancelEdit();
            dgTags.UnselectAll();
            dgTags.UnselectAllCells();

            if (tagsView.IsAddingNew)
            {
                tagsView.CommitNew();
            }

            if (tagsView.IsEditingItem)
            {
                tagsView.CommitEdit();
            }

            var sortPropertyName = "Data." + MapHeaderToProperty(headerText);

            if (tagsView.SortDescriptions.Count > 0
                && tagsView.SortDescriptions[0].PropertyName == sortPropertyName
                && tagsView.SortDescriptions[0].Direction == ListSortDirection.Ascending)
            {
                tagsView.SortDescriptions.Clear();
            }
            else
            {
                tagsView.SortDescriptions.Clear();
                tagsView.SortDescriptions.Add(new SortDescription(sortPropertyName, ListSortDirection.Ascending));
            }

            UpdateSortIcons();

            if (dgTags.Items.Count > 0)
            {
                dgTags.ScrollIntoView(dgTags.Items[0]);
            }
        }

        /// <summary>
        /// Compares the header text with the localized column titles. A header with no match, such
        /// as one already equal to its property name, is returned unchanged, as are null and empty
        /// text. For example, the Array header maps to "Dimension", and the caller sorts by
        /// "Data.Dimension".
        /// </summary>
        private string MapHeaderToProperty(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            if (text == StringTable.TagsObject_Name)
                return "Name";

            if (text == StringTable.TagsObject_Type)
                return "Type";

            if (text == StringTable.TagsObject_Array)
                return "Dimension";

            if (text == StringTable.TagsObject_ColumnX)
                return "Size1";

            if (text == StringTable.TagsObject_RowY)
                return "Size2";

            if (text == StringTable.TagsObject_PlainZ)
                return "Size3";

            if (text == StringTable.TagsObject_Dynamic)
                return "Dynamic";

            return text;
        }
    }
}
