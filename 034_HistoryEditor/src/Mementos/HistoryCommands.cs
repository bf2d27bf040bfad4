/*
 * Defines the concrete undo steps of the history view, each in its own namespace.
 * InsertItemMemento and RemoveItemMemento form a pair: restoring either one changes the grid's
 * item list and returns the other, so undo and redo alternate between them. The other classes bind
 * HistoryValueMemento or DefaultItemMemento to one control property or one default-item setting at
 * an index of the target list. Restoring one of these writes the kept value and returns a step
 * holding the value it replaced. Each index must point at an object of the type the lambda casts
 * to, or the cast throws.
 */
using System.Collections;
using System.Windows.Controls;
using HistoryEditor.Mementos;
using Memento;

// The undo steps of the history view that it names by command group (HistoryView.UndoAndApply.cs, .FillAndEdit.cs, .Import.cs).

namespace HistoryEditor.UndoCommands
{
    /// <summary>
    /// A row added to the items grid at that position: Restore takes it out again.
    /// </summary>
    public class InsertItemMemento : HistoryMemento
    {
        private readonly int gridIndex;
        private readonly HistoryItem item;

        public InsertItemMemento(int gridIndex, HistoryItem item)
        {
            this.gridIndex = gridIndex;
            this.item = item;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var items = GridItems(target, gridIndex);
            // The row is read before removal so the returned RemoveItemMemento can put the item
            // back in the same place. If the item is not in the list, IndexOf gives -1, Remove
            // changes nothing, and the later restore appends it instead.
            int row = items.IndexOf(item);
            items.Remove(item);
            return new MementoCommands.RemoveItemMemento(gridIndex, row, item);
        }
    }
}

namespace HistoryEditor.MementoCommands
{
    /// <summary>
    /// A row taken out of the items grid at that position from the given row: Restore puts it back there.
    /// </summary>
    public class RemoveItemMemento : HistoryMemento
    {
        private readonly int gridIndex;
        private readonly int row;
        private readonly HistoryItem item;

        public RemoveItemMemento(int gridIndex, int row, HistoryItem item)
        {
            this.gridIndex = gridIndex;
            this.row = row;
            this.item = item;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var items = GridItems(target, gridIndex);
            // A row outside 0..Count is clamped to an append, for example -1 from a missing item
            // or a row left stale by a shrunken list. With 3 items and row 5, the item goes in at
            // index 3.
            items.Insert(row < 0 || row > items.Count ? items.Count : row, item);
            return new UndoCommands.InsertItemMemento(gridIndex, item);
        }
    }
}

namespace HistoryEditor.TableNameCommands
{
    public class SetTableNameCommand : HistoryValueMemento<string>
    {
        /// <summary>
        /// Reads and writes the Valor of the PhiTextBox at index, so the undo value is whatever
        /// text the box held.
        /// </summary>
        public SetTableNameCommand(int index, string tableName)
            : base(tableName, target => ((WPFHelpers.Controls.PhiTextBox)target[index]).Valor, (target, v) => ((WPFHelpers.Controls.PhiTextBox)target[index]).Valor = v)
        {
        }
    }
}

namespace HistoryEditor.StoreQualityCommands
{
    public class SetStoreQualityCommand : HistoryValueMemento<bool>
    {
        /// <summary>
        /// IsChecked == true maps both unchecked and indeterminate (null) to false, so a null state
        /// comes back as false on undo.
        /// </summary>
        public SetStoreQualityCommand(int index, bool storeQuality)
            : base(storeQuality, target => ((CheckBox)target[index]).IsChecked == true, (target, v) => ((CheckBox)target[index]).IsChecked = v)
        {
        }
    }
}

namespace HistoryEditor.TableCommands
{
    public class SetTableTypeCommand : HistoryValueMemento<int>
    {
        public SetTableTypeCommand(int index, int tableType)
            : base(tableType, target => ((ComboBox)target[index]).SelectedIndex, (target, v) => ((ComboBox)target[index]).SelectedIndex = v)
        {
        }
    }
}

namespace HistoryEditor.TriggerCommands
{
    public class SetTagPickerTriggerCommand : HistoryValueMemento<string>
    {
        public SetTagPickerTriggerCommand(int index, string trigger)
            : base(trigger, target => ((Editors.Controls.TagPicker)target[index]).TPNameTag, (target, v) => ((Editors.Controls.TagPicker)target[index]).TPNameTag = v)
        {
        }
    }
}

namespace HistoryEditor.DatabaseCommands
{
    public class SetDatabaseConnectionCommand : DefaultItemMemento<string>
    {
        /// <summary>
        /// Writes straight to the HistoryItem at index rather than through a bound control.
        /// </summary>
        public SetDatabaseConnectionCommand(int index, string connection)
            : base(index, connection, item => item.DatabaseConnection, (item, v) => item.DatabaseConnection = v)
        {
        }
    }
}

namespace HistoryEditor.HistoryTypeCommands
{
    public class SetHistoryTypeCommand : DefaultItemMemento<int>
    {
        public SetHistoryTypeCommand(int index, int historyType)
            : base(index, historyType, item => item.HistoryType, (item, v) => item.HistoryType = v)
        {
        }
    }
}

namespace HistoryEditor.SaveFormatCommands
{
    public class SetSaveTsFormatCommand : DefaultItemMemento<bool>
    {
        public SetSaveTsFormatCommand(int index, bool saveTsFormatted)
            : base(index, saveTsFormatted, item => item.SaveTsFormatted, (item, v) => item.SaveTsFormatted = v)
        {
        }
    }
}

namespace HistoryEditor.TsFormatCommands
{
    public class SetTsFormatTypeCommand : DefaultItemMemento<int>
    {
        /// <summary>
        /// Sets TsFormatTypeIndex; SetTsFormatCommand below keeps the separate TsFormatIndex.
        /// </summary>
        public SetTsFormatTypeCommand(int index, int tsFormatTypeIndex)
            : base(index, tsFormatTypeIndex, item => item.TsFormatTypeIndex, (item, v) => item.TsFormatTypeIndex = v)
        {
        }
    }
}

namespace HistoryEditor.TsIndexCommands
{
    public class SetTsFormatCommand : DefaultItemMemento<int>
    {
        /// <summary>
        /// TsFormatIndex is the value that OnTagFormatSelectionChanged tests against zero before it
        /// warns.
        /// </summary>
        public SetTsFormatCommand(int index, int tsFormatIndex)
            : base(index, tsFormatIndex, item => item.TsFormatIndex, (item, v) => item.TsFormatIndex = v)
        {
        }
    }
}
