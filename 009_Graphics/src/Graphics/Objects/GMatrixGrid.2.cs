/*
 * Configuration surface and runtime glue for the matrix grid object. Its styling and behaviour
 * settings are exposed to a property grid, where attributes set their labels and order. After
 * deserialization, settings that came back null are rebuilt and the tag data source flags are
 * reapplied. ConfigureTagDisplays assigns the starting look of a grid. The remaining members work
 * on the WPF DataGrid held in dataGrid: sizing, line style and row background, plus wiring the
 * object to its script wrapper and to its container.
 */
using ConfigSuite.AttributeHelper;
using Graphics;
using Graphics.Objects.Properties;
using System;
using System.ComponentModel;
using System.Printing;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.ScriptObjects;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Data.Common;

namespace Graphics.Objects
{     
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        /// <summary>
        /// The OrderCategory numbers place the Configuration entries as Font 2, RowHeight 7,
        /// ColumnWidth 8, ShowGridLines 9, CellAutoSize 10, InputEnable 11, NumberOfDecimals 12 and
        /// Esign 13. SetLineStyle reads this property's Value when it chooses the grid line mode.
        /// </summary>
        [AttributeDescription("Description_MG_ShowGridLines")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_MG_ShowGridLines")]
        [AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        [OrderCategory((short)9)]
        public Graphics.Objects.Properties.GPropBool ShowGridLines
        {
            get
            {
                return this.showGridLines;
            }

            // The setter swaps the whole property object and checks nothing. A null set here would
            // make SetLineStyle throw when it reads Value.
            set
            {
                this.showGridLines = value;
            }
        }
        [AttributeDisplayName("DisplayName_MG_RowHeight")]
        [AttributeDescription("Description_MG_RowHeight")]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_RowHeight")]
        [OrderCategory((short)7)]
        public Graphics.Objects.Properties.GPropEditDouble RowHeight
        {
            get
            {
                return this.rowHeight;
            }

            // The setter takes any object, including null, and does not check the range of the
            // height.
            set
            {
                this.rowHeight = value;
            }
        }
        [AttributeDescription("Description_MG_ColumnWidth")]
        [OrderCategory((short)8)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_MG_ColumnWidth")]
        [AttributeTooltip("PropertyGrid_Config_ColumnWidth")]
        public Graphics.Objects.Properties.GPropEditDouble ColumnWidth
        {
            get
            {
                return this.columnWidth;
            }

            set
            {
                this.columnWidth = value;
            }
        }
        [OrderCategory((short)11)]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_MG_InputEnable")]
        [AttributeDisplayName("DisplayName_MG_InputEnable")]
        [AttributeTooltip("PropertyGrid_Config_InputEnabled")]
        public Graphics.Objects.Properties.GPropBool InputEnable
        {
            get
            {
                return this.inputEnable;
            }

            set
            {
                this.inputEnable = value;
            }
        }
        [AttributeDisplayName("DisplayName_CellAutoSize")]
        [AttributeDescription("Description_CellAutoSize")]
        [OrderCategory((short)10)]
        [AttributeTooltip("PropertyGrid_Config_CellAutoSize")]
        [AttributeCategory("Category_Configuration")]
        public Graphics.Objects.Properties.GPropBool CellAutoSize
        {
            get
            {
                return this.cellAutoSize;
            }

            set
            {
                this.cellAutoSize = value;
            }
        }
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)2)]
        [AttributeDisplayName("DisplayName_MG_GFont")]
        [AttributeDescription("Description_MG_GFont")]
        [AttributeTooltip("PropertyGrid_Config_Font")]
        public Graphics.Objects.Properties.GFont Font
        {
            get
            {
                return this.gFont;
            }

            set
            {
                this.gFont = value;
            }
        }
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [OrderCategory((short)12)]
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public Graphics.Objects.Properties.GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return this.numberOfDecimals;
            }

            set
            {
                this.numberOfDecimals = value;
            }
        }
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [OrderCategory((short)13)]
        public Graphics.Objects.Properties.GEsignConfig Esign
        {
            get
            {
                return this.esign;
            }
            
            set
            {
                this.esign = value;
            }
        }
        /// <summary>
        /// Hidden from the property grid because the code sets it at runtime.
        /// </summary>
        [Browsable(false)]
        public string CurrentTagName
        {
            get
            {
                // While no name is cached, the getter falls back to the data source expression.
                // Setting null brings the fallback back.
                if (tagNameCache == null)
                {
                    return this.DataSource.Expr;
                }
                return tagNameCache;
            }

            set
            {
                tagNameCache = value;
            }
        }
        /// <summary>
        /// Runs after deserialization has filled the fields. Any of these three settings that came
        /// back null gets a fresh object, so later code can read its members without a null check.
        /// </summary>
        [OnDeserialized]
        private void InitializeDefaults(StreamingContext context)
        {
            if (cellAutoSize == null)
            {
                cellAutoSize = new GPropBool();
            }
            if (numberOfDecimals == null)
            {
                numberOfDecimals = new GNumberOfDecimals();
                // A rebuilt NumberOfDecimals uses the default count rather than an explicit one.
                numberOfDecimals.UseDefault = true;
            }
            if (esign == null)
            {
                esign = new GEsignConfig();
                esign.HasEsign = false;
            }
            // These four flags are set on every deserialization, whatever was stored, and they
            // match the values in ConfigureTagDisplays. If either place changes, change both so
            // that new and loaded grids behave the same.
            tagDataSource.AddressesITag = false;
            tagDataSource.CanAddressVectors = true;
            tagDataSource.AcceptsDataType = false;
            tagDataSource.InsertBracketInVectors = false;
        }
        /// <summary>
        /// Sets the starting values of a grid: input on, auto-size off, no e-signature, fixed
        /// brushes, 25-unit cells and display names for the selection outputs. Every field it
        /// touches must already exist.
        /// </summary>
        private void ConfigureTagDisplays()
        {
            inputEnable.Value = true;
            cellAutoSize.Value = false;
            esign.HasEsign = false;
            // Each brush hides its dynamic and image options. A user can then choose only a fixed
            // colour for that part of the grid.
            background.SelectedBrush = System.Windows.Media.Brushes.White;
            background.ShowDynamic = Visibility.Collapsed;
            background.ShowImage = Visibility.Collapsed;
            foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            foreground.ShowDynamic = Visibility.Collapsed;
            foreground.ShowImage = Visibility.Collapsed;
            columnHeaderBgd.SelectedBrush = System.Windows.Media.Brushes.GhostWhite;
            columnHeaderBgd.ShowDynamic = Visibility.Collapsed;
            columnHeaderBgd.ShowImage = Visibility.Collapsed;
            columnHeaderFgd.SelectedBrush = System.Windows.Media.Brushes.Black;
            columnHeaderFgd.ShowDynamic = Visibility.Collapsed;
            columnHeaderFgd.ShowImage = Visibility.Collapsed;
            rowHeaderBgd.SelectedBrush = System.Windows.Media.Brushes.GhostWhite;
            rowHeaderBgd.ShowDynamic = Visibility.Collapsed;
            rowHeaderBgd.ShowImage = Visibility.Collapsed;
            rowHeaderFgd.SelectedBrush = System.Windows.Media.Brushes.Black;
            rowHeaderFgd.ShowDynamic = Visibility.Collapsed;
            rowHeaderFgd.ShowImage = Visibility.Collapsed;
            lineColor.SelectedBrush = System.Windows.Media.Brushes.White;
            lineColor.ShowDynamic = Visibility.Collapsed;
            lineColor.ShowImage = Visibility.Collapsed;
            // The primary line colour is White and the secondary is Beige, which gives two row
            // shades.
            secondaryLineColor.SelectedBrush = System.Windows.Media.Brushes.Beige;
            secondaryLineColor.ShowDynamic = Visibility.Collapsed;
            secondaryLineColor.ShowImage = Visibility.Collapsed;
            selectedLine.SelectedBrush = System.Windows.SystemColors.HighlightBrush;
            selectedLine.ShowDynamic = Visibility.Collapsed;
            selectedLine.ShowImage = Visibility.Collapsed;
            // Rows and columns start at 25 units, the same as the 25 by 25 minimum size that
            // getMinimumSize returns.
            rowHeight.Value = 25.0;
            columnWidth.Value = 25.0;
            // These names label the values the grid outputs for the current selection.
            selectedValue.PropertyName = "Selected Value";
            columnIndex.PropertyName = "Column Index";
            rowIndex.PropertyName = "Row Index";
            depthIndex.PropertyName = "Depth Index";
            tagDataSource.AddressesITag = false;
            tagDataSource.CanAddressVectors = true;
            tagDataSource.AcceptsDataType = false;
            tagDataSource.InsertBracketInVectors = false;
        }
        /// <summary>
        /// Keeps the WPF control and the stored Size the same. Unlike Count, this method does not
        /// create dataGrid, so it throws if called before the component exists.
        /// </summary>
        public void Resize(int width, int height)
        {
            dataGrid.Width = width;
            dataGrid.Height = height;
            Size._Width = width;
            Size._Height = height;
        }
        [Browsable(false)]
        public int Count
        {
            // Reading Count on an object that has no dataGrid yet builds the component first.
            // Count therefore never returns without a grid, even on a new object.
            get
            {
                if (dataGrid == null)
                {
                    CreateComponent();
                }
                return dataGrid.Items.Count;
            }
        }

        /// <summary>
        /// Hiding grid lines still leaves the vertical lines, so the false case gives Vertical and
        /// not None.
        /// </summary>
        public void SetLineStyle()
        {
            if (ShowGridLines.Value)
            {
                dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
            }
            else
            {
                dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
            }
        }
        public void SetLineBackgroundColor(System.Windows.Media.Brush oBrush)
        {
            // RowBackground sets one brush for all rows.
            this.dataGrid.RowBackground = oBrush;
        }
        /// <summary>
        /// The size a new grid gets when no size is given.
        /// </summary>
        public override System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(200, 200);
        }
        public override System.Windows.Size getMinimumSize()
        {
            return new System.Windows.Size(25, 25);
        }
        /// <summary>
        /// The interface type that scripts see for this object.
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.IMatrixGrid);
        }
        public override Graphics.Objects.ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            // Every call builds a new script wrapper around this instance.
            return new global::GridScripts.MatrixGridScript(this);
        }
        public override void LoadContainer()
        {
            // On the thread named "SaveHTMLThread" the method returns at once, so neither the base
            // loading nor the container links below take place.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
            {
                return;
            }
            base.LoadContainer();
            // Each bound property gets this grid as its container, and this runs after the base
            // class has loaded its own container.
            tagDataSource.Container = this;
            columnIndex.Container = this;
            rowIndex.Container = this;
            depthIndex.Container = this;
            selectedValue.Container = this;
        }
    }
}
