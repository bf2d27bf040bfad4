/*
 * Wires column objects to this grid configuration and turns their change notifications into change
 * names on the configuration. After deserialization it converts an older audit flag into the type
 * and history offset, fills fields that older data may lack with defaults, and records the loaded
 * filter and sort order as baselines. Clone builds a new instance of the runtime type, copying
 * simple values directly and copying brushes, columns, date filter and CSV settings through their
 * own Clone. CompareTo works as an equality test.
 */
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using WPFHelpers.Collections;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = Editors.PropertyObjects.DataGridColumn;

namespace Editors.PropertyObjects
{
    public partial class PropDataGridConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty
    {
        /// <summary>
        /// Hooks each column's change and changing notifications to this configuration and gives
        /// the column callbacks for the grid type, screen tags and the graphics-editor check. A
        /// null source does nothing, and each element is cast to DataGridColumn as it is
        /// enumerated.
        /// </summary>
        private void RegisterDelegateForColumnCollection(System.Collections.IList source)
        {
            if (source != null)
            {
                foreach (DataGridColumn feature in source)
                {
                    feature.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    feature.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    feature.RegisterGetDatagridTypeEvent(GetDatagridType);
                    feature.RegisterGetScreenTagsEvent(Col_GetScreenTagsEvent);
                    feature.RegisterCheckIsGraphicsEditor(IsGraphicsEditor);
                }
            }
        }

