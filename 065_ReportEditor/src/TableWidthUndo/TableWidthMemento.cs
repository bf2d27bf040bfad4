/*
 * Provides undo and redo for one column's width in a table. Restore finds the table in the
 * dictionary held at one index of the restore list by matching Tags against a stored string. It
 * reads the current width of the stored column and copies the current flow document. It then
 * writes the stored width through the stored table, puts the stored flow document into the rich
 * text box taken from another index, and refreshes and reselects the table. The captured width and
 * document go into the memento it returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Editors.PropertyObjects;
using Commands;
using Memento;
using ReportEditor;
using ReportEditor.Objects;

namespace TableWidthUndo
{
    class TableWidthMemento : MementoBase
    {
        int _servicesHandleIndex;
        object _interopColumnWidth;
        double _width;
        object _flowDocument;
        object _reportView;
        object _newTable;
        /// <summary>
        /// Zero-based index into the table's Columns, used both to select the column and to read
        /// its width.
        /// </summary>
        int _column;
        int _numberTable;
        string _collectionTableForBackUp;

        public TableWidthMemento(int servicesHandleIndex, PropEditDouble interopColumnWidth, double width, FlowDocument flowDocument, ReportView reportView, RTable newTable, int column, int numberTable, string collectionTableForBackUp)
        {
            _servicesHandleIndex = servicesHandleIndex;
            _interopColumnWidth = interopColumnWidth;
            _width = width;
            _flowDocument = flowDocument;
            _reportView = reportView;
            _newTable = newTable;
            _column = column;
            _numberTable = numberTable;
            _collectionTableForBackUp = collectionTableForBackUp;
        }

        private bool FirstOrDefaultPredicate(KeyValuePair<int, Table> item)
        {
            return item.Value.Tag.Equals(_collectionTableForBackUp);
        }

        public override IMemento<ArrayList> Restore(ArrayList restoreArray)
        {
            var PastRichTextBox = (restoreArray[_servicesHandleIndex] as UIElement) as RichTextBox;

            // If no Tag matches, FirstOrDefault yields the default pair: key 0 and a null Table.
            KeyValuePair<int, Table> pair = (restoreArray[_numberTable] as Dictionary<int, Table>).FirstOrDefault(item => FirstOrDefaultPredicate(item));

            RTable oldTable = new RTable(pair.Value);
            // This points the fresh RTable's column selection at the stored column, e.g. a _column
            // of 2 targets the third column, whose width is then read from Columns[2].
            oldTable.ColumnName.SelectedIndex = _column;
            oldTable.ColumnName.SetValue(oldTable.ColumnName, "SelectedIndex");

            double oldWidth = oldTable._table.Columns[_column].Width.Value;
            // The old width and document copy are captured before the restore so the returned
            // memento can reverse it.
            var oldDocument = ((ReportDocument)(_reportView as ReportView).Document).CopyFlowDocument();

            // restore
            (_reportView as ReportView)._selectedTable = (RTable)_newTable;
            ((ReportDocument)(_reportView as ReportView).Document).InUndoRedo = true;
            (_reportView as ReportView)._selectedTable.ColumnWidth.Value = _width;
            ((ReportDocument)(_reportView as ReportView).Document).InUndoRedo = false;

            PastRichTextBox.Document = (FlowDocument)_flowDocument;
            (_reportView as ReportView).UpdateTableDictionary();
            (_reportView as ReportView)._selectedTable = new RTable((_reportView as ReportView).Settings.TableDictionary[pair.Key]);
            (_reportView as ReportView).SetNotificationChangesForTable((_reportView as ReportView)._selectedTable);

            // a new UndoRedo is create for RedoList
            return new TableWidthMemento(_servicesHandleIndex, (PropEditDouble)_interopColumnWidth, oldWidth, oldDocument, (ReportView)_reportView, (RTable)_newTable, _column, _numberTable, _collectionTableForBackUp);
        }
    }
}
