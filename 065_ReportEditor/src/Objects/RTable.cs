/*
 * Wraps a WPF Table as a property container, so that its alignment, grid lines, column and row
 * counts, column names and column width can be shown in a property grid and serialized by data
 * contract. The constructor creates the six property objects, stores the table and then reads the
 * table's current layout into them through SetDefaultValues. Only the GridLines setter reports
 * changes; the other setters just swap the stored property object. Dispose releases the property
 * objects and drops the table and figure references once.
 */
namespace ReportEditor.Objects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Documents;
    using ConfigSuite.AttributeHelper;
    using Editors;
    using Editors.PropertyObjects;
    using Kernel.Helpers;
    using Kernel.Messages;
    using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
    [DataContract(Name = "RTable", Namespace = "ReportEditor")]
    public class RTable : AbstractPropertyContainer
    {
        /// <summary>
        /// type of text alignment
        /// </summary>
        [DataMember(Name = "TableAlignment")]
        private PropCombo _TableAlignment;

        /// <summary>
        /// Is a borderline visible?
        /// </summary>
        [DataMember(Name = "GridLines")]
        private PropBool _GridLines;

        /// <summary>
        /// Number of columns of table
        /// </summary>
        [DataMember(Name = "NumberOfColumns")]
        private PropValidated _NumberOfColumns;

        /// <summary>
        /// column name of the variable drag and drop
        /// </summary>
        [DataMember(Name = "ColumnName")]
        private PropCombo _ColumnName;

        /// <summary>
        /// width of columns
        /// </summary>
        [DataMember(Name = "ColumnWidth")]
        private ValidatedPropEditDouble _ColumnWidth;

        /// <summary>
        /// number of table rows
        /// </summary>
        [DataMember(Name = "NumberOfRows")]
        private PropValidated _NumberOfRows;

        /// <summary>
        /// Text of each cell in the table's second row; SetDefaultValues fills it and passes this
        /// same list to the ColumnName combo as its options.
        /// </summary>
        private List<string> m_ColumnNames = new List<string>();

        /// <summary>
        /// The wrapped table; SetDefaultValues reads its layout and Name returns its name.
        /// </summary>
        public Table _table;
        /// <summary>
        /// This class never assigns it; Dispose only clears it.
        /// </summary>
        public Figure _figure;

        public RTable(Table table)
        {
            // All property objects exist before the table is read, so a failure inside
            // SetDefaultValues still leaves each one non-null.
            _TableAlignment = new PropCombo();
            _GridLines = new PropBool();
            _NumberOfColumns = new PropValidated();
            _ColumnName = new PropCombo();
            _ColumnWidth = new ValidatedPropEditDouble();
            _NumberOfRows = new PropValidated();

            // Must be set before SetDefaultValues, whose first statement dereferences it.
            _table = table;

            // other stuff
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            // Any failure, such as a table without row groups, rows or cells, is caught and logged
            // below; values set before the failing step are kept and later properties keep their
            // defaults.
            try
            {
                // get border style of the grid
                _GridLines.Value = _table.RowGroups[0].Rows[0].Cells[0].BorderThickness.Top > 0 ? true : false;

                List<string> TextAlignment = new List<string>();
                // Options are the TextAlignment member names, such as Left, Right, Center and
                // Justify; no current alignment is read from the table.
                string[] Items = Enum.GetNames(typeof(System.Windows.TextAlignment));

                for (int i = 0; i < Items.Length; i++)
                    TextAlignment.Add(Items[i]);

                _TableAlignment.Options = TextAlignment;

                // get current number of columns
                _NumberOfColumns.Value = _table.Columns.Count;

                #region get content of one column

                // Names come from the second row, index 1, of the first row group only, so a
                // one-row table gives an empty option list.
                if (_table.RowGroups[0].Rows.Count > 1)
                {
                    foreach (var cell in _table.RowGroups[0].Rows[1].Cells)
                    {
                        // Each cell adds one option with all of its text, in cell order, and
                        // duplicates are kept.
                        TextRange textRange = new TextRange(cell.ContentStart, cell.ContentEnd);

                        // feed the dict with variables
                        m_ColumnNames.Add(textRange.Text);
                    }
                }

                #endregion get content of one column

                _ColumnName.Options = m_ColumnNames;

                // get start width of the column
                _ColumnWidth.Value = Convert.ToInt32(_table.Columns[0].Width.Value);

                // get number of rows
                _NumberOfRows.Value = _table.RowGroups[0].Rows.Count;
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.CONTAINER, e.Message, e);
            }
        }

        /// <summary>
        /// Hidden from the property grid; it reads the table directly, so it throws once Dispose
        /// has cleared the table.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get
            {
                return _table.Name;
            }
        }

        /// <summary>
        /// Fixed key, the same for every table container.
        /// </summary>
        public override string getIndex() => "report-table";

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(0)]
        [AttributeDescription("Description_TableAlignment")]
        [AttributeDisplayName("DisplayName_TableAlignment")]
        [AttributeTooltip("PropertyGrid_Config_TableAlignment")]
        public PropCombo TableAlignment
        {
            get
            {
                return this._TableAlignment;
            }
            set
            {
                // Reference check: assigning the same object does nothing, and any other object
                // replaces it without a change report.
                if (this._TableAlignment == value)
                {
                    return;
                }
                this._TableAlignment = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(1)]
        [AttributeDescription("Description_ShowGridLines")]
        [AttributeDisplayName("DisplayName_ShowGridLines")]
        [AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        public PropBool GridLines
        {
            get
            {
                return this._GridLines;
            }
            set
            {
                // Compares the wrapped booleans, so a new PropBool holding the same value is
                // ignored; both the argument and the stored field must be non-null here.
                if (this._GridLines.Value == value.Value)
                {
                    return;
                }

                // The swap is reported before and after under the name GridLines, which makes this
                // the only setter here that signals a change.
                this.SetChanging("GridLines");
                this._GridLines = value;
                this.SetChanged("GridLines");
            }
        }

        /// <summary>
        /// number of columns
        /// </summary>

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(2)]
        [AttributeDescription("Description_NumberOfColumns")]
        [AttributeDisplayName("DisplayName_NumberOfColumns")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfColumns")]
        public PropValidated NumberOfColumns
        {
            get
            {
                return this._NumberOfColumns;
            }
            set
            {
                // Same reference check as TableAlignment; swapping the object leaves the table's
                // actual columns untouched.
                if (this._NumberOfColumns == value)
                {
                    return;
                }
                this._NumberOfColumns = value;
            }
        }

        /// <summary>
        /// name of the column
        /// </summary>

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(3)]
        [AttributeDescription("Description_ColumnName")]
        [AttributeDisplayName("DisplayName_ColumnName")]
        [AttributeTooltip("PropertyGrid_Config_ColumnName")]
        public PropCombo ColumnName
        {
            get
            {
                return this._ColumnName;
            }
            set
            {
                // Inverted form of the other setters' check with the same effect: only a different
                // reference is stored.
                if (this._ColumnName != value)
                {
                    _ColumnName = value;
                }
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(4)]
        [AttributeDescription("Description_ColumnWidth")]
        [AttributeDisplayName("DisplayName_ColumnWidth")]
        [AttributeTooltip("PropertyGrid_Config_ColumnWidth")]
        public ValidatedPropEditDouble ColumnWidth
        {
            get
            {
                return this._ColumnWidth;
            }
            set
            {
                if (this._ColumnWidth == value)
                {
                    return;
                }
                this._ColumnWidth = value;
            }
        }

        /// <summary>
        /// number of table rows
        /// </summary>

        [AttributeCategory("Category_Configuration")]
        [OrderAttribute(5)]
        [AttributeDescription("Description_NumberOfRows")]
        [AttributeDisplayName("DisplayName_NumberOfRows")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfRows")]
        public PropValidated NumberOfRows
        {
            get
            {
                return this._NumberOfRows;
            }
            set
            {
                if (this._NumberOfRows == value)
                {
                    return;
                }
                this._NumberOfRows = value;
            }
        }

        /// <summary>
        /// Makes the cleanup below run at most once.
        /// </summary>
        bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Property objects are released only on an explicit dispose; when disposing is
                // false, only the base class is disposed.
                if (disposing)
                {
                    // Each property object is disposed if present and then set to null, so the
                    // property getters return null afterwards.
                    if (this._TableAlignment != null)
                    {
                        this._TableAlignment.Dispose();
                    }
                    this._TableAlignment = null;

                    if (this._GridLines != null)
                    {
                        this._GridLines.Dispose();
                    }
                    this._GridLines = null;

                    if (this._NumberOfColumns != null)
                    {
                        this._NumberOfColumns.Dispose();
                    }
                    this._NumberOfColumns = null;

                    if (this._ColumnName != null)
                    {
                        this._ColumnName.Dispose();
                    }
                    this._ColumnName = null;

                    if (this._ColumnWidth != null)
                    {
                        this._ColumnWidth.Dispose();
                    }
                    this._ColumnWidth = null;

                    if (this._NumberOfRows != null)
                    {
                        this._NumberOfRows.Dispose();
                    }
                    this._NumberOfRows = null;

                    // The figure and table are only unreferenced; nothing is called on them.
                    if (this._figure != null)
                    {
                        this._figure = null;
                    }

                    if (this._table != null)
                    {
                        this._table = null;
                    }
                }

                // The base class is disposed after this class's fields; disposed is set only after
                // it returns, so an exception there lets a later call try again.
                base.Dispose(disposing);
                disposed = true;
            }
        }
    }
}
