/*
 * Provides undo and redo for the history view, removes history rows as one undoable step, and
 * records setting changes as commands. Each Apply method builds a command from a position in
 * gridItemList and the setting's current value, then passes it to RecordHistory. Undo, redo and
 * removal all mark the document dirty and rerun ValidateItem(null).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace HistoryEditor;

public partial class HistoryView
{
	public int                                UndoCount => undoHistory.UndoCount;
	public int                                RedoCount => undoHistory.RedoCount;

	public void Undo ()
	{
		if (!undoHistory.CanUndo) {
			return;
		}

		// After undoing, the document is marked dirty and then passed to undoHistory.ClearIsDirty,
		// a step Redo does not take.
		undoHistory.Undo();
		document.IsDirty = true;

		undoHistory.ClearIsDirty(document);
		ValidateItem(null);
	}

	public void Redo ()
	{
		if (!undoHistory.CanRedo) {
			return;
		}

		undoHistory.Redo();
		document.IsDirty = true;
		ValidateItem(null);
	}

	private void RemoveFilteredItems ()
	{
		if (historyItems != null) {
			// ToList takes a snapshot of the entries for which HasNoTag is true, so removing them
			// does not change the collection being enumerated.
			foreach (var oHistoryItem in historyItems.Where(HasNoTag).ToList()) {
				historyItems.Remove(oHistoryItem);
			}
		}
	}

	private void RemoveHistory ()
	{
		if (dgHistoryItems == null) {
			return;
		}

		var oHistoryItemRemoved = false;
		// Every RemoveItemMemento recorded before EndCompoundDo is grouped into a single undo
		// step.
		undoHistory.BeginCompoundDo();

		var oHistoryItemOrigin = new List<int>();
		// Removes the selected rows. If nothing is selected and the grid has more than one row, it
		// removes the second-to-last row instead: with 5 rows, that is index 3.
		if (dgHistoryItems.SelectedItems != null && dgHistoryItems.SelectedItems.Count != 0) {
			IList historyItemSelected = dgHistoryItems.SelectedItems;
			for (var i = 0; i < historyItemSelected.Count; i++) {
				var index = HistoryItems.IndexOf(historyItemSelected[i] as HistoryItem);
				if (index >= 0)
					oHistoryItemOrigin.Add(index);
			}
		} else if (dgHistoryItems.Items.Count > 1) {
			oHistoryItemOrigin.Add(dgHistoryItems.Items.Count - 2);
		}

		// Deleting from the highest index down keeps the lower indices valid. For the list [1, 3],
		// row 3 is removed first and then row 1.
		oHistoryItemOrigin.Sort();
		oHistoryItemOrigin.Reverse();

		foreach (var deleteIndex in oHistoryItemOrigin) {
			var historyItem   = HistoryItems[deleteIndex];
			var selectedIndex = HistoryItems.IndexOf(historyItem);
			HistoryItems.RemoveAt(deleteIndex);
			undoHistory.Do(new MementoCommands.RemoveItemMemento(gridItemList.IndexOf(dgHistoryItems), selectedIndex, historyItem));
			oHistoryItemRemoved = true;
		}

		undoHistory.EndCompoundDo();

		// Exceptions from refreshing the grid are ignored, so the cleanup below still runs.
		try {
			dgHistoryItems.Items.Refresh();
		} catch {
		}

		// The default item's table check and the dirty flag are set only when at least one row was
		// actually removed.
		if (oHistoryItemRemoved) {
			if (Document.DefaultItem != null) {
				Document.DefaultItem.CheckTablesOnStart = true;
			}

			Document.IsDirty = true;
		}

		RemoveFilteredItems();
		ValidateItem(null);
		ValidateTags();
	}

	internal void ApplyTableName ()
	{
		var command = new TableNameCommands.SetTableNameCommand(gridItemList.IndexOf(ptbTableName), document.TableName);
		RecordHistory(command);
	}

	internal void ApplyStoreQuality ()
	{
		var command = new StoreQualityCommands.SetStoreQualityCommand(gridItemList.IndexOf(ckbStoreQuality), document.StoreQuality);
		RecordHistory(command);
	}

	internal void ApplyDatabaseConnection (HistoryItem c)
	{
		// The value comes from c, but the command is located by document.DefaultItem's position in
		// gridItemList rather than c's.
		var command = new DatabaseCommands.SetDatabaseConnectionCommand(gridItemList.IndexOf(document.DefaultItem), c.DatabaseConnection);
		RecordHistory(command);
	}

	internal void ApplyHistoryType (HistoryItem c)
	{
		var command = new HistoryTypeCommands.SetHistoryTypeCommand(gridItemList.IndexOf(document.DefaultItem), c.HistoryType);
		RecordHistory(command);
	}

	private void ApplySaveTsFormat (HistoryItem c)
	{
		var command = new SaveFormatCommands.SetSaveTsFormatCommand(gridItemList.IndexOf(document.DefaultItem), c.SaveTsFormatted);
		RecordHistory(command);
	}

	private void ApplyTsFormatType (HistoryItem c)
	{
		var command = new TsFormatCommands.SetTsFormatTypeCommand(gridItemList.IndexOf(document.DefaultItem), c.TsFormatTypeIndex);
		RecordHistory(command);
	}

	private void ApplyTsFormat (HistoryItem c)
	{
		var command = new TsIndexCommands.SetTsFormatCommand(gridItemList.IndexOf(document.DefaultItem), c.TsFormatIndex);
		RecordHistory(command);
	}

	private void ApplyTagPickerTrigger ()
	{
		var command = new TriggerCommands.SetTagPickerTriggerCommand(gridItemList.IndexOf(m_oTagPickerTrigger), document.Trigger);
		RecordHistory(command);
	}

	private void ApplyTableType ()
	{
		var command = new TableCommands.SetTableTypeCommand(gridItemList.IndexOf(cbTableType), document.TableType);
		RecordHistory(command);
	}
}
