/*
 * Wires up the tag grid's events when the control is built, and turns changes in its cell
 * selection into calls to dataGridSelectionChangedDelegate. Each call passes the selected row's
 * tag data and whether exactly one row is selected, or null and true when nothing is left
 * selected. CompareSelectedItemsWithOne supplies that single-row flag by counting distinct
 * selected rows. HandleGridLoaded gives the grid focus on its first load if rows are already
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls
{
    public partial class TagsObject : UserControl, IDisposable
    {
        /// <summary>
        /// Removes every InsertTagEvent subscriber whose method matches handler's, whatever its
        /// target instance, so a handler with the same method on another object is removed too.
        /// </summary>
        public void UnregisterInsertTag(InsertTagHandler handler)
        {
            if (insertTagHandler != null)
                foreach (Delegate d in insertTagHandler.GetInvocationList())
                    if (d.Method == handler.Method)
                        InsertTagEvent -= (InsertTagHandler)d;
        }

        public TagsObject()
        {
            InitializeComponent();
           
            DataContextChanged += OnDataContextChanged;
            dgTags.PreviewKeyUp += ResetPasteKeyState;
            dgTags.PreviewKeyDown += DgTags_PreviewKeyDown;
            dgTags.BeginningEdit += OnBeginningCellEdit;
            dgTags.Loaded += HandleGridLoaded;
            dgTags.SelectedCellsChanged += HandleSelectedCellsChanged;
        }

        private void HandleSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // When cells were added, the first added cell's row is reported. When cells were only
            // removed, the first still-selected cell is reported instead, or null with true if
            // nothing stays selected.
            if(e.AddedCells.Count > 0)
            {                  
                var SelectedCellTag = e.AddedCells[0];
                if (SelectedCellTag.Item != null)
                {
                    // The item is looked up again in dgTags.Items, so only rows still in the grid
                    // and wrapped as DataWrapper<TagWrapper> are reported. An index of -1 skips
                    // the call.
                    int index = dgTags.Items.IndexOf(SelectedCellTag.Item);

                    if (index >= 0)                   
                        if (dgTags.Items[index] is DataWrapper<TagWrapper> tag)                         
                            if (dataGridSelectionChangedDelegate is not null)                              
                                dataGridSelectionChangedDelegate.Invoke(tag.Data, CompareSelectedItemsWithOne(true, false, false));                   
                }
            }    
            
            else if (e.RemovedCells.Count > 0)
            {        
                var SelectedCellTag = e.RemovedCells[0];
                if (SelectedCellTag.Item != null)
                {
                    if (dgTags.SelectedCells.Count > 0)
                    {
                        DataGridCellInfo info = dgTags.SelectedCells[0];
                        int index = dgTags.Items.IndexOf(info.Item);

                        if (index >= 0)
                            if (dgTags.Items[index] is DataWrapper<TagWrapper> tag)
                                if (dataGridSelectionChangedDelegate is not null)
                                    dataGridSelectionChangedDelegate.Invoke(tag.Data, CompareSelectedItemsWithOne(true, false, false));
                    }
                    else if (dataGridSelectionChangedDelegate is not null)
                        dataGridSelectionChangedDelegate.Invoke(null, true);
                }
            }         
            else if (dgTags.SelectedCells.Count == 0)
                if (dataGridSelectionChangedDelegate is not null)
                    dataGridSelectionChangedDelegate.Invoke(null, true);
        }

        /// <summary>
        /// Counts distinct row wrappers among the selected cells and stops once two are found,
        /// because the tests only need to tell 0, 1 or more. For example, three cells in row A and
        /// one in row B give a count of 2, so (true, false, false) returns false. With more set it
        /// tests &gt;= 1 or &gt; 1, and with less it tests &lt;= 1 or &lt; 1.
        /// </summary>
        public bool CompareSelectedItemsWithOne(bool equal, bool more, bool less)
        {
            var groupedItems = new List<DataWrapper<TagWrapper>>();

            foreach (var item in dgTags.SelectedCells)
            {
                if (groupedItems.Count > 1)
                    break;

                var wrapper = item.Item as DataWrapper<TagWrapper>;
                if (wrapper != null && !groupedItems.Contains(wrapper))
                    groupedItems.Add(wrapper);
            }

            if (more)
                return equal ? groupedItems.Count >= 1 : groupedItems.Count > 1;
            else if (less)
                return equal ? groupedItems.Count <= 1 : groupedItems.Count < 1;

            return groupedItems.Count == 1;
        }                


        private void HandleGridLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so focus is tried only on the first load and not on later
            // reloads.
            dgTags.Loaded -= HandleGridLoaded;         
            if (dgTags.SelectedItems.Count > 0)           
                dgTags.Focus();                       
        }
    }
}
