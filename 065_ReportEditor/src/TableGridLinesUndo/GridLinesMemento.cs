/*
 * Provides undo and redo for a table's grid-lines switch. Restore reads the rich text box from one
 * index of the restore list and a dictionary of tables from another. It finds the target table by
 * matching each Table's Tag to a stored string, then captures that table's current grid-lines
 * value and a copy of the current flow document. It applies the stored value to the stored table
 * and puts the stored flow document into the box. Finally it rebuilds the view's table dictionary,
 * reselects the table under the same key, and returns a memento holding the captured state.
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

namespace TableGridLinesUndo
{
    class GridLinesMemento : MementoBase
    {
        int _servicesHandleIndex;
        object _interopEnable;
        bool _enable;
        object _flowDocument;
        object _reportView;
        object _newTable;
        int _numberTable;
        string _collectionTableForBackUp;

        public GridLinesMemento(int servicesHandleIndex, PropBool interopEnable, bool enable, FlowDocument flowDocument, ReportView reportView, RTable newTable, int numberTable, string collectionTableForBackUp)
        {
            _servicesHandleIndex = servicesHandleIndex;
            _interopEnable = interopEnable;
            _enable = enable;
            _flowDocument = flowDocument;
            _reportView = reportView;
            _newTable = newTable;
            _numberTable = numberTable;
            _collectionTableForBackUp = collectionTableForBackUp;
        }

        private bool FirstOrDefaultPredicate(KeyValuePair<int, Table> item)
        {
            // Equals is called on the Tag itself, so every Table searched needs a Tag set.
            return item.Value.Tag.Equals(_collectionTableForBackUp);
        }

        public override IMemento<ArrayList> Restore(ArrayList restoreArray)
        {
            var PastRichTextBox = (restoreArray[_servicesHandleIndex] as UIElement) as RichTextBox;

            // If no Tag matches, FirstOrDefault yields the default pair: key 0 and a null Table.
            KeyValuePair<int, Table> pair = (restoreArray[_numberTable] as Dictionary<int, Table>).FirstOrDefault(item => FirstOrDefaultPredicate(item));

            RTable oldTable = new RTable(pair.Value);

            bool oldGridLinesEnable = oldTable.GridLines.Value;
            // Both old values are read before anything changes, otherwise the returned memento
            // would record the restored state instead of the current one.
            var oldFlowDocument = ((ReportDocument)(_reportView as ReportView).Document).CopyFlowDocument();
            // restore
            (_reportView as ReportView)._selectedTable = (RTable)_newTable;
            (_reportView as ReportView)._selectedTable.GridLines.Value = _enable;

            PastRichTextBox.Document = (FlowDocument)_flowDocument;
            (_reportView as ReportView).UpdateTableDictionary();
            (_reportView as ReportView)._selectedTable = new RTable((_reportView as ReportView).Settings.TableDictionary[pair.Key]);
            (_reportView as ReportView).SetNotificationChangesForTable((_reportView as ReportView)._selectedTable);

            // a new UndoRedo is create for RedoList
            return new GridLinesMemento(_servicesHandleIndex, (PropBool)_interopEnable, oldGridLinesEnable, oldFlowDocument, (ReportView)_reportView, (RTable)_newTable, _numberTable, _collectionTableForBackUp);
        }
    }
}
