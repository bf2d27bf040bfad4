/*
 * Handles pasting tab-separated clipboard rows and plain text into the tunnelling grid, tracks the
 * item being edited, and grows the grid as the user edits or scrolls. PasteRow splits a row into
 * fields and passes the first three to PasteCellValue. PasteCellValue then types each field into
 * the matching cell editor. The shared field activeItem must be set, by PasteRow or
 * OnCurrentCellChanged, before PasteCellValue writes to it. When the last row gains tags,
 * AppendItems adds another row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Editors.Controls.Validation;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Controls;
using Kernel;
using Kernel.Messages;
using Microsoft.Win32;

namespace TunnelingEditor
{
	public partial class TunView : ScrollViewer, INotifyPropertyChanged
	{
		private bool PasteRow(DataGrid grid, int rowIndex, string rowText)
		{
			var cells = rowText.Split('\t').ToList();
			// A row whose first field equals the Script of an internal item is rejected with a
			// warning and nothing is pasted.
			var imExist = Settings.InternalItems.Exists(x => x.Script == cells[0]);
			if (imExist)
			{
				StringBuilder f = new StringBuilder();
				f.AppendLine(String.Format(StringTable.TunView_SameRow));
				Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warn, new MessageData(f.ToString(), Document.FullNameDocument, (Document as TunDocument).GetEditorReference()));
				return false;
			}

			// Rows whose first and third fields are both blank are skipped.
			if (cells[0] == "" && cells[2] == "")
			{
				return false;
			}

			// Only fields 0 to 2 are pasted, into grid columns one higher, so field 0 goes to
			// column 1 (left tag), 1 to column 2 (direction) and 2 to column 3 (right tag).
			for (int column = 0; column < cells.Count; column++)
			{
				if (column >= 3) continue;
				activeItem = tunDocument.Items[rowIndex];
				PasteCellValue(grid, rowIndex, column + 1, cells[column]);
			}

			((TunItem)dgTunItem.Items[rowIndex]).ValidateTunnellingItem();
			return true;
		}

		private void PasteCellValue(DataGrid grid, int rowIndex, int columnIndex, string clipboardContents)
		{
			// Empty fields leave the cell as it is.
			if (String.IsNullOrEmpty(clipboardContents)) return;

			// Applying the template and updating the layout makes the grid build its visuals, so
			// the cell can be looked up.
			grid.ApplyTemplate();
			grid.UpdateLayout();
			var cell = WPFHelpers.MockHelper.Mock.GetCell(grid, rowIndex, columnIndex);
			if (cell == null) return;

			var contentPresenter = cell.Content as ContentPresenter;
			contentPresenter.ApplyTemplate();
			contentPresenter.UpdateLayout();

			// An existing TunItem has its tags and direction copied into activeItem. Otherwise a
			// new item is placed in the cell and added to the document, and activeItem is reset to
			// empty tags and Both.
			if (contentPresenter.Content is TunItem)
			{
				var current = (TunItem)contentPresenter.Content;
				activeItem.TagLeft = current.TagLeft;
				activeItem.Direction = current.Direction;
				activeItem.TagRight = current.TagRight;
			}
			else
			{
				contentPresenter.Content = new TunItem();
				tunDocument.Items.Add(contentPresenter.Content as TunItem);
				activeItem.TagLeft = "";
				activeItem.Direction = TunDirection.Both;
				activeItem.TagRight = "";
			}

			if (columnIndex == 1 || columnIndex == 3)
			{
				var et1 = WPFHelpers.MockHelper.Mock.FindVisualChild<ExpressionBox>(contentPresenter);
				if (et1 != null)
				{
					et1.Focus();
					et1.Text = clipboardContents;
				}
			}
			else if (columnIndex == 2)
			{
				var cb1 = WPFHelpers.MockHelper.Mock.FindVisualChild<ComboBox>(contentPresenter);
				if (cb1 != null)
				{
					cb1.Focus();
					// The direction enum value is used directly as the combo index, so the combo's
					// item order must match the enum.
					cb1.SelectedIndex = (int)TunItem.PasteDirectionValue(clipboardContents);
				}
			}

			DataGridHelper.GetRow(grid, rowIndex);
			// Pasting tags into the last row validates it and appends a fresh row.
			if (rowIndex == tunDocument.Items.Count - 1 && HasTags(dgTunItem.Items[rowIndex] as TunItem))
			{
				((TunItem)dgTunItem.Items[rowIndex]).ValidateTunnellingItem();
				AppendItems(false);
			}
		}

		private void PasteClipboardText(DataGrid grid, int rowIndex, int columnIndex)
		{
			grid.ApplyTemplate();
			grid.UpdateLayout();

			var cell = WPFHelpers.MockHelper.Mock.GetCell(grid, rowIndex, columnIndex);
			if (cell == null) return;

			var contentPresenter = cell.Content as ContentPresenter;
			contentPresenter.ApplyTemplate();
			contentPresenter.UpdateLayout();
			var expressionBox = WPFHelpers.MockHelper.Mock.FindVisualChild<ExpressionBox>(contentPresenter);
			if (expressionBox == null) return;

			expressionBox.Focus();
			var sb = new StringBuilder();
			var clipboardContents = Clipboard.GetText();
			// Trailing line breaks are stripped, so "abc\r\n\n" becomes "abc".
			while (clipboardContents.EndsWith("\r") || clipboardContents.EndsWith("\n"))
				clipboardContents = clipboardContents.EndsWith("\r\n")
					? clipboardContents.Substring(0, clipboardContents.Length - 2)
					: clipboardContents.Substring(0, clipboardContents.Length - 1);
			TagAutoCompleteBox originalContent = WPFHelpers.MockHelper.Mock.FindVisualChild<PhiTextBox>(expressionBox);
			var opText = originalContent.TextBox.Text;
			sb.Append(opText, 0, opText.Length);
			var index = originalContent.TextBox.CaretIndex;
			// The text is inserted at the caret, and the caret moves past it. For example, "ab"
			// with the caret at 1 and clipboard "X" gives "aXb" with the caret at 2.
			sb.Insert(originalContent.TextBox.CaretIndex, clipboardContents);
			originalContent.TextBox.Text = sb.ToString();
			originalContent.TextBox.CaretIndex = index + clipboardContents.Length;
		}

		private void OnCurrentCellChanged(object sender, EventArgs e)
		{
			TagsValidationRules.ValidateScriptTag = false;
			var cell = dgTunItem.CurrentCell;
			if (cell.Item is TunItem)
			{
				// The item being left is validated before the new current item replaces it.
				if (EditingItem != null) EditingItem.ValidateTunnellingItem();
				cell = dgTunItem.CurrentCell;
				EditingItem = cell.Item as TunItem;
				EditingItem.selectedColumn = dgTunItem.CurrentColumn.DisplayIndex;
				// The clone is a snapshot that the append check below reads.
				if (EditingItem != null) OldEditingItem = EditingItem.Clone() as TunItem;
				activeItem = EditingItem;
			}

			if (OldEditingItem != null
				&& dgTunItem.Items.IndexOf(EditingItem) == tunDocument.Items.Count - 1
				&& HasTags(OldEditingItem))
			{
				AppendItems(false);
			}
		}

		private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			SelectedItem = dgTunItem.CurrentItem;
		}

		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Horizontal-only scrolling is ignored.
			if (e.VerticalChange == 0) return;

			// Pending items are inserted, and the grid rebuilt, only when the view is within 30
			// units of the bottom.
			if (Settings.ItemsToAdd.Count > 0
				&& e.VerticalOffset + e.ViewportHeight > e.ExtentHeight - 30)
			{
				if (Settings.InsertNonAddedItems())
				{
					Rebuild(false);
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
