/*
 * Pushes edits made in a tag grid's cell controls back into the TagWrapper held by each row's
 * DataWrapper. The combo box handler chooses the property from the control's Tag, and the checkbox
 * handler writes Dynamic and then copies it back to the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using System;
using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Logique d'interaction pour TagsObject.xaml
    /// </summary>
    public partial class TagsObject : UserControl, IDisposable
    {
        public delegate void DataGridSelectionChangedHandler(TagWrapper item, bool force);
        public delegate void InsertTagHandler();
        public delegate void PasteNewTagHandler(List<string> info, int row, int column);
        public delegate void UndoRedoPasteHandler(bool isStarting);
        /// <summary>
        /// The combo's Tag picks the target: "Dimension" stores SelectedIndex, "Type" stores the
        /// selected item's text, and any other Tag changes nothing.
        /// </summary>
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception from the lookups or setters is caught and discarded, so the handler
            // never throws into WPF's event dispatch.
            try
            {
                var item = sender as ComboBox;
                if (item == null)
                    return;

                var ct = item.DataContext as DataWrapper<TagWrapper>;
                if (ct == null)
                    return;


                if (item.Tag == null)
                    return;


                if (item.Tag.ToString() == "Dimension")
                {
                    // Skips the write when the index is already equal or while IsCloning is set,
                    // so selection changes during cloning leave Dimension as it is.
                    if (ct.Data.Dimension == item.SelectedIndex || ct.Data.IsCloning)
                        return;

                    ct.Data.Dimension = item.SelectedIndex;
                }
                else
                if (item.Tag.ToString() == "Type")
                {
                    // A null selection, such as a cleared combo, returns before ToString is
                    // called.
                    if (item.SelectedItem == null || ct.Data.Type == item.SelectedItem.ToString())
                        return;

                    ct.Data.Type = item.SelectedItem.ToString();
                }
            }
            catch { }
        }

        private void OnDynamicClick(object sender, RoutedEventArgs e)
        {
            var check = sender as CheckBox;
            if (check == null)
                return;

            if (check.DataContext == null)
                return;

            var ct = check.DataContext as DataWrapper<TagWrapper>;
            if (ct == null)
                return;

            if (ct.Data == null)
                return;

            ct.Data.Dynamic = check.IsChecked.Value;
            // Reads Dynamic back after setting it, so the box shows the value the setter actually
            // kept.
            check.IsChecked = ct.Data.Dynamic;
        }
        

        #region IDisposable Members

        #endregion
    }
}
