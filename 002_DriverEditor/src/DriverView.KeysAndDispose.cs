/*
 * Handles Enter and focus events on the driver view's tags grid, clears its communications, and
 * disposes the view. On Enter, the current cell leaves edit mode only when its TagPicker reports
 * no error. Each focus change records the current row index and item in currentIndex and
 * selectedItem.
 */
using DatabaseEditor;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers.Drivers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, INotifyPropertyChanged, ICommunicationView
    {
		private void OnGridKeyDown(object sender, KeyEventArgs e) {
			if (e.Key != Key.Enter)
				return;

			var dataGrid = GetTagsGrid();

			if (dataGrid?.CurrentItem == null)
				return;

			DataGridCell cell = WPFHelpers.MockHelper.Mock.GetCell(dataGrid, dataGrid.Items.IndexOf(dataGrid.CurrentItem), dataGrid.CurrentColumn.DisplayIndex);

			var content = cell?.Content as System.Windows.Controls.ContentPresenter;

			if (content is null)
				return;

			var cp = WPFHelpers.MockHelper.Mock.FindVisualChild<TagPicker>(content);

			if (cp is null)
				return;

			// While the picker reports an error, the cell stays in edit mode so the value can be
			// corrected.
			if (!cp.TPHasError)
			{
				cell.IsEditing = false;
			}
		}

		private void DataGridEvent(object sender, KeyboardFocusChangedEventArgs e) {

			var dataGrid = GetTagsGrid() as DataGrid;

			if (dataGrid == null)
				return;

			currentIndex = FindItemRowIndex(dataGrid, dataGrid.CurrentItem as IDriverItem);

			selectedItem = dataGrid.CurrentItem as IDriverItem;
		}

		public bool DeleteTGCommunication()
		{
			// Items is copied first so RemoveComm is never called while Items is being enumerated.
			var items = new List<IDriverItem>();

			foreach(var comm in Items)
                items.Add(comm);

			foreach(var comm in items)
                RemoveComm(comm);

			for (int i = 0; i < tagsToUpdateView.Count; i++) {
				ViewUpdater.OnUpdateView(tagsToUpdateView[i], null);
			}

			foreach (var manager in managersToSave) {
				var element = manager.Value;
				// Each manager is saved while holding a lock on that manager.
				lock (element) {
					manager.Value.Save();
				}
			}

			addedItems.Clear();

			// addedItems ends up holding exactly the contents of driverItems2.
			addedItems.AddRange(driverItems2);

			return true;
		}

		private int FindItemRowIndex(DataGrid grid, IDriverItem item = null) {
			int r = -1;
			try {
				for (int i = 0; i < grid.Items.Count; i++) {
					// The item argument takes priority; otherwise the current cell's item is used,
					// falling back to CurrentItem.
					var obj = item ?? (grid.CurrentCell.Item != null ? grid.CurrentCell.Item : grid.CurrentItem);
					if (obj == grid.Items.GetItemAt(i)) {
						r = i;
						break;
					}
				}
				// If nothing matched and exactly one cell is selected, the search repeats with
				// that cell's item.
				if (r < 0 && grid.SelectedCells.Count == 1) {
					foreach (var item_cell in grid.SelectedCells) {
						r = FindItemRowIndex(grid, (IDriverItem)item_cell.Item);
					}
				}
			} catch (Exception) {
				// On any exception the index found so far is returned, or -1 if none.
				return r;
			}
			return r;
		}

		private DataGridFix GetTagsGrid() {
			return this.gridTags;
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
