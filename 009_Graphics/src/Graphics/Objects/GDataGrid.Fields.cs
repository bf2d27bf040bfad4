using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Clients;
using Kernel.Tag;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// What GDataGrid's pieces, its script wrapper (ScriptGDataGrid), GOCreateTool and the web export
    /// (GDocument) use and no piece declares, written from those callers: the saved grid
    /// configuration (Config, also read as gridConfig and dataGridConfig) and the background-load flag,
    /// the constructor with the defaults the pieces' OnDeserialized gives older screens, the grid element
    /// (CreateComponent), the data reload that every piece asks for under its own name, the tags of the
    /// filter (ProcessEvent) and the rows the script reads.
    /// </summary>
    [DataContract(Name = "GDataGrid", Namespace = "Graphics.Objects")]
    public partial class GDataGrid
    {
        /// <summary>Config.Type: the source of the rows (PropDataGridConfig.GetTable: audit, table, history, CSV).</summary>
        private enum DataGridType
        {
            ALARMS = 0,
            TAG_VALUE = 1,
            HISTORY = 2,
            CSV = 3
        }

        [DataMember(Name = "Config")]
        private GPropDataGridConfig gridConfig;

        [DataMember(Name = "LoadDataInBackground")]
        private GPropBool loadDataBackground;

        private ref GPropDataGridConfig dataGridConfig => ref gridConfig;

        private DataGridFix dataGrid;
        private FileServiceClients fileClient;
        private Timer refreshTimer;
        private object syncLock;
        private object initLock;
        private object collectionLock;
        private Dictionary<ITagProperty, IEvent> tagEventMap;
        private ObservableCollectionBatch<List<object>> rowBatches;
        private Task loadTask;
        /// <summary>True from the start of a runtime query until its rows are shown.</summary>
        private bool queryRunning;

        public GDataGrid()
        {
            gridConfig = new GPropDataGridConfig();
            headerFont = new GFont() { Size = 12, Style = "Normal", Weight = 400, Family = "Segoe UI" };
            cellFont = new GFont() { Size = 12, Style = "Normal", Weight = 400, Family = "Segoe UI" };
            headerTextAlignment = new GPropCombo() { Options = AlignmentOptions(), SelectedIndex = 0 };
            cellTextAlignment = new GPropCombo() { Options = AlignmentOptions(), SelectedIndex = 0 };
            headerHeight = new GPropEditDoubleMinMax() { Value = 20 };
            cellHeight = new GPropEditDoubleMinMax() { Value = 20 };
            loadDataBackground = new GPropBool() { Value = true };
            textWrapping = new GPropCombo() { Options = WrappingOptions(), SelectedIndex = 0 };
            headerWrapping = new GPropCombo() { Options = WrappingOptions(), SelectedIndex = 0 };
            InitializeState();

            Size._Width = getDefaultSize().Width;
            Size._Height = getDefaultSize().Height;
        }

        // Option order: the indexes ToTextAlignment and ToTextWrapping read.
        private static List<string> AlignmentOptions()
        {
            return new List<string> { StringTable.TextAlignLeft, StringTable.TextAlignCenter, StringTable.TextAlignRight, StringTable.TextAlignJustify };
        }

        private static List<string> WrappingOptions()
        {
            return new List<string> { StringTable.TextWrappingNoWrap, StringTable.TextWrappingWrap, StringTable.TextWrappingWrapWithOverflow };
        }

        /// <summary>
        /// The runtime state that the constructor creates and the deserializer skips.
        /// </summary>
        private void InitializeState()
        {
            syncLock = new object();
            initLock = new object();
            collectionLock = new object();
            tagEventMap = new Dictionary<ITagProperty, IEvent>();
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        [AttributeDisplayName("DisplayName_DataGridConfig")]
        [AttributeDescription("Description_DataGridConfig")]
        [AttributeTooltip("PropertyGrid_Config_DataGridConfig")]
        public GPropDataGridConfig Config
        {
            get { return gridConfig; }
            set { gridConfig = value; SetChanged("DGConfig"); }
        }

        [Browsable(false)]
        public GPropBool LoadDataInBackground
        {
            get { return loadDataBackground; }
            set { loadDataBackground = value; SetChanged("LoadDataInBackground"); }
        }

        protected override FrameworkElement CreateComponent()
        {
            dataGrid = new DataGridFix();
            dataGrid.AutoGenerateColumns = false;
            dataGrid.CanUserAddRows = false;
            dataGrid.CanUserDeleteRows = false;
            dataGrid.IsReadOnly = true;
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            UpdateGridColumns();
            return dataGrid;
        }

        /// <summary>
        /// The grid's columns built again from the configuration, with their header style.
        /// </summary>
        private void UpdateGridColumns()
        {
            if (dataGrid == null || gridConfig == null)
                return;
            dataGrid.Columns.Clear();
            foreach (DataGridTextColumn column in gridConfig.CreateColumns())
                dataGrid.Columns.Add(column);
            BuildHeaderStyle();
        }

        /// <summary>
        /// Reads the rows again: on a background task into the batched collection, or at once on the
        /// calling (the grid's) thread, as LoadDataInBackground says.
        /// </summary>
        public void Refresh()
        {
            if (dataGrid == null || gridConfig == null)
                return;
            if (loadDataBackground == null || loadDataBackground.Value)
                InitializeGrid();
            else
                ReloadRows();
        }

        private void OnLoadStarted()
        {
            if (dataGrid != null)
                dataGrid.Cursor = Cursors.Wait;
        }

        private void OnLoadCompleted()
        {
            queryRunning = false;
            if (dataGrid != null)
                dataGrid.Cursor = null;
        }

        /// <summary>
        /// A tag of the filter, order or dates changed (the events SubscribeTag creates): the rows are
        /// read again on the grid's thread.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            if (ev == null || ev.Id != 1 || disposed)
                return;
            DispatcherObject?.BeginInvoke(new Action(Refresh));
        }

        [Browsable(false)]
        public int SelectedIndex
        {
            get { return dataGrid == null ? -1 : dataGrid.SelectedIndex; }
            set { if (dataGrid != null) dataGrid.SelectedIndex = value; }
        }

        public int ColumnsCount()
        {
            return dataGrid == null ? 0 : dataGrid.Columns.Count;
        }

        public int RowsCount()
        {
            return dataGrid == null ? 0 : dataGrid.Items.Count;
        }

        public List<string> GetSelectedRow()
        {
            return dataGrid?.SelectedItem is IEnumerable<object> row ? RowText(row) : new List<string>();
        }

        public List<List<string>> GetSelectedRows()
        {
            if (dataGrid == null)
                return new List<List<string>>();
            return dataGrid.SelectedItems.OfType<IEnumerable<object>>().Select(RowText).ToList();
        }

        public List<List<string>> GetData()
        {
            if (dataGrid == null)
                return new List<List<string>>();
            return dataGrid.Items.OfType<IEnumerable<object>>().Select(RowText).ToList();
        }

        private static List<string> RowText(IEnumerable<object> row)
        {
            return row.Select(cell => cell?.ToString() ?? string.Empty).ToList();
        }
    }
}
