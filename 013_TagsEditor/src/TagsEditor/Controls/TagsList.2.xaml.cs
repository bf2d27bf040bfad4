/*
 * Handles in-grid editing of tag rows. When a cell begins editing, system tags are refused, and
 * the Dynamic column flips its flag directly for one-dimensional tags unless dynamic tags are
 * enabled. Otherwise the single selected cell is put into edit mode: columns 1 and 2 open their
 * combo box, and the rest focus their text box with the text selected.
 */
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
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;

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
						  // The template is applied and laid out first so that the editing
						  // controls exist when the visual tree is searched below.
						  contentPresenter.ApplyTemplate();
						  contentPresenter.UpdateLayout();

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
									 // An already-focused box keeps its caret and selection as
									 // they are.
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
				// A null header is caught here because the Dynamic check below calls ToString on
				// it.
				if (e.Column.Header == null)
					 return;

				var tagWrapper = e.Row.Item as DataWrapper<TagsList.TagWrapper>;

				if (tagWrapper == null) return;

				var tagObj = tagWrapper.Data;

				if (tagObj.IsSystemTags)
				{
					 e.Cancel = true;
				}
				else
				{
					 if (e.Column.Header.ToString() == "Dynamic")
					 {
						  if (dynamicTagsEnabled)
								return;

						  // Tags of any other dimension leave the flag unchanged, and the edit
						  // itself is not cancelled.
						  if (tagObj.Dimension == 1)
								tagObj.Dynamic = !tagObj.Dynamic;
						  return;
					 }

					 if (dgTags.SelectedCells == null)
						  return;

					 if (dgTags.SelectedCells.Count != 1)
						  return;

					 var index = dgTags.Items.IndexOf(tagWrapper);
					 // The column comes from the one selected cell, not from e.Column.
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

		  public new void Focus()
		  {
				base.Focus();
				// The grid takes focus after the control itself, so keyboard input reaches the
				// grid.
				dgTags.Focus();
		  }
	 }
}
