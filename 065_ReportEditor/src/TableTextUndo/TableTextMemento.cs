/*
 * Provides undo and redo for a table's row count. Restore reads the rich text box and the
 * dictionary of tables from two indexes of the restore list, and locates the table whose Tag
 * equals a stored string. It builds the opposite memento from the current row count and a copy of
 * the current document before touching anything. It then sets the stored row count on the stored
 * table and swaps in the stored flow document. Finally it refreshes the view's table dictionary
 * and reselects the table under the matched key.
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

namespace TableTextUndo
{
    class TableTextMemento : MementoBase
    {
        int _servicesHandleIndex;
        object _interopNumberOfRows;
        int _rows;
        object _flowDocument;
        object _reportView;
        object _newTable;
        /// <summary>
        /// Index into the restore list where the Dictionary&lt;int, Table&gt; of the document's
        /// tables is kept.
        /// </summary>
        int _numberTable;
        string _collectionTableForBackUp;

        public TableTextMemento(int servicesHandleIndex, PropEditInt interopNumberOfRows, int rows, FlowDocument flowDocument, ReportView reportView, RTable newTable, int numberTable, string collectionTableForBackUp)
        {
            _servicesHandleIndex = servicesHandleIndex;
            _interopNumberOfRows = interopNumberOfRows;
            _rows = rows;
            _flowDocument = flowDocument;
            _reportView = reportView;
            _newTable = newTable;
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
            // The row count and document copy are taken before the restore below, so the memento
            // built next reverses exactly this step.
            int oldRows = oldTable.NumberOfRows.Value;
            // a new UndoRedo is create for RedoList
            TableTextMemento newOldUndoRedoerstore = new TableTextMemento(_servicesHandleIndex, (PropEditInt)_interopNumberOfRows, oldRows, ((ReportDocument)(_reportView as ReportView).Document).CopyFlowDocument(), (ReportView)_reportView, (RTable)_newTable, _numberTable, _collectionTableForBackUp);

            // restore
            (_reportView as ReportView)._selectedTable = (RTable)_newTable;
            (_reportView as ReportView)._selectedTable.NumberOfRows.Value = _rows;

            PastRichTextBox.Document = (FlowDocument)_flowDocument;
            (_reportView as ReportView).UpdateTableDictionary();
            (_reportView as ReportView)._selectedTable = new RTable((_reportView as ReportView).Settings.TableDictionary[pair.Key]);
            (_reportView as ReportView).SetNotificationChangesForTable((_reportView as ReportView)._selectedTable);

            return newOldUndoRedoerstore;
        }
    }
}
