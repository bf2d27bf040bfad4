using AlarmsEditor.Control;
using CFGCommon;
using CFGCommon.Actions;
using CFGCommon.Collections;
using CFGCommon.Filters;
using CFGCommon.Filters.Tag;
using CFGCommon.Tag;
using CFGCommon.Tree;
using CfgDataStore.Models;
using ConfigSuite.Commands;
using ConfigSuite.Dialogs;
using ConfigSuite.ViewModels;
using IDriverEditor;
using Kernel.Util.Logger;
using OPCHDAClientEditor.Control;
using SearchAndReplace;
using ServiceCommonTypes.Models;
using ServiceCommonTypes.Models.Tag;
using ServiceCommonTypes.Models.Tag.TagRequest;
using ServiceCommonTypes.Models.Tag.TagRequest.TagWriteInfo;
using ServiceCommonTypes.Models.Unit;
using ServiceCommonTypes.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml.Serialization;
using TagsEditor.Commands;
using TagsEditor.Common;
using TagsEditor.Dialogs;
using TagsEditor.Helpers;
using WPFHelpers;
using WPFHelpers.Commands;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using WPFHelpers.MVVM;

namespace TagsEditor.Controls
{
	 public partial class TagsObject : UserControl
	 {

		  private void DataGrid_PreviewMouseLeftButtonDown(DataGridCell cell)
		  {
				if (cell != null)
				{
					 cell.IsEditing = true;
					 ContentPresenter contentPresenter = cell.Content as ContentPresenter;
					 if (contentPresenter != null)
					 {
						  // Builds the editing template and lays it out so the editor controls
						  // exist in the visual tree before they are searched for below.
						  contentPresenter.ApplyTemplate();
						  contentPresenter.UpdateLayout();

						  // Columns at display index 1 and 2 edit through a ComboBox, so their
						  // list is opened; every other column edits through a PhiTextBox.
						  if (cell.Column.DisplayIndex == 1 || cell.Column.DisplayIndex == 2)
						  {
								ComboBox editBox = WPFHelpers.DataGridHelper.GetVisualChild<ComboBox>(contentPresenter);
								if (editBox != null)
								{
									 editBox.IsDropDownOpen = true;
								}
						  }
						  else
						  {
								PhiTextBox tb = WPFHelpers.DataGridHelper.GetVisualChild<PhiTextBox>(contentPresenter);
								if (tb != null)
								{
									 // Focuses and selects the text only when the box isn't
									 // already focused, so a click inside an active editor keeps
									 // the caret where it is.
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

		  private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		  {
				if (e.Column.Header == null)
					 return;

				var tagWrapper = e.Row.Item as DataWrapper<TagsList.TagWrapper>;

				if (tagWrapper == null) return;

				var tagObj = tagWrapper.Data;

				// System tags are read-only, so every edit on them is cancelled.
				if (tagObj.IsSystemTags)
				{
					 e.Cancel = true;
				}
				else
				{
					 // When dynamicTagsEnabled is set, the Dynamic cell edits normally. Otherwise
					 // the flag is flipped here, and only for tags whose Dimension is 1; other
					 // tags keep their value.
					 if (e.Column.Header.ToString() == "Dynamic")
					 {
						  if (dynamicTagsEnabled)
								return;

						  if (tagObj.Dimension == 1)
								tagObj.Dynamic = !tagObj.Dynamic;
						  return;
					 }

					 if (dgTags.SelectedCells == null)
						  return;

					 // The editor is opened only when exactly one cell is selected; a multi-cell
					 // selection edits normally.
					 if (dgTags.SelectedCells.Count != 1)
						  return;

					 // This is the row's position in the filtered view, not the wrapper's Index,
					 // because GetCell works on the displayed rows.
					 var index = dgTags.Items.IndexOf(tagWrapper);
					 DataGridCellInfo dgci = dgTags.SelectedCells[0];
					 int column = dgci.Column.DisplayIndex;

					 if (index < 0)
						  return;

					 if (column < 0)
						  return;

					 DataGridCell cell = DataGridHelper.GetCell(dgTags, index, column);
					 DataGrid_PreviewMouseLeftButtonDown(cell);
				}
		  }

		  private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		  {
				FillDataGrid(DataContext as VirtualizingCollection<TagsList.TagWrapper>);
		  }

		  public void FillDataGrid(VirtualizingCollection<TagsList.TagWrapper> list)
		  {
				// A null DataContext leaves the current view and ItemsSource unchanged.
				if (list == null)
					 return;

				// Each new list gets a fresh view with FilterTag applied before it is bound to the
				// grid.
				tagsView = new ListCollectionView(list);
				tagsView.Filter = FilterTag;

				dgTags.ItemsSource = tagsView;
		  }

		  public ICollectionView View => tagsView;

		  public VirtualizingCollection<TagsList.TagWrapper> GetVirtualizingCollection()
		  {
				if (tagsView == null)
					 return null;

				return tagsView.SourceCollection as VirtualizingCollection<TagsList.TagWrapper>;
		  }



		  //ListView methods

		  public object SelectedItem
		  {
				get
				{
					 // When rows aren't selected as whole items, this falls back to the row of the
					 // first selected cell.
					 if (dgTags.SelectedItem != null)
						  return dgTags.SelectedItem;

					 if (dgTags.SelectedCells.Count > 0)
					 {
						  var c = dgTags.SelectedCells[0];

						  if (c.Item != null)
						  {
								var items = dgTags.Items;

								var index = items.IndexOf(c.Item);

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
					 return;
				}
		  }

		  public bool HasItemSelected()
		  {
				if (dgTags.SelectedCells.Count > 0)
					 return true;
				else return false;
		  }

		  public List<int> GetIndexesSelected()
		  {
				List<int> indexes = new List<int>();

				foreach (var cell in dgTags.SelectedCells)
				{
					 // Collects each row's Index once, even when several of its cells are
					 // selected.
					 var tagWrapper = cell.Item as DataWrapper<TagsList.TagWrapper>;

					 if (tagWrapper != null)
					 {
						  if (!indexes.Contains(tagWrapper.Index))
							  indexes.Add(tagWrapper.Index);
					 }
				}

				return indexes;
		  }

		  public IList SelectedItems
		  {
				get
				{
					 List<DataWrapper<TagsList.TagWrapper>> items = new List<DataWrapper<TagsList.TagWrapper>>();

					 if (dgTags.SelectedCells.Count > 0)
					 {
						  foreach (var cell in dgTags.SelectedCells)
						  {
								var tagWrapper = cell.Item as DataWrapper<TagsList.TagWrapper>;

								if (tagWrapper != null)
								{
									 if (!items.Contains(tagWrapper))
										  items.Add(tagWrapper);
								}
						  }
					 }

					 return items;
				}
		  }

		  public void Select(DataWrapper<TagsList.TagWrapper> tagWrapper)
		  {
				dgTags.SelectedItems.Add(tagWrapper);





				dgTags.ScrollIntoView(tagWrapper);

				dgTags.Focus();


		  }

		  /// <summary>
		  /// This hides UserControl.Focus, so it runs only when called through a TagsObject
		  /// reference.
		  /// </summary>
		  public new void Focus()
		  {
				base.Focus();
				dgTags.Focus();
		  }

		  public System.Collections.IEnumerable ItemsSource
		  {
				get
				{
					 return dgTags.ItemsSource;
				}
				set
				{
					 dgTags.ItemsSource = value;
				}
		  }

		  public ItemCollection Items
		  {
				get
				{
					 return dgTags.Items;
				}
		  }

		  public int SelectedIndex
		  {
				get
				{
					 if (dgTags.SelectedIndex < 0)
					 {
						  int index = -1;

						  // When there is no row selection, this returns the row of the first
						  // selected cell, or -1 when no cell is selected.
						  if (dgTags.SelectedCells.Count > 0)
						  {
								DataGridCellInfo dgci = dgTags.SelectedCells[0];
								if (dgci.Item != null)
									 index = dgTags.Items.IndexOf(dgci.Item);
						  }

						  return index;
					 }

					 return dgTags.SelectedIndex;
				}
				set
				{

					 dgTags.SelectedIndex = value;
					 return;
				}
		  }

		  public ItemContainerGenerator ItemContainerGenerator
		  {
				get
				{
					 return dgTags.ItemContainerGenerator;
				}
		  }

		  public void ScrollIntoView(object item)
		  {
				dgTags.ScrollIntoView(item);
				return;
		  }

		  public void SelectAll()
		  {
				dgTags.SelectAll();
				return;
		  }

		  public void UnselectAll()
		  {
				// Clears both the row selection and the cell selection.
				dgTags.UnselectAll();
				dgTags.UnselectAllCells();
				dgTags.SelectedCells.Clear();
				return;
		  }

		  /// <summary>
		  /// Seleziona e fa il focus sul campo nome del tag alla posizione index
		  /// </summary>
		  public void SetFocusTagName(int index, bool editCell = true)
		  {
				// An index outside the displayed rows is ignored.
				if (index < 0)
					 return;

				if (dgTags.Items.Count <= index)
					 return;

				dgTags.UnselectAll();
				dgTags.UnselectAllCells();


				dgTags.SelectedItem = dgTags.Items[index];

				dgTags.CurrentItem = dgTags.Items[index];

				dgTags.Focus();

				if (!editCell)
					 return;
				if (dgTags.CurrentItem == null)
					 return;

				var cell = DataGridHelper.GetCell(dgTags, dgTags.Items.IndexOf(dgTags.CurrentItem), 0);
				if (cell == null)
					 return;

				DataGrid_PreviewMouseLeftButtonDown(cell);

				if (dgTags.Columns.Count <= 0)
					 return;

				// After the editor opens, the selection is narrowed to the first column's cell of
				// that row.
				var c = new DataGridCellInfo(dgTags.Items[index], dgTags.Columns[0]);

				dgTags.SelectedCells.Clear();

				dgTags.SelectedCells.Add(c);
		  }
	 }
}
