using System.Collections;
using System.Windows.Media;
using Kernel.DataBaseHelper;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// The fields and methods the pieces of PropDataGridConfig use under names no piece declares:
    /// where a piece holds the same thing (same type and role: the property that returns it, the
    /// order the constructor and OnDeserialized fill them in), a property or call over it; else
    /// the field itself.
    /// </summary>
    public partial class PropDataGridConfig
    {
        /// <summary>HeaderForeground (black at start).</summary>
        private PropBrush iy5w6Dbf64k { get { return _headerForeground; } set { _headerForeground = value; } }

        /// <summary>HeaderBackground (white at start).</summary>
        private PropBrush CR6w6C0p9xP { get { return _headerBackground; } set { _headerBackground = value; } }

        /// <summary>CellForeground (black at start).</summary>
        private PropBrush ppmw6F8u7oo { get { return _cellForeground; } set { _cellForeground = value; } }

        /// <summary>CellBackground.</summary>
        private PropBrush vXUw6YXolho { get { return _cellBackground; } set { _cellBackground = value; } }

        /// <summary>SelectedCellForeground.</summary>
        private PropBrush yfMw6OLD1bQ { get { return _selectedCellForeground; } set { _selectedCellForeground = value; } }

        /// <summary>SelectedCellBackground.</summary>
        private PropBrush t2pw6Sem5r2 { get { return _selectedCellBackground; } set { _selectedCellBackground = value; } }

        /// <summary>CsvConfig.</summary>
        private CsvPropConfig kwlw6PhyouG { get { return _csvconfig; } set { _csvconfig = value; } }

        /// <summary>TagError.</summary>
        private string NTEw67kAxBL { get { return _tag; } set { _tag = value; } }

        /// <summary>Columns.</summary>
        private PHIObservableCollectionWpf<DataGridColumn> RMvw6b0PEMG { get { return _columns; } set { _columns = value; } }

        /// <summary>Columns, as GetTable reads them.</summary>
        private PHIObservableCollectionWpf<DataGridColumn> _Columns { get { return _columns; } set { _columns = value; } }

        /// <summary>FilterDates.</summary>
        private PropEditDateTime kVcw6c9WHYB { get { return _filterDates; } set { _filterDates = value; } }

        /// <summary>HistoryOffset.</summary>
        private int mfdw6k3IFQI { get { return _historyOffset; } set { _historyOffset = value; } }

        /// <summary>MultiSelection.</summary>
        private bool lmLw6nJAbTe { get { return _multiSelection; } set { _multiSelection = value; } }

        /// <summary>GridLinesVisibility.</summary>
        private int QjHw6MLGxnL { get { return _gridLinesVisibility; } set { _gridLinesVisibility = value; } }

        /// <summary>The database manager of ConnectionItem (GetDbManager's).</summary>
        private DatabaseManager knuw6s7cuiO { get { return _dbmanager; } set { _dbmanager = value; } }

        /// <summary>The database manager of ConnectionItem, as GetColumnsName reads it.</summary>
        private DatabaseManager _Db { get { return _dbmanager; } set { _dbmanager = value; } }

        /// <summary>IsFreeQuery.</summary>
        private bool N7jw6EQRyjS { get { return _isFreeQuery; } set { _isFreeQuery = value; } }

        /// <summary>Query (the free query).</summary>
        private string fn3w6GSAay2 { get { return _query; } set { _query = value; } }

        /// <summary>Query, as GetSqlQuery reads it.</summary>
        private string _SqlQuery { get { return _query; } set { _query = value; } }

        /// <summary>Table.</summary>
        private string wt5w6Vf7QnC { get { return _table; } set { _table = value; } }

        /// <summary>Table, as GetColumnsName reads it.</summary>
        private string _TableName { get { return _table; } set { _table = value; } }

        /// <summary>ConnectionItem.</summary>
        private string u2Aw6WYLerj { get { return _connectionItem; } set { _connectionItem = value; } }

        /// <summary>Filter.</summary>
        private string cG6w60psq6G { get { return _filter; } set { _filter = value; } }

        /// <summary>InitialFilter: the filter as loaded.</summary>
        private string GoDw6oyHaK7 { get { return _initialFilter; } set { _initialFilter = value; } }

        /// <summary>OrderBy.</summary>
        private string Q1Aw6Z0D7w5 { get { return _orderBy; } set { _orderBy = value; } }

        /// <summary>InitialOrderBy: the order as loaded.</summary>
        private string bK6w6ygKtaG { get { return _initialOrderBy; } set { _initialOrderBy = value; } }

        /// <summary>IsAudit, saved by older versions and turned into the Type on load.</summary>
        private bool? QsKw6qv6abC { get { return _isAudit; } set { _isAudit = value; } }

        /// <summary>Type.</summary>
        private int yEfw6AN8i8w { get { return _type; } set { _type = value; } }

        /// <summary>Type, as GetTable reads it.</summary>
        private int _Type { get { return _type; } set { _type = value; } }

        /// <summary>The default foreground of a selected cell.</summary>
        private static Brush aj1w6eEMI7g;

        /// <summary>The default background of a selected cell.</summary>
        private static Brush Bf4w61FaZI3;

        /// <summary>The rows of the CSV file (GetCsvValuesScreenTag).</summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<object>> fu2w6v2bosy(bool isCsvIgnoreHeader, string filter)
        {
            return GetCsvValuesScreenTag(isCsvIgnoreHeader, filter);
        }

        /// <summary>Hooks the added columns (RegisterDelegateForColumnCollection).</summary>
        private void UJWw6hy3R1n(IList items)
        {
            RegisterDelegateForColumnCollection(items);
        }
    }
}