        /// <summary>
        /// Picks the reported name by comparing the sender's reference with the owned objects. A
        /// brush reports the configuration property that holds it, and the CSV config passes its
        /// own property name through unchanged. Any other sender, such as a column raising "Width",
        /// is reported as "dgcWidth".
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == HeaderForeground)
                SetChanged("HeaderForeground");
            else if (obj == HeaderBackground)
                SetChanged("HeaderBackground");
            else if (obj == CellForeground)
                SetChanged("CellForeground");
            else if (obj == CellBackground)
                SetChanged("CellBackground");
            else if (obj == SelectedCellForeground)
                SetChanged("SelectedCellForeground");
            else if (obj == SelectedCellBackground)
                SetChanged("SelectedCellBackground");
            else if (obj == _csvconfig)
                SetChanged(e.PropertyName);
            else
                SetChanged("dgc" + e.PropertyName);
        }

        /// <summary>
        /// Every changing event, whatever its sender or property, is reported under the single name
        /// "DataGridConfig".
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            SetChanging("DataGridConfig");
        }

        /// <summary>
        /// Runs after the serializer has filled the fields, so every check below sees the stored
        /// values and replaces only what is missing.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext ctx)
        {
            // A stored audit flag of true becomes type 0 and false becomes type 1, with a history
            // offset of 30. The flag is then cleared so the conversion is not applied again.
            if (_isAudit != null)
            {
                _type = ((bool)_isAudit == true) ? 0 : 1;
                _historyOffset = 30;
                _isAudit = null;
            }

            // Keeps the loaded filter as a baseline value.
            _initialFilter = _filter;

            // Для совместимости
            if (_selectedCellForeground == null)
            {
                // Missing selected-cell brushes get the default selected foreground and
                // background.
                _selectedCellForeground = new()
                { SelectedBrush = DefaultSelectedForeground };
            }

            if (_selectedCellBackground == null)
            {
                _selectedCellBackground = new()
                { SelectedBrush = DefaultSelectedBackground };
            }

            if (_orderBy == null)
                _orderBy = "";

            // The baseline is taken after a null sort order has been turned into "", so the
            // baseline is never null.
            _initialOrderBy = _orderBy;

            if(_csvconfig == null)
            {
                // A missing CSV configuration becomes a default instance.
                _csvconfig = new();
            }

            // Для совместимости

            if (_filterDates == null)
            {
                // A missing date filter defaults to the last hour ending when the data was loaded,
                // with both combo indexes at 0 and no tag names.
                _filterDates = new()
                {
                    StartDate = DateTime.Now.AddHours(-1),
                    EndDate = DateTime.Now,
                    IndexCBStart = 0,
                    IndexCBEnd = 0,
                    TagNameStartDate = String.Empty,
                    TagNameEndDate = String.Empty
                };
            }
        }

        /// <summary>
        /// Выравнивания столбцов по умолчаию
        /// </summary>
        public void InitializeColumnsAlign(int headerAlign, int cellAlign)
        {
            // With no column list nothing changes. Otherwise every column gets the same header and
            // cell alignment, overwriting any alignment it already had.
            if (_columns == null)
                return;

            foreach (var column in _columns)
            {
                column.HeaderAlign = headerAlign;
                column.CellAlign = cellAlign;
            }
        }

        #region ICloneable Members
        public virtual object Clone()
        {
            // Creating the runtime type lets a subclass clone as itself, which needs a public
            // parameterless constructor. Only the properties assigned below are carried over.
            object dstCfg = Activator.CreateInstance(GetType());

            ((PropDataGridConfig)dstCfg).Type = Type;
            ((PropDataGridConfig)dstCfg).ConnectionItem = ConnectionItem;
            ((PropDataGridConfig)dstCfg).Table = Table;
            ((PropDataGridConfig)dstCfg).Filter = Filter;
            ((PropDataGridConfig)dstCfg).OrderBy = OrderBy;
            ((PropDataGridConfig)dstCfg).Query = Query;
            ((PropDataGridConfig)dstCfg).IsFreeQuery = IsFreeQuery;
            ((PropDataGridConfig)dstCfg).HeaderForeground = HeaderForeground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).HeaderBackground = HeaderBackground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).CellForeground = CellForeground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).CellBackground = CellBackground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).SelectedCellBackground = SelectedCellBackground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).SelectedCellForeground = SelectedCellForeground.Clone() as PropBrush;
            ((PropDataGridConfig)dstCfg).Columns = Columns.Clone() as PHIObservableCollectionWpf<DataGridColumn>;
            ((PropDataGridConfig)dstCfg).FilterDates = FilterDates.Clone() as PropEditDateTime;
            ((PropDataGridConfig)dstCfg).HistoryOffset = HistoryOffset;
            ((PropDataGridConfig)dstCfg).CsvConfig = CsvConfig.Clone() as CsvPropConfig;
            ((PropDataGridConfig)dstCfg).TagError = TagError;
            ((PropDataGridConfig)dstCfg).MultiSelection = MultiSelection;
            ((PropDataGridConfig)dstCfg).GridLinesVisibility = GridLinesVisibility;

            return dstCfg;
        }

        /// <summary>
        /// Returns only 0 or 1, so it tests equality and gives no ordering. A null argument or one
        /// of another type gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            PropDataGridConfig tmpObj = obj as PropDataGridConfig;
            if (tmpObj == null)
                return 1;
            if (Type.CompareTo(tmpObj.Type) != 0)
                return 1;
            if (ConnectionItem.CompareTo(tmpObj.ConnectionItem) != 0)
                return 1;
            // Table is the only field checked for null on both sides: two null tables count as
            // equal, and a table on only one side gives 1.
            if (Table != null || tmpObj.Table != null)
            {
                if (Table == null || Table.CompareTo(tmpObj.Table) != 0)
                    return 1;
            }
            if (IsFreeQuery.CompareTo(tmpObj.IsFreeQuery) != 0)
                return 1;
            if (Filter.CompareTo(tmpObj.Filter) != 0)
                return 1;
            if (OrderBy.CompareTo(tmpObj.OrderBy) != 0)
                return 1;
            if (Query.CompareTo(tmpObj.Query) != 0)
                return 1;
            if (HeaderForeground.CompareTo(tmpObj.HeaderForeground) != 0)
                return 1;
            if (HeaderBackground.CompareTo(tmpObj.HeaderBackground) != 0)
                return 1;
            if (CellBackground.CompareTo(tmpObj.CellBackground) != 0)
                return 1;
            if (CellForeground.CompareTo(tmpObj.CellForeground) != 0)
                return 1;
            if (SelectedCellBackground.CompareTo(tmpObj.SelectedCellBackground) != 0)
                return 1;
            if (SelectedCellForeground.CompareTo(tmpObj.SelectedCellForeground) != 0)
                return 1;
            // Columns are compared by position, so the same columns in a different order count as
            // a difference.
            if (IsColumnsFieldsEqual(tmpObj.Columns) == false)
                return 1;
            if (HistoryOffset.CompareTo(tmpObj.HistoryOffset) != 0)
                return 1;
            if (CsvConfig.CompareTo(tmpObj.CsvConfig) != 0)
                return 1;
            if (TagError.CompareTo(tmpObj.TagError) != 0)
                return 1;
            if (MultiSelection.CompareTo(tmpObj.MultiSelection) != 0)
                return 1;
            if (GridLinesVisibility.CompareTo(tmpObj.GridLinesVisibility) != 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// The counts must match first. Columns are then compared pairwise by index, and the first
        /// pair that differs returns false. Two empty collections are equal.
        /// </summary>
        public bool IsColumnsFieldsEqual(PHIObservableCollectionWpf<DataGridColumn> oFiels)
        {
            if (oFiels.Count != Columns.Count)
                return false;
            for (int i = 0; i < oFiels.Count; i++)
            {
                if (oFiels[i].CompareTo(Columns[i]) != 0)
                    return false;
            }
            return true;
        }
        #endregion
    }
}
