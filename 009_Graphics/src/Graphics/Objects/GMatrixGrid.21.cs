/*
 * Defines a grid object that shows the values of a matrix tag, with its data source, index
 * expressions, appearance options and e-signature settings stored as data-contract members. The
 * numbered configuration properties and the brush properties are exposed to a property grid
 * through attributes; the brush properties themselves are hidden there and grouped under a lazily
 * built GBrushes object. Fields without a DataMember attribute, such as the DataGrid, the
 * subscriptions and the cell lookup, are not serialized. DgZIndex is the one property with logic:
 * it checks a requested depth against the tag's size before asking for the cell selection to
 * change.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using ConfigSuite.Security;
namespace Graphics.Objects
{
    /// <summary>
    ///  Graphic object showing the values of a matrix tag in a grid.
    /// </summary>
    [AttributeDisplayName("DisplayName_GMatrixGrid")]
    [DataContract(Name = "GMatrixGrid", Namespace = "Graphics.Objects")]
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private DataGrid dataGrid;
        private StackPanel ToolbarPanel;
        /// <summary>
        /// Maps each subscribed tag property to the event registered for it.
        /// </summary>
        private Dictionary<ITagProperty, IEvent> subscriptions;

        /// <summary>
        /// Starts at -1, which the DgZIndex getter returns until this field is changed; the
        /// DgZIndex setter never writes it itself.
        /// </summary>
        private int currentDepth = -1;

        private ITagProperty tagProperty;
        private bool IsLocked;

        /// <summary>
        /// Each DataMember name is the key used in the stored form, and several differ from the
        /// field name (for example "ColumnHeaderBgd" for columnHeaderBackground). Changing a Name
        /// string stops existing saved objects from restoring that value.
        /// </summary>
        [DataMember(Name = "Items")]
        private ObservableCollection<CellHelper> cellItems = new ObservableCollection<CellHelper>();

        [DataMember(Name = "DataSource")]
        private GPropEditTag dataSource = new GPropEditTag();

        [DataMember(Name = "ColumnIndex")]
        private GExpr columnIndex = new GExpr();

        [DataMember(Name = "RowIndex")]
        private GExpr rowIndex = new GExpr();


        [DataMember(Name = "DepthIndex")]
        private GExpr depthIndex = new GExpr();

        [DataMember(Name = "SelectedValue")]
        private GExpr selectedValue = new GExpr();


        [DataMember(Name = "InputEnable")]
        private GPropBool inputEnable = new GPropBool();

        [DataMember(Name = "CellAutoSize")]
        private GPropBool cellAutoSize = new GPropBool();

        [DataMember(Name = "ColumnHeaderBgd")]
        private GPropBrush columnHeaderBackground = new GPropBrush();

        [DataMember(Name = "ColumnHeaderFgd")]
        private GPropBrush columnHeaderFgd = new GPropBrush();

        [DataMember(Name = "RowHeaderBgd")]
        private GPropBrush rowHeaderBackground = new GPropBrush();

        [DataMember(Name = "RowHeaderFgd")]
        private GPropBrush rowHeaderForeground = new GPropBrush();

        [DataMember(Name = "Background")]
        private GPropBrush background = new GPropBrush();

        [DataMember(Name = "Foreground")]
        private GPropBrush foreground = new GPropBrush();

        [DataMember(Name = "LineColor")]
        private GPropBrush lineColor = new GPropBrush();

        [DataMember(Name = "AlternatedLineColor")]
        private GPropBrush alternatedLineColor = new GPropBrush();

        [DataMember(Name = "SelectedLine")]
        private GPropBrush selectedLine = new GPropBrush();

        [DataMember(Name = "RowHeight")]
        private GPropEditDouble rowHeight = new GPropEditDouble();

        [DataMember(Name = "ColumnWidth")]
        private GPropEditDouble columnWidth = new GPropEditDouble();

        [DataMember(Name = "ShowGridLines")]
        private GPropBool showGridLines = new GPropBool();

        [DataMember(Name = "GFont")]
        private GFont font = new GFont();

        /// <summary>
        /// Starts with UseDefault set to true, unlike the other members, which use their types'
        /// plain constructors.
        /// </summary>
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };

        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig = new GEsignConfig();

        private GBrushes brushes;
        private string tagName;
        /// <summary>
        /// Lookup from a cell's key to its binding.
        /// </summary>
        private Dictionary<CellKey, CellBinding> cellEntries;
        private Grid grid;
        private bool hasIndexedPath;
        private bool isDynamicVector;
        /// <summary>
        /// Static, so one value is shared by every GMatrixGrid instance rather than held per
        /// object.
        /// </summary>
        private static GMatrixGrid cachedInstance;

        [Browsable(false)]
        public int DgZIndex
        {
            get
            {
                return currentDepth;
            }
            // Requests a depth selection. Values below zero are ignored. Otherwise the tag name is
            // resolved when needed, and the value goes to SelectCurrentCell only if it is smaller
            // than the size the tag manager reports. For example, with a reported size of 5, the
            // value 3 is passed on and the value 5 is dropped.
            set
            {
                int index = -1;
                // An int always converts to text that parses back to an int, so in practice only
                // the index < 0 test can reject a value.
                if (!int.TryParse(value.ToString(), out index) || index < 0)
                {
                    return;
                }

                string tag;
                // Names that begin with '#' are resolved through ResolveTagName before the size
                // lookup. Any other name is used exactly as written.
                if (CurrentTagName.StartsWith('#'.ToString()))
                {
                    tag = ResolveTagName(CurrentTagName, false);
                }
                else
                {
                    tag = CurrentTagName;
                }

                // The second argument, 2, selects which size the tag manager returns. That size is
                // the exclusive upper bound on accepted depth values.
                int size = ViewerTagManager.GetTagSize(tag, 2);
                if (index < size)
                {
                    // Passes the original value, not the parsed copy, and true as the second
                    // argument.
                    SelectCurrentCell(value, true);
                }
            }
        }

        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.MatrixGrid_NamePrefix; }
        }

        /// <summary>
        /// Forwards both accessors to the base class unchanged. The override exists only to add
        /// Browsable(false), which hides the property from the property grid.
        /// </summary>
        [Browsable(false)]
        public override IGraphicSecurity ParentSecurity
        {
            get => base.ParentSecurity;
            set => base.ParentSecurity = value;
        }

        /// <summary>
        /// Gives the tag editor and each of the four expressions a display name. These names are
        /// literal strings, not localized entries from StringTable like NamePrefix. The two calls
        /// that follow run only after all five names are set.
        /// </summary>
        public GMatrixGrid()
        {
            dataSource.PropertyName = "Data Source";
            columnIndex.PropertyName = "Column Index";
            rowIndex.PropertyName = "Row Index";
            depthIndex.PropertyName = "Depth Index";
            selectedValue.PropertyName = "Selected Value";
            ApplyViewStyles();
            SetNotificationChange();
        }

        [AttributeTooltip("PropertyGrid_Config_DataSource")]
        [AttributeDescription("Description_DataSource")]
        [AttributeDisplayName("DisplayName_DataSource")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)1)]
        public GPropEditTag DataSource
        {
            // A plain setter with no null check, so the assigned object replaces the one created
            // at construction.
            get => dataSource;
            set => dataSource = value;
        }

        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_ColumnIndex")]
        [AttributeDescription("Description_ColumnIndex")]
        [AttributeDisplayName("DisplayName_ColumnIndex")]
        [OrderCategory((short)3)]
        public GExpr ColumnIndex
        {
            get => columnIndex;
            set => columnIndex = value;
        }

        [AttributeTooltip("PropertyGrid_Config_RowIndex")]
        [AttributeDescription("Description_RowIndex")]
        [AttributeDisplayName("DisplayName_RowIndex")]
        [OrderCategory((short)4)]
        [AttributeCategory("Category_Configuration")]
        public GExpr RowIndex
        {
            get => rowIndex;
            set => rowIndex = value;
        }

        [AttributeTooltip("PropertyGrid_Config_DepthIndex")]
        [AttributeDescription("Description_DepthIndex")]
        [AttributeDisplayName("DisplayName_DepthIndex")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)5)]
        public GExpr DepthIndex
        {
            get => depthIndex;
            set => depthIndex = value;
        }

        [AttributeTooltip("PropertyGrid_Config_SelectedValue")]
        [AttributeDescription("Description_SelectedValue")]
        [AttributeDisplayName("DisplayName_SelectedValue")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)6)]
        public GExpr SelectedValue
        {
            get => selectedValue;
            set => selectedValue = value;
        }

        /// <summary>
        /// This and the other brush properties carry Browsable(false), so they do not appear
        /// directly in the property grid. Their Order values run from 5 to 13 and set their order
        /// inside the CI_Brushes category.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes_LineColor")]
        [AttributeDescription("Description_MG_LineColor")]
        [AttributeDisplayName("DisplayName_LineColor")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Browsable(false)]
        [Order(11)]
        [AttributeCategory("Category_Configuration")]
        public GPropBrush LineColor
        {
            get => lineColor;
            set => lineColor = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_SelectedLine")]
        [AttributeDescription("Description_HighlightListBoxItem")]
        [AttributeDisplayName("DisplayName_HighlightItem")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(13)]
        [AttributeCategory("Category_Configuration")]
        [Browsable(false)]
        public GPropBrush SelectedLine
        {
            get => selectedLine;
            set => selectedLine = value;
        }

        /// <summary>
        /// Exposed as AltLineColor but serialized as "AlternatedLineColor", so the public name and
        /// the stored name differ.
        /// </summary>
        [Browsable(false)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(12)]
        [AttributeDisplayName("DisplayName_AlternatedLineColor")]
        [AttributeDescription("Description_MG_AlternatedLineColor")]
        [AttributeTooltip("PropertyGrid_Brushes_AlternatedLine")]
        public GPropBrush AltLineColor
        {
            get => alternatedLineColor;
            set => alternatedLineColor = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_Foreground")]
        [Browsable(false)]
        [Order(6)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        public GPropBrush Foreground
        {
            get => foreground;
            set => foreground = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDescription("Description_MG_Background")]
        [AttributeDisplayName("DisplayName_Background")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(5)]
        [Browsable(false)]
        [AttributeCategory("Category_Configuration")]
        public GPropBrush Background
        {
            get => background;
            set => background = value;
        }

        [AttributeDescription("Description_ColumnHeaderFgd")]
        [AttributeDisplayName("DisplayName_ColumnHeaderFgd")]
        [AttributeTooltip("PropertyGrid_Brushes_ColumnHeaderForeground")]
        [Browsable(false)]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(8)]
        [AttributeCategory("Category_Configuration")]
        public GPropBrush ColumnHeaderFgd
        {
            get => columnHeaderFgd;
            set => columnHeaderFgd = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_ColumnHeaderBackground")]
        [AttributeDescription("Description_ColumnHeaderBgd")]
        [AttributeDisplayName("DisplayName_ColumnHeaderBgd")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(7)]
        [Browsable(false)]
        [AttributeCategory("Category_Configuration")]
        public GPropBrush ColumnHeaderBgd
        {
            get => columnHeaderBackground;
            set => columnHeaderBackground = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_RowHeaderForeground")]
        [AttributeDescription("Description_RowHeaderFgd")]
        [AttributeDisplayName("DisplayName_RowHeaderFgd")]
        [Browsable(false)]
        [Order(10)]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        public GPropBrush RowHeaderFgd
        {
            get => rowHeaderForeground;
            set => rowHeaderForeground = value;
        }

        [AttributeTooltip("PropertyGrid_Brushes_RowHeaderBackground")]
        [AttributeDescription("Description_RowHeaderBgd")]
        [AttributeDisplayName("DisplayName_RowHeaderBgd")]
        [OrderCategory(CategoryIndex.CI_Brushes)]
        [Order(9)]
        [Browsable(false)]
        [AttributeCategory("Category_Configuration")]
        public GPropBrush RowHeaderBgd
        {
            get => rowHeaderBackground;
            set => rowHeaderBackground = value;
        }

        /// <summary>
        /// A read-only group placed under the styles category. Its getter returns null once the
        /// object is disposed, so callers must handle null.
        /// </summary>
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [OrderCategory(CategoryIndex.CI_Styles)]
        [AttributeCategory("Category_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                if (disposed)
                {
                    return null;
                }

                // Built only on first access, with this object passed in, and then reused. Before
                // disposal, every read returns the same instance.
                if (brushes == null)
                {
                    brushes = new GBrushes(this);
                }

                return brushes;
            }
        }
    }
}
