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
            get { return vXUw6YXolho; }
            set
            {
                if (vXUw6YXolho == value)
                    return;
                
                // During undo or redo SetChanging is skipped so that replaying a change is not
                // recorded again, while SetChanged still notifies.
                if (!InUndoRedo)
                    SetChanging("CellBackground");
                vXUw6YXolho = value;
                SetChanged("CellBackground");
            }
        }

        public PropBrush SelectedCellForeground
        {
            get { return yfMw6OLD1bQ; }
            set
            {
                if (yfMw6OLD1bQ == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("SelectedCellForeground");
                yfMw6OLD1bQ = value;
                SetChanged("SelectedCellForeground");
            }
        }

        public PropBrush SelectedCellBackground
        {
            get { return t2pw6Sem5r2; }
            set
            {
                if (t2pw6Sem5r2 == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("SelectedCellBackground");
                t2pw6Sem5r2 = value;
                SetChanged("SelectedCellBackground");
            }
        }

        public CsvPropConfig CsvConfig
        {
            get => kwlw6PhyouG;
            set
            {
                // The comparison uses the type's own equality, so an equal but separate
                // configuration does not count as a change.
                if(kwlw6PhyouG != value)
                {
                    if(!InUndoRedo)   
                        SetChanging("CsvConfig");
                    kwlw6PhyouG = value;
                    SetChanged("CsvConfig");
                }
            }
        }

        public string TagError
        {
            get => NTEw67kAxBL;
            set
            {
                if (NTEw67kAxBL != value)
                {
                    // Unlike the other tracked setters, this one calls SetChanging even during
                    // undo or redo.
                    SetChanging("TagError");
                    NTEw67kAxBL = value;
                    SetChanged("TagError");
                }
            }
        }

        public PHIObservableCollectionWpf<DataGridColumn> Columns
        {
            get { return RMvw6b0PEMG; }
            // Replacing the collection raises only SetChanged, so the swap is not recorded with
            // SetChanging.
            set
            { 
                RMvw6b0PEMG = value; 
                SetChanged("Columns");
            }
        }

        public PropEditDateTime FilterDates
        {
            get { return kVcw6c9WHYB; }
            // The date filter is replaced without SetChanging, so the swap is not recorded with
            // SetChanging either.
            set
            { 
                kVcw6c9WHYB = value;
                SetChanged("FilterDates");
            }
        }

        public int HistoryOffset
        {
            get { return mfdw6k3IFQI; }
            set
            {
                if (mfdw6k3IFQI == value)
                    return;
                
                if (!InUndoRedo)
                    SetChanging("HistoryOffset");
                mfdw6k3IFQI = value;
                SetChanged("HistoryOffset");
            }
        }

        public bool MultiSelection
        {
            get { return lmLw6nJAbTe; }
            // There is no equality check here, so assigning the current value still records a
            // change and raises a notification.
            set
            { 
                if(!InUndoRedo)
                    SetChanging("MultiSelection");
                lmLw6nJAbTe = value;
                SetChanged("MultiSelection");
            }
        }

        public int GridLinesVisibility
        {
            get { return QjHw6MLGxnL; }
            set
            {
                if (QjHw6MLGxnL == value)
                    return;
                if (!InUndoRedo)
                {
                    SetChanging("GridLinesVisibility");
                }
                QjHw6MLGxnL = value;
                SetChanged("GridLinesVisibility");
            }
        }

        #endregion

        #region methods

        public void CreateAuditColumns()
        {
            if (RMvw6b0PEMG != null)
                RMvw6b0PEMG.Clear();
            else
                RMvw6b0PEMG = new PHIObservableCollectionWpf<DataGridColumn>();

            // The audit columns are fixed; only the timestamp column is marked with a flag and
            // given the DateTime filter type.
            RMvw6b0PEMG.Add(new DataGridColumn("user_login", "User", string.Empty, 50, false, false, 0, "", 1));
            RMvw6b0PEMG.Add(new DataGridColumn("action", "Action", string.Empty, 50, false, false, 0, "", 1));
            RMvw6b0PEMG.Add(new DataGridColumn("message", "Message", string.Empty, 120, false, false, 0, "", 1));
            RMvw6b0PEMG.Add(new DataGridColumn("comment", "Comment", string.Empty, 120, false, false, 0, "", 1));
            RMvw6b0PEMG.Add(new DataGridColumn("timestamp", "Timestamp", string.Empty, 140, true, false, DataGridColumn.DataGridFilterType.DateTime, "", 1));
        }

        public void CreateCsvColumns()
        {
            if (RMvw6b0PEMG != null)
                RMvw6b0PEMG.Clear();
            else
                RMvw6b0PEMG = new PHIObservableCollectionWpf<DataGridColumn>();

            // Only the first row of the parsed file is used, taken as the header; an empty file
            // yields no columns, and null cells are skipped.
            List<List<object>> buflines = fu2w6v2bosy(true, "");

            List<object> line = buflines.Count > 0 ? buflines[0] : new List<object>();

            foreach (var l in line)
            {
                if (l != null)
                {
                    string t = l.ToString();
                    RMvw6b0PEMG.Add(new DataGridColumn(t, t, string.Empty, 50, false, false, 0, "", 1));
                }
            }
        }

        /// <summary>
        /// The filter source starts with an empty column set.
        /// </summary>
        private void CreateColumnsFilter()
        {
            if (RMvw6b0PEMG != null)
                RMvw6b0PEMG.Clear();
            else
                RMvw6b0PEMG = new PHIObservableCollectionWpf<DataGridColumn>();
        }

        private void CreateTableColumns()
        {
            // Unlike the other builders, the column names are read after the collection exists and
            // before it is cleared, so every source is re-read on each call.
            if (RMvw6b0PEMG == null)
                RMvw6b0PEMG = new PHIObservableCollectionWpf<DataGridColumn>();

            List<string> arr = GetColumnsName();
            RMvw6b0PEMG.Clear();
            foreach (var c in arr)
                RMvw6b0PEMG.Add(new DataGridColumn(c, c, string.Empty, 50, false, false, 0, "", 1));
        }
        #endregion

        public void UpdateColumns()
        {
            bool columnsChanged = false;
            // Notifications stay off while the collection is cleared and refilled, so listeners
            // never see the half-built column set.
            SetNotificationChanges(false);
            switch (Type)
            {
                // Type selects the column source: 0 audit log, 1 database table, 2 filter, 3 CSV
                // file; any other value leaves the columns as they are.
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
            // Only the table source raises a Columns change, after notifications are back on; the
            // other sources refill the same collection silently.
            if (columnsChanged)
                SetChanged("Columns");
        }

        /// <summary>
        /// Returns the column names of the given table, or an empty list when no database manager
        /// is available.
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
