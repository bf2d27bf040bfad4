/*
 * Sets up the default state of a data-grid configuration object and releases what it owns. The
 * static constructor fills the shared selected-cell default brushes, which the instance
 * constructor then reads for its selected-cell brushes. The instance constructor starts text
 * settings as empty strings and creates owned brush, CSV, column and date-filter objects. Dispose
 * runs at most once, switches off change notification, disposes and nulls each owned object, then
 * hands off to the base class.
 */
using System;
using System.Windows.Media;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Class containing extra proeprties for the property grid for the PropReadOut class.
    /// The instance of this class will be assigned in the property PropOut.Extended.
    /// This class is the assigned instance for when the PropReadOut is assigned the enumerator Extended.DataGrid.
    /// </summary>
    public partial class PropDataGridConfig
    {
        /// <summary>
        /// The static constructor runs before any instance is created, so DefaultSelectedForeground
        /// and DefaultSelectedBackground already hold White and DodgerBlue when the instance
        /// constructor reads them.
        /// </summary>
        static PropDataGridConfig()
        {
            DefaultSelectedForeground = Brushes.White;
            DefaultSelectedBackground = Brushes.DodgerBlue;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PropDataGridConfig()
            : base()
        {
            // Text settings start as empty strings rather than null, and each brush wrapper gets
            // its own PropBrush instance.
            _connectionItem = "";
            _filter = "";
            _orderBy = "";
            _query = "";
            _headerForeground = new PropBrush() { SelectedBrush = Brushes.Black };
            _headerBackground = new PropBrush() { SelectedBrush = Brushes.White };
            _cellForeground = new PropBrush() { SelectedBrush = Brushes.Black };
            _cellBackground = new PropBrush() { SelectedBrush = Brushes.White };
            _selectedCellForeground = new PropBrush() { SelectedBrush = DefaultSelectedForeground };
            _selectedCellBackground = new PropBrush() { SelectedBrush = DefaultSelectedBackground };
            _csvconfig = new CsvPropConfig();
            _tag = "";
            _columns = new PHIObservableCollectionWpf<DataGridColumn>();
            // The date filter spans the hour before construction: created at 10:00, StartDate is
            // 09:00 and EndDate is 10:00. DateTime.Now is read twice, so the two times can differ
            // slightly.
            _filterDates = new PropEditDateTime()
            {
                StartDate = DateTime.Now.AddHours(-1),
                EndDate = DateTime.Now,
                IndexCBStart = 0,
                IndexCBEnd = 2,
                TagNameStartDate = string.Empty,
                TagNameEndDate = string.Empty
            };
            _historyOffset = 1000;
            _initialFilter = "";
            _initialOrderBy = "";
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // A repeated call returns here, so owned objects are never disposed twice.
            if (_disposed) return;
            if (disposing)
            {
                SetNotificationChanges(false);
                // Each owned object is disposed and then set to null, and the null checks skip any
                // member that is already null.
                if (_headerBackground != null)
                {
                    _headerBackground.Dispose();
                    _headerBackground = null;
                }
                if (_headerForeground != null)
                {
                    _headerForeground.Dispose();
                    _headerForeground = null;
                }
                if (_cellBackground != null)
                {
                    _cellBackground.Dispose();
                    _cellBackground = null;
                }
                if (_cellForeground != null)
                {
                    _cellForeground.Dispose();
                    _cellForeground = null;
                }
                if (_selectedCellBackground != null)
                {
                    _selectedCellBackground.Dispose();
                    _selectedCellBackground = null;
                }
                if (_selectedCellForeground != null)
                {
                    _selectedCellForeground.Dispose();
                    _selectedCellForeground = null;
                }
                if (_filterDates != null)
                {
                    _filterDates.Dispose();
                    _filterDates = null;
                }
                if (_csvconfig != null)
                {
                    _csvconfig.Dispose();
                    _csvconfig = null;
                }
                _tag = null;
                if (_columns != null)
                {
                    // Every column is disposed before the collection is cleared and released.
                    foreach (var item in _columns)
                    {
                        item.Dispose();
                    }
                    _columns.Clear();
                    _columns = null;
                }
            }
            // The base class is disposed whether or not disposing is true, and the flag is set
            // only after that call returns.
            base.Dispose(disposing);
            _disposed = true;
        }
    }
}
