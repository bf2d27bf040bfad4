/*
 * Connects the tag data grid to a virtualized collection of tag wrappers and handles pasting and
 * editing cells. FillDataGrid wraps the collection in a filtered ListCollectionView, which View
 * and GetVirtualizingCollection then expose, so both return null until it has run, normally from a
 * DataContext change. FillRow writes one pasted value into a row and marks the tag's view as
 * pasting while it does. OnBeginningCellEdit blocks system tags, handles the Dynamic column
 * itself, and otherwise opens the single selected cell's editor through BeginCellEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls
{
	/// <summary>
	/// Interaction logic for TagsObject.xaml
	/// </summary>
	public partial class TagsObject : UserControl
	{
		#region Metodos, Propiedades

		public ICollectionView View
		{
			get { return tagsView; }
		}

		public object SelectedItem
		{
			// With cell selection, SelectedItem can be null, so the first selected cell's item is
			// used instead, but only if it is still found in the grid's items.
			get
			{
				if (dgTags.SelectedItem != null)
				{
					return dgTags.SelectedItem;
				}

				if (dgTags.SelectedCells.Count > 0)
				{
					DataGridCellInfo cellInfo = dgTags.SelectedCells[0];

					if (cellInfo.Item != null)
					{
						int index = dgTags.Items.IndexOf(cellInfo.Item);

						if (index >= 0)
						{
							return dgTags.Items[index];
						}
					}
				}

				return null;
			}
			set
			{
				dgTags.SelectedItem = value;
			}
		}

		public void FillDataGrid(VirtualizingCollection<TagsList.TagWrapper> list)
		{
			if (list != null)
			{
				// A new view is built on each call, and a null list leaves the previous view and
				// ItemsSource in place.
				tagsView = new ListCollectionView(list);
				tagsView.Filter = FilterTag;
				dgTags.ItemsSource = tagsView;
			}
		}

		public VirtualizingCollection<TagsList.TagWrapper> GetVirtualizingCollection()
		{
			if (tagsView != null)
			{
				// Gives null if the view's source is not this collection type.
				return tagsView.SourceCollection as VirtualizingCollection<TagsList.TagWrapper>;
			}

			return null;
		}

		public bool HasItemSelected()
		{
			return dgTags.SelectedCells.Count > 0;
		}

		public List<int> GetIndexesSelected()
		{
			List<int> indexes = new List<int>();

			foreach (DataGridCellInfo cellInfo in dgTags.SelectedCells)
			{
				DataWrapper<TagsList.TagWrapper> model = cellInfo.Item as DataWrapper<TagsList.TagWrapper>;

				// Several selected cells on one row share an item, so each row index is kept once,
				// in selection order; selecting three cells of row 4 gives [4].
				if (model != null && !indexes.Contains(model.Index))
				{
					indexes.Add(model.Index);
				}
			}

			return indexes;
		}

		private void FillRow(int row, int column, string value)
		{
			DataWrapper<TagsList.TagWrapper> model = null;
			DataGridCell cell = null;

			// A row equal to Items.Count means pasting one past the last row, so the insert
			// handler is called first and the bounds check below decides whether the row now
			// exists.
			if (Items.Count == row && insertTagHandler != null)
			{
				insertTagHandler();
			}

			if (row < 0 || Items.Count <= row)
			{
				return;
			}

			model = Items[row] as DataWrapper<TagsList.TagWrapper>;

			// IsPastingCells stays true only while the value is assigned and is reset after the
			// switch.
			model.Data.View.IsPastingCells = true;

			switch (column)
			{
				case 0:
					cell = dgTags.GetCell(row, column);

					if (cell != null && cell.IsEditing && cell.Content is ContentPresenter cp)
					{
						cp.ApplyTemplate();
						cp.UpdateLayout();
						TagAutoCompleteBox tab = (TagAutoCompleteBox)cp.GetVisualChild<PhiTextBox>();

						if (tab != null)
						{
							if (tab.TextBox != null && tab.TextBox.SelectionLength > 0)
							{
								// A pasted value replaces the selected text: "abcdef" with
								// selection start 2 and length 2, pasting "X", gives "ab" + "X" +
								// "ef" = "abXef".
								string stringBefore = tab.TextBox.Text.Substring(0, tab.TextBox.SelectionStart);
								int selectionEnd = tab.TextBox.SelectionStart + tab.TextBox.SelectionLength;
								string stringAfter = tab.TextBox.Text.Substring(selectionEnd);

								value = stringBefore + value + stringAfter;
							}

							tab.Text = value;

							if (tab.TextBox != null)
							{
								tab.TextBox.CaretIndex = tab.Text.Length;
							}
						}
					}

					model.Data.Name = value;
					break;
				case 1: model.Data.Type = value; break;
				// Values that do not parse are dropped, leaving the field unchanged.
				case 2: if (int.TryParse(value, out int dimension)) model.Data.Dimension = dimension; break;
				case 3: if (int.TryParse(value, out int size1)) model.Data.Size1 = size1; break;
				case 4: if (int.TryParse(value, out int size2)) model.Data.Size2 = size2; break;
				case 5: if (int.TryParse(value, out int size3)) model.Data.Size3 = size3; break;
				case 6: if (bool.TryParse(value, out bool dynamic)) model.Data.Dynamic = dynamic; break;
			}

			model.Data.View.IsPastingCells = false;
		}

		private void BeginCellEdit(DataGridCell cell)
		{
			if (cell != null)
			{
				cell.IsEditing = true;

				if (cell.Content is ContentPresenter cp)
				{
					cp.ApplyTemplate();
					cp.UpdateLayout();

					// Display indexes 1 and 2 edit through a ComboBox whose drop-down is opened;
					// other columns focus the PhiTextBox and select its text unless it already has
					// focus.
					if (cell.Column.DisplayIndex == 1 || cell.Column.DisplayIndex == 2)
					{
						ComboBox cb = cp.GetVisualChild<ComboBox>();
						if (cb != null)
						{
							cb.IsDropDownOpen = true;
						}
					}
					else
					{
						PhiTextBox tb = cp.GetVisualChild<PhiTextBox>();

						if (tb != null)
						{
							if (!tb.IsFocused)
							{
								tb.Focus();
								tb.SelectAll();
							}
						}
					}
				}
			}
		}

		#endregion Metodos, Propiedades

		#region Events

		private void OnBeginningCellEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			if (e.Column.Header == null)
			{
				return;
			}

			DataWrapper<TagsList.TagWrapper> model = e.Row.Item as DataWrapper<TagsList.TagWrapper>;

			if (model == null)
			{
				return;
			}

			if (model.Data.IsSystemTags)
			{
				e.Cancel = true;
				return;
			}

			if (e.Column.Header.ToString() == "Dynamic")
			{
				// Dynamic is toggled only before initialization and when Dimension is 1; the edit
				// itself is not cancelled.
				if (!isInitialized && model.Data.Dimension == 1)
				{
					model.Data.Dynamic = !model.Data.Dynamic;
				}

				return;
			}

			if (dgTags.SelectedCells == null)
			{
				return;
			}

			// The editor is opened only when exactly one cell is selected.
			if (dgTags.SelectedCells.Count != 1)
			{
				return;
			}

			int rowId = dgTags.Items.IndexOf(model);

			DataGridCellInfo sc = dgTags.SelectedCells[0];
			int selIndex = sc.Column.DisplayIndex;

			if (rowId < 0 || selIndex < 0)
			{
				return;
			}

			DataGridCell selectedCell = dgTags.GetCell(rowId, selIndex);
			if (selectedCell == null)
			{
				return;
			}

			BeginCellEdit(selectedCell);
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A DataContext of any other type gives null, so the grid keeps its current source.
			FillDataGrid(DataContext as VirtualizingCollection<TagsList.TagWrapper>);
		}

		#endregion Events
	}
}
