/*
 * RDataGrid is a serializable report element that holds a data grid's formatting and column
 * configuration as property-grid objects and turns them into a WPF flow-document Table. Three
 * constructors build it: from a name, by cloning another grid's configuration, or by reading
 * fonts, colours, heights, widths and alignment back out of an existing Table and its parent
 * Figure. CreateTable, reached through GetTable, clears and refills the table: one TableColumn per
 * configured column, a header row of visible columns, then one row per value list from
 * GetTableValues. GetTableValues queries through Config when Program.IsRuntime is true and
 * otherwise returns one placeholder row. After SetNotificationChanges(true), changes to the
 * alignment combo or to certain Config properties are forwarded, and some of them rebuild the
 * columns and table. OnDeserialized recreates members the serializer left null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Editors.PropertyObjects;
using Kernel.DataBaseHelper;

namespace ReportEditor.Objects
{
    /// <summary>
    /// Only the DataMember fields below are persisted; the built Table, the Figure and the dispose
    /// flag are not, so after deserialization the table is null until GetTable or CreateTable
    /// builds it.
    /// </summary>
    [DataContract(Name = "RDataGrid", Namespace = "ReportEditor")]
    public class RDataGrid : AbstractPropertyContainer
    {
        #region Properties

        /// <summary>
        /// CreateTable writes this into the built table's Tag and Name, the Table constructor reads
        /// it back from Tag, and GetDataGridIndex parses it.
        /// </summary>
        [DataMember(Name = "Name")]
        private string name;

        [DataMember(Name = "HeaderFormat")]
        private PropEditFont headerFormat;

        [DataMember(Name = "CellFormat")]
        private PropEditFont cellFormat;

        /// <summary>
        /// Stored data may lack these two; OnDeserialized then creates them with the four alignment
        /// options.
        /// </summary>
        [DataMember(Name = "HeaderTextAlignment", IsRequired = false)]
        private PropCombo headerTextAlignment;

        [DataMember(Name = "CellTextAlignment", IsRequired = false)]
        private PropCombo cellTextAlignment;

        /// <summary>
        /// Used as the line height of header and value cells; a value of zero or less becomes 1,
        /// and no value leaves the WPF default.
        /// </summary>
        [DataMember(Name = "HeaderHeight")]
        private PropEditDouble headerHeight;

        [DataMember(Name = "CellHeight")]
        private PropEditDouble cellHeight;

        [DataMember(Name = "Config")]
        private PropDataGridConfig config;

        /// <summary>
        /// SetAlign maps selected index 0, 1 or 2 to page left, center or right; the options list
        /// holds the FigureHorizontalAnchor names.
        /// </summary>
        [DataMember(Name = "Alignment")]
        private PropCombo tableAlignment;

        /// <summary>
        /// Set to true by every constructor through ApplyDefaultStyles; when stored data holds
        /// false, OnDeserialized copies the grid-wide header and cell alignments into the columns
        /// once and then sets it.
        /// </summary>
        [DataMember(Name = "UpdatedColumnsAlign")]
        private bool updatedColumnsAlign;

        #endregion

        /// <summary>
        ///     <see cref="System.Windows.Documents.Table" /> of this <see cref="RDataGrid" />.
        /// </summary>
        private Table dataTable;

        public Figure _figure;
        /// <summary>
        /// Set at the end of the first Dispose call, so later calls return at once.
        /// </summary>
        private bool isdisposing;

        #region Constructors

        /// <summary>
        ///     Creates a new instance of <see cref="RDataGrid" />.
        /// </summary>
        /// <param name="name">Name of <see cref="RDataGrid" />.</param>
        public RDataGrid(string name)
        {
            // Every field is created before ApplyDefaultStyles, because that method writes through
            // the property getters and would dereference null otherwise.
            this.name = "";
            //Properties
            headerFormat = new PropEditFont();
            cellFormat = new PropEditFont();
            headerTextAlignment = new PropCombo();
            cellTextAlignment = new PropCombo();
            headerHeight = new PropEditDouble();
            cellHeight = new PropEditDouble();
            config = new PropDataGridConfig();
            tableAlignment = new PropCombo();

            ApplyDefaultStyles();

            this.name = name;

            // New grids start as database grids; UpdateColumns runs before GetTable so CreateTable
            // builds from the refreshed column list.
            config.Type = DataGridType.Database;
            config.UpdateColumns();
            // dataTable is still null here, so CreateTable allocates a new Table and fills it.
            dataTable = GetTable(true);

            // Fills the alignment combo with the anchor names and selects index 0, which SetAlign
            // treats as left.
            CreateTableAlignmentOptions();
        }

        /// <summary>
        ///     Clones the specified <see cref="RDataGrid" />.
        /// </summary>
        /// <param name="datagrid"><see cref="RDataGrid" /> to clone.</param>
        public RDataGrid(RDataGrid datagrid)
        {
            // Only the name and a clone of the source Config are taken; fonts, heights and text
            // alignments keep the defaults from ApplyDefaultStyles, and the new table is built
            // from the cloned columns.
            name = "";
            //Properties
            headerFormat = new PropEditFont();
            cellFormat = new PropEditFont();
            headerTextAlignment = new PropCombo();
            cellTextAlignment = new PropCombo();
            headerHeight = new PropEditDouble();
            cellHeight = new PropEditDouble();
            config = new PropDataGridConfig();
            tableAlignment = new PropCombo();

            //Properties
            ApplyDefaultStyles();

            //New Name
            name = datagrid.Name;

            //Config
            config = (PropDataGridConfig) datagrid.config.Clone();
            // The clone's columns are refreshed before the table is built from them.
            config.UpdateColumns();

            //Table
            dataTable = GetTable(true);

            CreateTableAlignmentOptions();
        }

        /// <summary>
        ///     Creates a new instance of <see cref="RDataGrid" /> from <see cref="Table" />.
        /// </summary>
        /// <param name="table"><see cref="Table" />.</param>
        public RDataGrid(Table table)
        {
            //Properties
            name = "";
            headerFormat = new PropEditFont();
            cellFormat = new PropEditFont();
            headerTextAlignment = new PropCombo();
            cellTextAlignment = new PropCombo();
            headerHeight = new PropEditDouble();
            cellHeight = new PropEditDouble();
            config = new PropDataGridConfig();
            tableAlignment = new PropCombo();

            // With a null table the constructor stops here: defaults are not applied, no alignment
            // options are created and dataTable stays null.
            if (table == null)
                return;

            // The name comes from Tag, which CreateTable sets to the grid name, so a table made by
            // this class gets its name back; an untagged table is named DataGrid.
            ApplyDefaultStyles();
            //Name
            name = (table.Tag == null) ? "DataGrid" : table.Tag.ToString();
            //Main Table
            dataTable = table;
            //Header
            if (dataTable.Columns != null && dataTable.RowGroups.Count > 0 && dataTable.RowGroups.First().Rows.Count > 0 &&
                dataTable.RowGroups.First().Rows.First().Cells.Count > 0)
                foreach (var c1 in dataTable.RowGroups.First().Rows.First().Cells)
                {
                    // One DataGridColumn is added per header cell; a cell whose index has no
                    // TableColumn is skipped because its width can't be read.
                    var columnIndex = dataTable.RowGroups.First().Rows.First().Cells.IndexOf(c1);
                    if (dataTable.Columns.Count <= columnIndex)
                        continue;
                    // Expects the first block to be a Paragraph whose first inline is a Run, the
                    // layout CreateTable writes; a different layout makes the cast throw.
                    var s = ((Run) ((Paragraph) c1.Blocks.First()).Inlines.First()).Text;
                    // A header of timestamp or ts, in any letter case and with surrounding spaces
                    // trimmed, marks the column as date-time; for example " TS " matches.
                    var isDateTime = s.Trim().ToLower().Equals("timestamp") || s.Trim().ToLower().Equals("ts");
                    // The width's Value is cast to int, so 120.7 becomes 120; the header text is
                    // passed as both of the first two constructor arguments.
                    var width = dataTable.Columns[columnIndex].Width;
                    config.Columns.Add(new DataGridColumn
                        (s, s, string.Empty, (int) width.Value, isDateTime, false, 0, "", 1, 0));
                }

            if (dataTable.RowGroups.Count > 0 && dataTable.RowGroups.First().Rows.Count > 0 &&
                dataTable.RowGroups.First().Rows.First().Cells.Count > 0)
            {
                // Header fonts, colours, height and text alignment are read from the first header
                // cell only. Alignment becomes index 0 for left, 1 center, 2 right and 3 for
                // anything else, the inverse of ParseAlignment.
                var headerCell = dataTable.RowGroups.First().Rows.First().Cells.First();
                //Header BG & FG
                Config.HeaderBackground.SelectedBrush = headerCell.Background;
                Config.HeaderForeground.SelectedBrush = headerCell.Foreground;

                //Header Font
                HeaderFormat.Family = headerCell.FontFamily.Source;
                // Reverses CreateTable's factor of 1.35: a size of 12 is written as 16.2 and read
                // back as Math.Round(16.2 * 0.74) = Math.Round(11.988) = 12.
                HeaderFormat.Size = Math.Round(headerCell.FontSize * 0.74); //72 PPI -> 96 PPI
                // Only Italic reads as italic, and only FontWeights.Bold reads as bold, which
                // equals the weight 700 CreateTable writes.
                HeaderFormat.Italic = headerCell.FontStyle.Equals((FontStyle) new FontStyleConverter().ConvertFrom("Italic"));
                HeaderFormat.Bold = headerCell.FontWeight.Equals(FontWeights.Bold);

                //Header Height
                HeaderHeight.Value = headerCell.LineHeight;
                //Header Align
                HeaderTextAlignment.SelectedIndex = headerCell.TextAlignment == TextAlignment.Left ? 0 : headerCell.TextAlignment == TextAlignment.Center ? 1 : headerCell.TextAlignment == TextAlignment.Right ? 2 : 3;
            }

            // Value formatting comes from the first cell of the second row, so a table with only a
            // header row keeps the default cell style.
            if (dataTable.RowGroups.Count > 0 && dataTable.RowGroups.First().Rows.Count > 1 &&
                dataTable.RowGroups.First().Rows[1].Cells.Count > 0)
            {
                var valueCell = dataTable.RowGroups.First().Rows[1].Cells.First();
                //Cell BG & FG
                Config.CellBackground.SelectedBrush = valueCell.Background;
                Config.CellForeground.SelectedBrush = valueCell.Foreground;

                //Cell Font
                CellFormat.Family = valueCell.FontFamily.Source;
                CellFormat.Size = Math.Round(valueCell.FontSize * 0.74); //72 PPI -> 96 PPI
                CellFormat.Italic = valueCell.FontStyle.Equals((FontStyle) new FontStyleConverter().ConvertFrom("Italic"));
                CellFormat.Bold = valueCell.FontWeight.Equals(FontWeights.Bold);

                //Cell Height
                CellHeight.Value = valueCell.LineHeight;
                //Cell Align
                CellTextAlignment.SelectedIndex = valueCell.TextAlignment == TextAlignment.Left ? 0 : valueCell.TextAlignment == TextAlignment.Center ? 1 : valueCell.TextAlignment == TextAlignment.Right ? 2 : 3;
            }

            // Must run before the Figure anchor is read, because it resets the selected index to 0
            // and would overwrite the value chosen below.
            CreateTableAlignmentOptions();

            //Table Alignment
            var fig = dataTable.Parent as Figure;
            // A table not placed directly in a Figure keeps index 0. PageLeft gives 0, PageRight
            // gives 2, and every other anchor, PageCenter included, gives 1.
            if (fig != null)
                switch (fig.HorizontalAnchor)
                {
                    case FigureHorizontalAnchor.PageLeft:
                        DataGridAlignment.SelectedIndex = 0;
                        break;
                    case FigureHorizontalAnchor.PageRight:
                        DataGridAlignment.SelectedIndex = 2;
                        break;
                    default:
                        DataGridAlignment.SelectedIndex = 1;
                        break;
                }

            // Imported tables count as file grids unless the columns match exactly this
            // five-column layout by header and width; any other order, header or width, such as a
            // Timestamp width of 150, keeps the File type.
            Config.Type = DataGridType.File;
            if (Config.Columns.Count == 5
                && Config.Columns[0].Header == "User" && Config.Columns[0].Width == 50
                && Config.Columns[1].Header == "Action" && Config.Columns[1].Width == 50
                && Config.Columns[2].Header == "Message" && Config.Columns[2].Width == 120
                && Config.Columns[3].Header == "Comment" && Config.Columns[3].Width == 120
                && Config.Columns[4].Header == "Timestamp" && Config.Columns[4].Width == 140)
            {
                Config.Type = DataGridType.Database;
                Config.Columns[4].IsDateTime = true;
            }
        }

        #endregion

        /// <summary>
        /// Disposes each property object and nulls its field only when disposing is true; the base
        /// class is disposed in both cases, and the table itself is left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so the base Dispose runs only once.
            if (isdisposing)
                return;

            if (disposing)
            {
                if (tableAlignment != null)
                {
                    tableAlignment.Dispose();
                    tableAlignment = null;
                }

                if (config != null)
                {
                    config.Dispose();
                    config = null;
                }

                if (headerFormat != null)
                {
                    headerFormat.Dispose();
                    headerFormat = null;
                }

                if (cellFormat != null)
                {
                    cellFormat.Dispose();
                    cellFormat = null;
                }

                if (headerTextAlignment != null)
                {
                    headerTextAlignment.Dispose();
                    headerTextAlignment = null;
                }

                if (cellTextAlignment != null)
                {
                    cellTextAlignment.Dispose();
                    cellTextAlignment = null;
                }

                if (headerHeight != null)
                {
                    headerHeight.Dispose();
                    headerHeight = null;
                }

                if (cellHeight != null)
                {
                    cellHeight.Dispose();
                    cellHeight = null;
                }
            }

            base.Dispose(disposing);
            isdisposing = true;
        }

        /// <summary>
        /// Fills the options with every FigureHorizontalAnchor name in enum order and selects index
        /// 0, so each call discards the previous choice. It creates the combo only when it is null,
        /// so an existing instance and any handlers registered on it are kept.
        /// </summary>
        private void CreateTableAlignmentOptions()
        {
            var optionsElem = Enum.GetNames(typeof(FigureHorizontalAnchor));
            var options = new List<string>();
            var index = 0;
            for (index = 0; index < optionsElem.Length; index++)
                options.Add(optionsElem[index]);
            if (tableAlignment == null)
                tableAlignment = new PropCombo();
            tableAlignment.Options = options;

            tableAlignment.SelectedIndex = 0;
        }

        /// <summary>
        /// Writes through the properties, so every backing field must already exist. The four
        /// option texts are in the order ParseAlignment and the Table constructor use: 0 left, 1
        /// center, 2 right, 3 justify.
        /// </summary>
        private void ApplyDefaultStyles()
        {
            //Header
            HeaderFormat.Size = 12;
            HeaderFormat.Family = "Segoe UI";
            HeaderFormat.UnderlineVisibility = Visibility.Collapsed;
            HeaderFormat.HorizontalLayout = true;
            //Cells
            CellFormat.Size = 12;
            CellFormat.Family = "Segoe UI";
            CellFormat.UnderlineVisibility = Visibility.Collapsed;
            CellFormat.HorizontalLayout = true;
            //Header - Cell
            HeaderTextAlignment.Options = new List<string>(new[]
                {StringTable.TextAlignLeft, StringTable.TextAlignCenter, StringTable.TextAlignRight, StringTable.TextAlignJustify});
            CellTextAlignment.Options = new List<string>(new[]
                {StringTable.TextAlignLeft, StringTable.TextAlignCenter, StringTable.TextAlignRight, StringTable.TextAlignJustify});
            //Height
            HeaderHeight.Value = 25;
            CellHeight.Value = 25;

            // Stored with the object, so grids created here load with true and OnDeserialized
            // leaves their column alignments alone.
            updatedColumnsAlign = true;
        }

        #region Informations

        #region Format

        /// <summary>
        /// CreateTable reads family, size, italic and bold from this for header cells; underline is
        /// hidden and layout forced horizontal by ApplyDefaultStyles and OnDeserialized.
        /// </summary>
        [AttributeDisplayName("DisplayName_HeaderFont")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        [AttributeTooltip("PropertyGrid_Config_HeaderFont")]
        [AttributeDescription("Description_HeaderFont")]
        public PropEditFont HeaderFormat
        {
            get => headerFormat;
            set => headerFormat = value;
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(2)]
        [AttributeDisplayName("DisplayName_CellFont")]
        [AttributeDescription("Description_CellFont")]
        [AttributeTooltip("PropertyGrid_Config_CellsFont")]
        public PropEditFont CellFormat
        {
            get => cellFormat;
            set => cellFormat = value;
        }

        /// <summary>
        /// Hidden from the property grid. Its SelectedIndex is filled from imported tables and
        /// handed to InitializeColumnsAlign in OnDeserialized, while CreateTable takes alignment
        /// from each column's HeaderAlign instead.
        /// </summary>
        [Browsable(false)]
        public PropCombo HeaderTextAlignment
        {
            get => headerTextAlignment;
            set => headerTextAlignment = value;
        }

        [Browsable(false)] public PropCombo CellTextAlignment
        {
            get => cellTextAlignment;
            set => cellTextAlignment = value;
        }

        #endregion

        #region Height

        [AttributeDisplayName("DisplayName_HeaderHeight")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        [AttributeTooltip("PropertyGrid_Config_HeaderHeight")]
        [AttributeDescription("Description_HeaderHeight")]
        public PropEditDouble HeaderHeight
        {
            get => headerHeight;
            set => headerHeight = value;
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(6)]
        [AttributeDisplayName("DisplayName_CellHeight")]
        [AttributeDescription("Description_CellHeight")]
        [AttributeTooltip("PropertyGrid_Config_CellsHeight")]
        public PropEditDouble CellHeight
        {
            get => cellHeight;
            set => cellHeight = value;
        }
        #endregion

        #region Alignment

        /// <summary>
        /// Assigning another combo does not move handlers registered by SetNotificationChanges to
        /// it.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_TableAlignment")]
        [AttributeDescription("Description_TableAlignment")]
        [AttributeTooltip("PropertyGrid_Config_TableAlignment")]
        [OrderAttribute(7)]
        public PropCombo DataGridAlignment
        {
            get => tableAlignment;
            set
            {
                if (tableAlignment == value) return;
                tableAlignment = value;
            }
        }

        #endregion
        #region Configuration

        /// <summary>
        /// Supplies columns, colours, grid-line mode, type, filter and ordering to CreateTable and
        /// GetTableValues; assigning a new one neither rebuilds the table nor moves change
        /// handlers.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_DataGridConfig")]
        [AttributeDescription("Description_DataGridConfig")]
        [AttributeTooltip("PropertyGrid_Config_DataGridConfig")]
        [OrderCategory(8)]
        public PropDataGridConfig Config
        {
            get => config;
            set => config = value;
        }

        /// <summary>
        /// Changing the name does not retag an existing table until CreateTable runs again.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Returns the current table without building it, so it is null after deserialization or
        /// when the Table constructor received null.
        /// </summary>
        [Browsable(false)]
        public Table Table => dataTable;

        /// <summary>
        /// Returns the cached table when one exists and force is false; otherwise CreateTable
        /// rebuilds it in place. Passing values skips the query in GetTableValues.
        /// </summary>
        public Table GetTable(bool force, List<List<object>> values = null)
        {
            if (dataTable != null && !force)
                return dataTable;
            CreateTable(values);
            return dataTable;
        }

        /// <summary>
        /// Swaps the reference only; no configuration is read from the new table, and the next
        /// forced GetTable clears and refills it.
        /// </summary>
        public void SetTable(Table table)
        {
            dataTable = table;
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        ///     Creates a <see cref="Table" />.
        /// </summary>
        /// <returns>Created <see cref="Table" />.</returns>
        public Table CreateTable(List<List<object>> values = null)
        {
            var init = 0.123456;

            // An existing table is reused, so its parent Figure and outside references stay valid;
            // clearing Columns and RowGroups below makes a rebuild replace the content instead of
            // appending to it.
            if (dataTable == null)
                dataTable = new Table();

            dataTable.BorderBrush = Brushes.Black;
            // With All the table gets a 0.5 outer border and each cell 1; every other mode leaves
            // the table border at zero and draws lines only on cells.
            if (config.GridLinesVisibility == GridLineOptions.All)
                dataTable.BorderThickness = new Thickness(0.5);
            else
                dataTable.BorderThickness = new Thickness(0, 0, 0, 0);
            dataTable.Columns.Clear();
            dataTable.RowGroups.Clear();

            dataTable.CellSpacing = init;
            dataTable.Tag = Name;
            dataTable.Name = Name;

            //Header Creation
            var gridLengthConverter = new GridLengthConverter();

            // One TableColumn per configured column, hidden ones included, so column indices stay
            // aligned with Config.Columns; a width of 120 becomes a 120-pixel GridLength through
            // its string form.
            foreach (var col in Config.Columns)
            {
                var column = new TableColumn();
                column.Width = (GridLength) gridLengthConverter.ConvertFromString(col.Width.ToString());
                dataTable.Columns.Add(column);
            }

            dataTable.RowGroups.Add(new TableRowGroup());
            var headerRow = new TableRow();
            headerRow.Foreground = Config.HeaderForeground.SelectedBrush;
            dataTable.RowGroups[0].Rows.Add(headerRow);
            // Counts visible header cells; it places the vertical borders and later seeds the
            // number of cells per value row.
            var not_hidden_cols = 0;
            foreach (var col in Config.Columns)
                if (!col.HideColumn)
                {
                    var header = new TableCell(new Paragraph(new Run(col.Header)));
                    header.BorderBrush = Brushes.Black;
                    if (config.GridLinesVisibility == GridLineOptions.All)
                    {
                        header.BorderThickness = new Thickness(1, 1, 1, 1);
                    }
                    else if (config.GridLinesVisibility == GridLineOptions.Horizontal)
                    {
                        // Horizontal mode draws a full top line and a half bottom line on each
                        // header cell.
                        header.BorderThickness = new Thickness(0, 1, 0, .5);
                    }
                    else if (config.GridLinesVisibility == GridLineOptions.Vertical)
                    {
                        // Vertical mode uses 1 on the outer edges and 0.5 inside; with three
                        // columns, none hidden, the cells get (1,0,0.5,0), (0.5,0,0.5,0) and
                        // (0.5,0,1,0).
                        header.BorderThickness = new Thickness(
                            (not_hidden_cols == 0) ? 1 : 0.5,
                            0,
                            (not_hidden_cols == Config.Columns.Count-1) ? 1 : 0.5,
                            0
                            );
                    }
                    else if (config.GridLinesVisibility == GridLineOptions.None)
                    {
                        header.BorderThickness = new Thickness(0, 0, 0, 0);
                    }
                    header.Background = Config.HeaderBackground.SelectedBrush;
                    header.Foreground = Config.HeaderForeground.SelectedBrush;
                    header.FontFamily = new FontFamily(HeaderFormat.Family);
                    // Sizes are multiplied by 1.35, so a format size of 12 gives a FontSize of
                    // 16.2; the Table constructor multiplies back by 0.74.
                    header.FontSize = HeaderFormat.Size * 1.35; //96dpi
                    header.FontStyle = (FontStyle) new FontStyleConverter().ConvertFrom(HeaderFormat.Italic ? "Italic" : "Normal");
                    header.FontWeight = FontWeight.FromOpenTypeWeight(HeaderFormat.Bold ? 700 : 400);
                    // Zero or negative heights become 1; with no value the cell keeps WPF's
                    // default line height.
                    if (HeaderHeight.Value.HasValue)
                    {
                        if (HeaderHeight.Value.Value > 0)
                            header.LineHeight = HeaderHeight.Value.Value;
                        else
                            header.LineHeight = 1;
                    }

                    header.TextAlignment = ParseAlignment(col.HeaderAlign);
                    headerRow.Cells.Add(header);
                    not_hidden_cols++;
                }

            // Outside runtime, a non-database grid with no visible column still gets one centred
            // placeholder header, taking its height straight from HeaderHeight.Value.
            if (Program.IsRuntime == false && config.Type != DataGridType.Database)
                if (Config.Columns.FirstOrDefault(c => !c.HideColumn) == null)
                {
                    var header = new TableCell(new Paragraph(new Run("Header")));
                    header.BorderBrush = Brushes.Black;
                    header.BorderThickness = new Thickness(1, 1, 1, 1);
                    header.Background = Config.HeaderBackground.SelectedBrush;
                    header.Foreground = Config.HeaderForeground.SelectedBrush;
                    header.FontFamily = new FontFamily(HeaderFormat.Family);
                    header.FontSize = HeaderFormat.Size * 1.35; //96dpi
                    header.FontStyle = (FontStyle) new FontStyleConverter().ConvertFrom(HeaderFormat.Italic ? "Italic" : "Normal");
                    header.FontWeight = FontWeight.FromOpenTypeWeight(HeaderFormat.Bold ? 700 : 400);
                    header.LineHeight = (double) HeaderHeight.Value;
                    header.TextAlignment = TextAlignment.Center;
                    headerRow.Cells.Add(header);
                }

            //Values
            var rows = dataTable.RowGroups[0].Rows;
            // Only a capacity hint: when the caller passed no values it is the larger of 1 and the
            // current row count, which already includes the header row.
            rows.Capacity = Math.Max(values == null ? 1 : values.Count == 0 ? 1 : values.Count, rows.Count);
            // Template holding the value style; it is never added to the table, and its properties
            // are copied onto each value cell below.
            var cell = new TableCell();
            cell.BorderBrush = Brushes.Black;
            cell.Background = Config.CellBackground.SelectedBrush;
            cell.Foreground = Config.CellForeground.SelectedBrush;
            cell.FontFamily = new FontFamily(CellFormat.Family);
            cell.FontSize = CellFormat.Size * 1.35; //96dpi
            cell.FontStyle = (FontStyle) new FontStyleConverter().ConvertFrom(CellFormat.Italic ? "Italic" : "Normal");
            cell.FontWeight = FontWeight.FromOpenTypeWeight(CellFormat.Bold ? 700 : 400);

            if (CellHeight.Value.HasValue)
            {
                if (CellHeight.Value.Value > 0)
                    cell.LineHeight = CellHeight.Value.Value;
                else
                    cell.LineHeight = 1;
            }

            // Created fresh for every build and passed by reference to GetTableValues and on to
            // Config.GetTable.
            var usedDBs = new Dictionary<string, DatabaseManager>();
            // Values passed by the caller skip the query entirely.
            if (values == null)
                values = GetTableValues(ref usedDBs);

            var rows_visited = 0;
            foreach (var entry in values)
            {
                var row = new TableRow();
                // The cell count per row starts from the visible header count and grows to the
                // longest entry seen, never shrinking. Example: three columns with the middle one
                // hidden give 2 header cells; an entry of 3 values raises it to 3, i = 1 is
                // skipped, and cells are made for i = 0 and 2.
                not_hidden_cols = Math.Max(not_hidden_cols, entry.Count);
                for (var i = 0; i < not_hidden_cols; i++)
                    if (Config.Columns.Count <= i || !Config.Columns[i].HideColumn)
                    {
                        // Indices past the end of an entry give empty cells; indices past the
                        // configured columns still give cells, because the hide test applies only
                        // inside Config.Columns.
                        var paragraph = new TableCell(new Paragraph(new Run(entry.Count > i ? entry[i].ToString() : "")));
                        paragraph.BorderBrush = cell.BorderBrush;
                        if (config.GridLinesVisibility == GridLineOptions.All)
                        {
                            paragraph.BorderThickness = new Thickness(1, 1, 1, 1);
                        }
                        else if (config.GridLinesVisibility == GridLineOptions.Horizontal)
                        {
                            // Horizontal mode gives only the last value row a full bottom line;
                            // with 3 rows, rows_visited 2 gets 1 and the others 0.5.
                            paragraph.BorderThickness = new Thickness(0, 0.5, 0, (rows_visited == values.Count - 1) ? 1 : 0.5);
                        }
                        else if (config.GridLinesVisibility == GridLineOptions.Vertical)
                        {
                            // Edges follow the configuration index i: i = 0 gets a full left line
                            // and i = Columns.Count - 1 a full right line.
                            paragraph.BorderThickness = new Thickness(
                                (i == 0) ? 1 : 0.5,
                                0,
                                (i == Config.Columns.Count - 1) ? 1 : 0.5,
                                0
                                );
                        }
                        else if (config.GridLinesVisibility == GridLineOptions.None)
                        {
                            paragraph.BorderThickness = new Thickness(0, 0, 0, 0);
                        }
                        paragraph.Background = cell.Background;
                        paragraph.Foreground = cell.Foreground;
                        paragraph.FontFamily = cell.FontFamily;
                        paragraph.FontSize = cell.FontSize;
                        paragraph.FontStyle = cell.FontStyle;
                        paragraph.FontWeight = cell.FontWeight;
                        paragraph.LineHeight = cell.LineHeight;
                        // Cells beyond the configured columns keep the default text alignment.
                        if (Config.Columns.Count > i)
                            paragraph.TextAlignment = ParseAlignment(Config.Columns[i].CellAlign);
                        row.Cells.Add(paragraph);
                    }

                rows_visited++;
                rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to left, center and right; any other value, including -1 from a combo
        /// with nothing selected, gives Justify.
        /// </summary>
        private TextAlignment ParseAlignment(int a)
        {
            var aligment = TextAlignment.Left;
            switch (a)
            {
                case 0:
                    aligment = TextAlignment.Left;
                    break;
                case 1:
                    aligment = TextAlignment.Center;
                    break;
                case 2:
                    aligment = TextAlignment.Right;
                    break;
                default:
                    aligment = TextAlignment.Justify;
                    break;
            }

            return aligment;
        }

        /// <summary>
        ///     Returns the entries inside a <see cref="Table" />.
        /// </summary>
        /// <returns>Entries of <see cref="Table" />.</returns>
        public List<List<object>> GetTableValues(ref Dictionary<string, DatabaseManager> usedDBs)
        {
            // At runtime with a Config present, rows come from Config.GetTable and their shape is
            // decided there; otherwise one sample row is returned so the layout can be shown.
            List<List<object>> values = null;
            if (Program.IsRuntime && Config != null)
            {
                var tableCols = "";
                // Only database grids build a column list, and other types pass an empty string.
                // Names are lower-cased and timestamp is quoted, so User and Timestamp give: user,
                // "timestamp".
                if (config.Type == DataGridType.Database)
                    if (Config.Columns.Count > 0)
                    {
                        foreach (var Col in config.Columns)
                            tableCols += Col.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";
                        // Drops the trailing comma and space left by the loop.
                        if (tableCols.Length > 1)
                            tableCols = tableCols.Remove(tableCols.Length - 2);
                    }

                values = Config.GetTable(tableCols, Config.Filter, ref usedDBs, Config.OrderBy);
            }
            else
            {
                var cols = new List<object>();
                values = new List<List<object>>();
                // Sample values are made for every column, hidden ones included, so indices match
                // Config.Columns and CreateTable skips the hidden ones. Date-time columns show the
                // current time in the project format, others item plus the index, e.g. item0,
                // item1.
                if (config.Columns.FirstOrDefault(c => !c.HideColumn) != null)
                {
                    for (var i = 0; i < Config.Columns.Count; i++)
                        if (Config.Columns[i].IsDateTime)
                        {
                            cols.Add(DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator));
                        }
                        else
                        {
                            cols.Add("item" + i);
                        }
                }
                else
                {
                    // With no visible column, a single item0 value fills the row.
                    cols.Add("item" + 0);
                }
                values.Add(cols);
            }

            return values;
        }

        #region Datagrid

        /// <summary>
        ///     Returns the index of this <see cref="RDataGrid" />.
        /// </summary>
        public int GetDataGridIndex()
        {
            // DataGrid12 gives 12, and a name not starting with DataGrid gives -1; DataGrid alone
            // or DataGridX gives 0, because int.TryParse writes 0 when parsing fails.
            var index = -1;
            if (string.IsNullOrEmpty(name)) return index;
            if (name.StartsWith("DataGrid"))
            {
                int.TryParse(name.Substring("DataGrid".Length), out index);
                return index;
            }

            return index;
        }

        #endregion

        /// <summary>
        /// Returns the same fixed string for every grid, whatever its state.
        /// </summary>
        public override string getIndex()
        {
            return "ReportGrid.html";
        }

        /// <summary>
        /// Attaches or detaches the child handlers on the current tableAlignment and config
        /// instances; only the alignment combo reports changing as well as changed. Instances
        /// assigned later through the property setters are not covered until this is called again.
        /// </summary>
        public void SetNotificationChanges(bool activate)
        {
            if (activate)
            {
                tableAlignment?.RegisterOnPropertyChanging(OnChildPropertyChanging);
                tableAlignment?.RegisterOnPropertyChanged(OnChildPropertyChanged);
                config?.RegisterOnPropertyChanged(OnChildPropertyChanged);
            }
            else
            {
                tableAlignment?.UnregisterOnPropertyChanging(OnChildPropertyChanging);
                tableAlignment?.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                config?.UnregisterOnPropertyChanged(OnChildPropertyChanged);
            }
        }

        private void OnChildPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Forwards the child's property name unchanged.
            SetChanging(e.PropertyName);
        }

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Alignment changes are raised under this class's property name DataGridAlignment
            // instead of the child's name.
            if (sender == tableAlignment)
            {
                SetChanged("DataGridAlignment");
                return;
            }

            if (sender == config)
            {
                // These four config changes can alter the column set, so the columns are refreshed
                // and the table rebuilt in place with freshly fetched values.
                // CreateTableAlignmentOptions then resets the alignment choice to index 0. Other
                // config changes are only forwarded and leave the table as it is.
                if (e.PropertyName == "Type" || e.PropertyName == "Table" || e.PropertyName == "IsFreeQuery" || e.PropertyName == "Path")
                {
                    config.UpdateColumns();
                    dataTable = GetTable(true, null);
                    CreateTableAlignmentOptions();
                }
            }

            // Reached for config changes and for any other sender; the child's property name is
            // raised as it is.
            SetChanged(e.PropertyName);
        }

        /// <summary>
        /// Writes the chosen alignment to the hosting figure: 0 gives PageLeft, 1 PageCenter, 2
        /// PageRight, and any other index leaves the anchor unchanged. The Table constructor
        /// applies the reverse mapping when reading a figure.
        /// </summary>
        public void SetAlign(Figure fig)
        {
            if (fig == null)
                return;
            var i = DataGridAlignment.SelectedIndex;
            switch (i)
            {
                case 0: //Left
                    fig.HorizontalAnchor = FigureHorizontalAnchor.PageLeft;
                    break;
                case 1: //Center
                    fig.HorizontalAnchor = FigureHorizontalAnchor.PageCenter;
                    break;
                case 2: //Right
                    fig.HorizontalAnchor = FigureHorizontalAnchor.PageRight;
                    break;
            }
        }


        /// <summary>
        /// The data contract serializer does not run constructors, so members missing from stored
        /// data arrive null; each is recreated here with the defaults ApplyDefaultStyles uses. The
        /// underline and layout settings are forced on both fonts even when they were stored.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            if (headerFormat == null)
            {
                headerFormat = new PropEditFont();
                headerFormat.Family = "Segoe UI";
                headerFormat.Size = 12;
            }

            headerFormat.UnderlineVisibility = Visibility.Collapsed;
            headerFormat.HorizontalLayout = true;

            if (cellFormat == null)
            {
                cellFormat = new PropEditFont();
                cellFormat.Family = "Segoe UI";
                cellFormat.Size = 12;
            }

            cellFormat.UnderlineVisibility = Visibility.Collapsed;
            cellFormat.HorizontalLayout = true;

            if (headerTextAlignment == null) headerTextAlignment = new PropCombo();
            // A missing or empty options list is refilled with the four alignment texts, so a
            // selected index from 0 to 3 has an entry to show.
            if (headerTextAlignment.Options == null || headerTextAlignment.Options.Count == 0)
            {
                headerTextAlignment.Options = new List<string>(new[]
                    {StringTable.TextAlignLeft, StringTable.TextAlignCenter, StringTable.TextAlignRight, StringTable.TextAlignJustify});
            }

            if (cellTextAlignment == null) cellTextAlignment = new PropCombo();
            if (cellTextAlignment.Options == null || cellTextAlignment.Options.Count == 0)
            {
                cellTextAlignment.Options = new List<string>(new[]
                    {StringTable.TextAlignLeft, StringTable.TextAlignCenter, StringTable.TextAlignRight, StringTable.TextAlignJustify});
            }

            if (headerHeight == null) headerHeight = new PropEditDouble {Value = 25};
            if (cellHeight == null) cellHeight = new PropEditDouble {Value = 25};

            // A missing combo is created with the anchor names and index 0; an existing one keeps
            // its stored options and selection.
            if (tableAlignment == null) CreateTableAlignmentOptions();

            // Runs only for stored grids whose flag is false: the grid-wide header and cell
            // alignment indices go to Config.InitializeColumnsAlign, and the flag is then set so
            // the next save stores true.
            if (!updatedColumnsAlign)
            {
                if (config != null)
                {
                    config.InitializeColumnsAlign(headerTextAlignment.SelectedIndex, cellTextAlignment.SelectedIndex);
                }

                updatedColumnsAlign = true;
            }
        }
        #endregion Public Methods
    }
}
