/*
 * Exposes the grid's appearance and data-source settings as properties that report changes, and
 * rebuilds the grid's column list from the configured Type. Most setters return early when the
 * value is unchanged, call SetChanging only while InUndoRedo is false, then assign and call
 * SetChanged. UpdateColumns turns notifications off, runs one of the Create*Columns helpers, then
 * turns them back on. Those helpers clear the shared _columns list, or create it if it is null,
 * and then fill it. The column names come from fixed audit fields, the database column names, or
 * the first line of CSV values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ConfigSuite;
using Kernel.Helpers; 
using ServiceCommonTypes;
using Kernel.DataBaseHelper; 
using WPFHelpers;
using WPFHelpers.Collections;
using ICSharpCode.AvalonEdit.Document; 

namespace Editors.PropertyObjects
{
    public partial class PropDataGridConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty
    {
        #region public properties

        public PropBrush CellBackground
        {
            get { return _cellBackground; }
            set
            {
                // Assigning the current value returns here, so neither SetChanging nor SetChanged
                // is raised.
                if (_cellBackground == value)
                    return;
                
                // SetChanging is skipped while InUndoRedo is true, but SetChanged is still raised
                // after the assignment.
                if (!InUndoRedo)
                    SetChanging("CellBackground");
                _cellBackground = value;
                SetChanged("CellBackground");
            }
        }

        public PropBrush SelectedCellForeground
        {
            get { return _selectedCellForeground; }
            set
            {
                if (_selectedCellForeground == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("SelectedCellForeground");
                _selectedCellForeground = value;
                SetChanged("SelectedCellForeground");
            }
        }

        public PropBrush SelectedCellBackground
        {
            get { return _selectedCellBackground; }
            set
            {
                if (_selectedCellBackground == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("SelectedCellBackground");
                _selectedCellBackground = value;
                SetChanged("SelectedCellBackground");
            }
        }

        public CsvPropConfig CsvConfig
        {
            get => _csvconfig;
            set
            {
                if(_csvconfig != value)
                {
                    if(!InUndoRedo)   
                        SetChanging("CsvConfig");
                    _csvconfig = value;
                    SetChanged("CsvConfig");
                }
            }
        }

        public string TagError
        {
            get => _tag;
            set
            {
                if (_tag != value)
                {
                    // Unlike the other setters, this one calls SetChanging whatever the InUndoRedo
                    // state is.
                    SetChanging("TagError");
                    _tag = value;
                    SetChanged("TagError");
                }
            }
        }

        public PHIObservableCollectionWpf<DataGridColumn> Columns
        {
            get { return _columns; }
            set
            { 
                // There is no equality check and no SetChanging here, so every assignment,
                // including the same instance, replaces the list and raises SetChanged.
                _columns = value; 
                SetChanged("Columns");
            }
        }

        public PropEditDateTime FilterDates
        {
            get { return _filterDates; }
            set
            { 
                _filterDates = value;
                SetChanged("FilterDates");
            }
        }

        public int HistoryOffset
        {
            get { return _historyOffset; }
            set
            {
                if (_historyOffset == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("HistoryOffset");
                _historyOffset = value;
                SetChanged("HistoryOffset");
            }
        }

        public bool MultiSelection
        {
            get { return _multiSelection; }
            set
            { 
                // There is no equality check here, so assigning the current value still raises
                // both SetChanging and SetChanged.
                if(!InUndoRedo)
                    SetChanging("MultiSelection");
                _multiSelection = value;
                SetChanged("MultiSelection");
            }
        }

        public int GridLinesVisibility
        {
            get { return _gridLinesVisibility; }
            set
            {
                if (_gridLinesVisibility == value)
                    return;
                if (!InUndoRedo)
                {
                    SetChanging("GridLinesVisibility");
                }
                _gridLinesVisibility = value;
                SetChanged("GridLinesVisibility");
            }
        }

        #endregion

        #region methods

        public void CreateAuditColumns()
        {
            // An existing collection is cleared and reused; a new one is created only when none
            // exists.
            if (_columns != null)
                _columns.Clear();
            else
                _columns = new PHIObservableCollectionWpf<DataGridColumn>();

            // Adds five fixed columns. Only the timestamp column passes true for the first flag
            // and uses the DateTime filter type; the other four pass 0.
            _columns.Add(new DataGridColumn("user_login", "User", string.Empty, 50, false, false, 0, "", 1));
            _columns.Add(new DataGridColumn("action", "Action", string.Empty, 50, false, false, 0, "", 1));
            _columns.Add(new DataGridColumn("message", "Message", string.Empty, 120, false, false, 0, "", 1));
            _columns.Add(new DataGridColumn("comment", "Comment", string.Empty, 120, false, false, 0, "", 1));
            _columns.Add(new DataGridColumn("timestamp", "Timestamp", string.Empty, 140, true, false, DataGridColumn.DataGridFilterType.DateTime, "", 1));
        }

        public void CreateCsvColumns()
        {
            if (_columns != null)
                _columns.Clear();
            else
                _columns = new PHIObservableCollectionWpf<DataGridColumn>();

            // Only the first returned line is used, and each of its values becomes a column. When
            // nothing is returned, the list stays empty.
            List<List<object>> buflines = GetCsvValuesScreenTag(true, "");

            List<object> line = buflines.Count > 0 ? buflines[0] : new List<object>();

            foreach (var l in line)
            {
                // Null values are skipped, so a first line with three values, one of them null,
                // gives two columns. ToString supplies both the name and the header.
                if (l != null)
                {
                    string t = l.ToString();
                    _columns.Add(new DataGridColumn(t, t, string.Empty, 50, false, false, 0, "", 1));
                }
            }
        }

        /// <summary>
        /// The filter type ends with an empty column list.
        /// </summary>
        private void CreateColumnsFilter()
        {
            if (_columns != null)
                _columns.Clear();
            else
                _columns = new PHIObservableCollectionWpf<DataGridColumn>();
        }

        private void CreateTableColumns()
        {
            if (_columns == null)
                _columns = new PHIObservableCollectionWpf<DataGridColumn>();

            // Unlike the other helpers, this one reads the names before clearing the list. Each
            // name is used as both field and header, with width 50.
            List<string> arr = GetColumnsName();
            _columns.Clear();
            foreach (var c in arr)
                _columns.Add(new DataGridColumn(c, c, string.Empty, 50, false, false, 0, "", 1));
        }
        #endregion

        public void UpdateColumns()
        {
            bool columnsChanged = false;
            // Notifications stay off while the list is rebuilt and are turned back on after the
            // switch.
            SetNotificationChanges(false);
            // A Type outside 0 to 3 matches no case, so the columns are left as they were.
            switch (Type)
            {
                case 0:
                    CreateAuditColumns();
                    break;
                case 1:
                    CreateTableColumns();
                    columnsChanged = true;
                    break;
                case 2:
                    CreateColumnsFilter();
                    break;
                case 3:
                    CreateCsvColumns();
                    break;
            }
            SetNotificationChanges(true);
            // Only Type 1 sets this flag. For example, Type 1 rebuilds from the table names and
            // then raises SetChanged("Columns") once notifications are back on.
            if (columnsChanged)
                SetChanged("Columns");
        }

        /// <summary>
        /// Returns the keys of the map that the database manager gives for the table. When
        /// GetDbManager returns null, the result is an empty list.
        /// </summary>
        public List<string> GetTabNames(string tableName) 
        {
            DatabaseManager dbManager = GetDbManager();
            if (dbManager != null)
                return dbManager.GetColumnsName(tableName).Keys.ToList();
            else
                return new List<string>();
        }
    }
}
