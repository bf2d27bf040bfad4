using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {

        #region Events

        private void DgTags_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            DataGridCellInfo cell;

            if (e.AddedCells.Count > 0 && e.AddedCells[0].Item != null)
            {
                int newSelectionPosition;

                cell = e.AddedCells[0];
                newSelectionPosition = dgTags.Items.IndexOf(cell.Item);

                if (newSelectionPosition < 0)
                    return;

                DataWrapper<TagWrapper> selectedItem = dgTags.Items[newSelectionPosition] as DataWrapper<TagWrapper>;

                if (selectedItem != null)
                {
                    puXIZX3y3JR?.Invoke(selectedItem.Data, CompareSelectedItemsWithOne());
                }
                return;
            }
            else if (e.RemovedCells.Count > 0 && e.RemovedCells[0].Item != null)
            {
                // Some cells were deselected but others remain, so the first remaining cell's item
                // is reported.
                if (dgTags.SelectedCells.Count > 0)
                {
                    int oldSelectionPosition;

                    cell = dgTags.SelectedCells[0];

                    if (cell.Item == null)
                        return;

                    oldSelectionPosition = dgTags.Items.IndexOf(cell.Item);

                    if (oldSelectionPosition < 0)
                        return;

                    DataWrapper<TagWrapper> selectedItem = dgTags.Items[oldSelectionPosition] as DataWrapper<TagWrapper>;

                    if (selectedItem != null)
                    {
                        puXIZX3y3JR?.Invoke(selectedItem.Data, CompareSelectedItemsWithOne());
                    }
                    return;
                }
            }

            // An empty selection reports null with the flag true.
            if (dgTags.SelectedCells.Count == 0)
                puXIZX3y3JR?.Invoke(null, true);
        }

        #endregion Events


        void DgTags_Loaded(object sender, RoutedEventArgs e)
        {
            dgTags.Focus();
            // Unsubscribed so focus is taken only on the first load.
            dgTags.Loaded -= DgTags_Loaded;
        }

        private void DgTags_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
                dynamicTagsEnabled = false;
        }
    }
}
