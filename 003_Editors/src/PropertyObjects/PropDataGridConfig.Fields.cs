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
        /// <summary>Columns, as GetTable reads them.</summary>
        private PHIObservableCollectionWpf<DataGridColumn> _Columns { get { return _columns; } set { _columns = value; } }

        /// <summary>The database manager of ConnectionItem, as GetColumnsName reads it.</summary>
        private DatabaseManager _Db { get { return _dbmanager; } set { _dbmanager = value; } }

        /// <summary>Query, as GetSqlQuery reads it.</summary>
        private string _SqlQuery { get { return _query; } set { _query = value; } }

        /// <summary>Table, as GetColumnsName reads it.</summary>
        private string _TableName { get { return _table; } set { _table = value; } }

        /// <summary>Type, as GetTable reads it.</summary>
        private int _Type { get { return _type; } set { _type = value; } }

        /// <summary>The default foreground of a selected cell.</summary>
        private static Brush DefaultSelectedForeground;

        /// <summary>The default background of a selected cell.</summary>
        private static Brush DefaultSelectedBackground;
    }
}
