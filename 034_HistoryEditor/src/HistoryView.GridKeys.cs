/*
 * Handles keyboard input for the history item grid. Delete removes rows. Ctrl+C and Ctrl+X copy
 * the selected rows as tab-separated tag and dead band lines. Ctrl+V parses clipboard lines into
 * history items that overwrite rows from the selected index and append the rest. Printable keys
 * start editing a cell. The shared ignoreFocusLoss flag marks an edit in progress: while it is
 * set, Delete, paste parsing and key-started or grid-started edits are skipped. F3 or the edit
 * ending handler clears it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;

namespace HistoryEditor;

public partial class HistoryView : ScrollViewer
{
	private void HandleGridKeyDown (object sender, KeyEventArgs e)
	{
		if (Keyboard.FocusedElement == null)
			return;
		// Only keys pressed while focus is on the grid itself or inside it are handled.
		if (!(Keyboard.FocusedElement is DataGrid) && WPFHelper.GetVisualParent<DataGrid> (Keyboard.FocusedElement as System.Windows.Media.Visual) == null)
			return;
		if (e.Key == Key.Delete)//Delete
		{
			if (!this.ignoreFocusLoss)
				this.RemoveHistory ();
			return;
		}
		if (e.Key == Key.F3 && this.ignoreFocusLoss)
		{
			var cellInfo = DataGridHelper.GetCell (dgHistoryItems, dgHistoryItems.Items.IndexOf (dgHistoryItems.CurrentItem as HistoryItem), dgHistoryItems.CurrentColumn.DisplayIndex);
			if (cellInfo != null)
				cellInfo.IsEditing = false;
			// F3 during an edit leaves the cell's editing state and clears the flag before the
			// grid edit is cancelled.
			this.ignoreFocusLoss = false;
			dgHistoryItems.CancelEdit ();
			return;
		}
		if (Keyboard.Modifiers == ModifierKeys.Control)
		{
			if (e.Key == Key.C || e.Key == Key.X)//Ctrl+C, Ctrl+X
			{
				string itemsText = "";
				var items = dgHistoryItems.SelectedItems.GetEnumerator();
				try
				{
					while (items.MoveNext())
					{
						var item = (HistoryItem)items.Current;
						// Each selected row becomes one line of tag, a tab, the dead band text and
						// CRLF.
						itemsText += item.Tag + "\t" + item.TagChangeDeadBand.ToString () + "\r\n";
					}
				}
				finally
				{
					(items as IDisposable)?.Dispose();
				}
				Clipboard.SetText (itemsText);
				if (e.Key == Key.X)
					this.RemoveHistory ();
			}
			else if (e.Key == Key.V)//Ctrl+V
			{
				if (Clipboard.ContainsText ())
				{
					this.undoHistory.BeginCompoundDo ();
					if (!this.ignoreFocusLoss)
					{
						bool hasInvalidTag = false;
						// CRLF is normalized so lines split on LF. A trailing newline leaves an
						// empty last line, which is dropped below because its tag is empty and its
						// dead band is 0.
						string[] historyLines = Clipboard.GetText ().Replace ("\r\n", "\n").Split('\n');
						List<HistoryItem> items = new List<HistoryItem> ();
						for (int i = 0; i < historyLines.Length; i++)
						{
							// Without a tab, the whole line minus any @ is the tag. With a tab,
							// the text before the first tab is the tag and the rest is parsed as
							// dead band, which stays 0 if parsing fails.
							string tag = historyLines[i].Replace ("@", "");
							double TagChangeDeadBand = 0;
							if (historyLines[i].Contains ("\t"))
							{
								tag = historyLines[i].Substring (0, historyLines[i].IndexOf ("\t"));
								double.TryParse (historyLines[i].Substring (historyLines[i].IndexOf ("\t") + 1), out TagChangeDeadBand);
							}
							var tagRegex = new Regex (@"^[a-zA-Z0-9_.\[\]]+$");
							if (!tagRegex.IsMatch (tag) && !string.IsNullOrEmpty (tag))
								hasInvalidTag = true;
							// A line is kept if it has a valid tag or a non-zero dead band. For
							// example, "bad tag\t5" yields an item with an empty tag and dead band
							// 5, and an error is logged.
							if ((tag != "" && tagRegex.IsMatch (tag)) || TagChangeDeadBand != 0)
							{
								var prevHistoryItem = new HistoryItem (this.Document)
								{
									Tag = tagRegex.IsMatch (tag) ? tag : "",
									TagChangeDeadBand = TagChangeDeadBand
								};
								items.Add (prevHistoryItem);
							}
						}
						if (hasInvalidTag)
							Logger.Log (ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData (StringTable.Hist_Error_PasteInvalidTagName, this.Document.FullNameDocument, this.Document.GetEditorReference ()));
						// With no selection (index -1), the first parsed item is skipped and the
						// following ones are written from row 0. Items past the last row are
						// appended with change handlers registered.
						int rowIndex = dgHistoryItems.SelectedIndex;
						for (int i = 0; i < items.Count; i++, rowIndex++)
						{
							if (rowIndex < 0)
								continue;
							var prevHistoryItem = items[i];
							if (rowIndex < dgHistoryItems.Items.Count)
							{
								this.historyItems[rowIndex].Tag = prevHistoryItem.Tag;
								this.historyItems[rowIndex].TagChangeDeadBand = prevHistoryItem.TagChangeDeadBand;
							}
							else
							{
								prevHistoryItem.RegisterOnPropertyChanged (this.HandlePropertyChanged);
								prevHistoryItem.RegisterOnPropertyChanging (this.OnPropertyChanging);
								this.historyItems.Add (prevHistoryItem);
							}
						}
						try
						{
							dgHistoryItems.Items.Refresh ();
						}
						catch
						{
						}
						// The document is marked dirty only when at least one line produced an
						// item.
						if (items.Count > 0)
							this.document.IsDirty = true;
					}
					this.undoHistory.EndCompoundDo ();
				}
			}
			else
			{
				// Other Ctrl combinations return without running validation.
				return;
			}
			this.ValidateItem (null);
		}
		else if (Keyboard.Modifiers != ModifierKeys.Alt
			&& ((e.Key >= Key.D0 && e.Key <= Key.Z) || (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) || (e.Key >= Key.Oem1 && e.Key <= Key.Oem102)))
		{
			if (this.ignoreFocusLoss)
				return;
			// The edit starts only when a current column exists.
			var cellInfo = dgHistoryItems.CurrentColumn != null ? DataGridHelper.GetCell (dgHistoryItems, dgHistoryItems.Items.IndexOf (dgHistoryItems.CurrentItem as HistoryItem), dgHistoryItems.CurrentColumn.DisplayIndex) : null;
			if (cellInfo != null)
				this.BeginCellEdit (cellInfo);
		}
	}

	private void HandleBeginningEdit (object sender, DataGridBeginningEditEventArgs e)
	{
		if (this.ignoreFocusLoss)
		{
			e.Cancel = true;
			return;
		}
		// Grid-started edits go through BeginCellEdit for the current row and the column being
		// edited.
		var cellInfo = DataGridHelper.GetCell (dgHistoryItems, dgHistoryItems.Items.IndexOf (dgHistoryItems.CurrentItem as HistoryItem), e.Column.DisplayIndex);
		if (cellInfo != null)
			this.BeginCellEdit (cellInfo);
	}

	/// <summary>
	/// Ending a cell edit clears the flag so Delete, paste and typing act again.
	/// </summary>
	private void HandleCellEditEnding (object sender, DataGridCellEditEndingEventArgs e) => this.ignoreFocusLoss = false;
}
