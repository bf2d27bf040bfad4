using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

using ConfigSuite;
using ConfigSuite.AttributeHelper;

using Graphics.Resources;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {   
        #region IGMatrixGrid Members

        #region Properties
#if false // repeat of GMatrixGrid.2.cs
        //Show Grid Lines
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)9),
        AttributeDisplayName("DisplayName_MG_ShowGridLines"),
        AttributeDescription("Description_MG_ShowGridLines"),
        AttributeTooltip("PropertyGrid_Config_ShowGridLines")]
        public GPropBool ShowGridLines
        {
            get { return showGridLines; }
            set { showGridLines = value; }
        }
        //Row Height
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)7),
        AttributeDisplayName("DisplayName_MG_RowHeight"),
        AttributeDescription("Description_MG_RowHeight"),
        AttributeTooltip("PropertyGrid_Config_RowHeight")]
        public GPropEditDouble RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; }
        }
        //Column Width
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)8),
        AttributeDisplayName("DisplayName_MG_ColumnWidth"),
        AttributeDescription("Description_MG_ColumnWidth"),
        AttributeTooltip("PropertyGrid_Config_ColumnWidth")]
        public GPropEditDouble ColumnWidth
        {
            get { return columnWidth; }
            set { columnWidth = value; }
        }
        //Input enabled
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)11),
        AttributeDisplayName("DisplayName_MG_InputEnable"),
        AttributeDescription("Description_MG_InputEnable"),
        AttributeTooltip("PropertyGrid_Config_InputEnabled")]
        public GPropBool InputEnable
        {
            get
            {
                return inputEnable;
            }
            set
            {
                inputEnable = value;
            }
        }
        //Cell Auto Size
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)10),                                                                       // sera algún número que indique el orden en las categorías
        AttributeDisplayName("DisplayName_CellAutoSize"),
        AttributeDescription("Description_CellAutoSize"),
        AttributeTooltip("PropertyGrid_Config_CellAutoSize")]
        public GPropBool CellAutoSize
        {
            get
            {
                return cellAutoSize;
            }
            set
            {
                cellAutoSize = value;
            }
        }
        //Font
        [AttributeCategory("Category_Configuration"),
        OrderCategory((short)2),
        AttributeDisplayName("DisplayName_MG_GFont"),
        AttributeDescription("Description_MG_GFont"),
        AttributeTooltip("PropertyGrid_Config_Font")]
        public GFont Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// The order numbers 2 and 7 to 13 set where each property appears within the Configuration
        /// category of the property grid.
        /// </summary>
        [OrderCategory((short)12),
         AttributeCategory("Category_Configuration"),
         AttributeDisplayName("DisplayName_NumberOfDecimals"),
         AttributeDescription("Description_NumberOfDecimals"),
         AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
        get { return numberOfDecimals; }
        set { numberOfDecimals = value; }
        }
        
        [
        AttributeDisplayName("DisplayName_Esign"),
        AttributeDescription("Description_Esign"),
        AttributeTooltip("PropertyGrid_Config_Esign"),
        AttributeCategory("Category_Configuration"),
        OrderCategory((short)13)
        ]
        public GEsignConfig Esign
        {
            get
            {
                return esignConfig;
            }
            set
            {
                esignConfig = value;
            }
        }


        /// <summary>
        /// The current tag acording the item with the selecteditem index
        /// </summary>
        [ System.ComponentModel.Browsable(false) ]
        public string CurrentTagName
        {
            get 
            { 
                // When no tag has been set, the data source expression is the current tag; setting
                // null returns to that fallback.
                if (tagName == null)
                    return DataSource.Expr;

                return tagName;
            }

            set 
            { 
                tagName = value; 
            }
        }
#endif

        #endregion

#if false // repeat of GMatrixGrid.2.cs
        /// <summary>
        /// ManageUpgrade to 4.1
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        private void InitializeDefaults(StreamingContext context)
        {
            // Streams written before these members existed leave them null after deserialization;
            // each one is created here so later code can read .Value or HasEsign without a null
            // check.
            if (cellAutoSize == null)
                cellAutoSize = new GPropBool();

            if (NumberOfDecimals == null)
            {
                // A grid loaded without a decimals setting falls back to the default number of
                // decimals instead of a fixed count.
                NumberOfDecimals = new GNumberOfDecimals();
                NumberOfDecimals.UseDefault = true;
            }

            if (esignConfig == null)
            {
                // Older grids had no electronic signature, so the created config keeps it off.
                esignConfig = new GEsignConfig();
                esignConfig.HasEsign = false;
            }

            // These dataSource flags are set here as well as in ApplyViewStyles, so an object read
            // from a stream and a newly styled one address data the same way: no ITag, vectors
            // allowed without inserted brackets, no data type.
            dataSource.AddressesITag = false;
            dataSource.CanAddressVectors = true;
            dataSource.AcceptsDataType = false;
            dataSource.InsertBracketInVectors = false;
        }
#endif

        /// <summary>
        /// Sets the default values, colours and index labels of the grid
        /// </summary>
        private void ApplyViewStyles()
        {
            // Every member touched here is assumed to exist already; this method sets values on
            // them and creates none.
            inputEnable.Value = true;
            cellAutoSize.Value = false;
            esignConfig.HasEsign = false;

            // Each brush is set to a fixed colour, and its dynamic and image options are hidden,
            // so these colours can only be plain brushes in the editor.
            background.SelectedBrush = System.Windows.Media.Brushes.White;
            background.ShowDynamic = Visibility.Collapsed;
            background.ShowImage = Visibility.Collapsed;

            foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            foreground.ShowDynamic = Visibility.Collapsed;
            foreground.ShowImage = Visibility.Collapsed;

            columnHeaderBackground.SelectedBrush = System.Windows.Media.Brushes.GhostWhite;
            columnHeaderBackground.ShowDynamic = Visibility.Collapsed;
            columnHeaderBackground.ShowImage = Visibility.Collapsed;

            columnHeaderFgd.SelectedBrush = System.Windows.Media.Brushes.Black;
            columnHeaderFgd.ShowDynamic = Visibility.Collapsed;
            columnHeaderFgd.ShowImage = Visibility.Collapsed;

            rowHeaderBackground.SelectedBrush = System.Windows.Media.Brushes.GhostWhite;
            rowHeaderBackground.ShowDynamic = Visibility.Collapsed;
            rowHeaderBackground.ShowImage = Visibility.Collapsed;

            rowHeaderForeground.SelectedBrush = System.Windows.Media.Brushes.Black;
            rowHeaderForeground.ShowDynamic = Visibility.Collapsed;
            rowHeaderForeground.ShowImage = Visibility.Collapsed;

            lineColor.SelectedBrush = System.Windows.Media.Brushes.White;
            lineColor.ShowDynamic = Visibility.Collapsed;
            lineColor.ShowImage = Visibility.Collapsed;

            alternatedLineColor.SelectedBrush = System.Windows.Media.Brushes.Beige;
            alternatedLineColor.ShowDynamic = Visibility.Collapsed;
            alternatedLineColor.ShowImage = Visibility.Collapsed;

            // The selected row uses the system highlight brush, so it follows the desktop colour
            // scheme rather than a fixed colour.
            selectedLine.SelectedBrush = System.Windows.SystemColors.HighlightBrush;
            selectedLine.ShowDynamic = Visibility.Collapsed;
            selectedLine.ShowImage = Visibility.Collapsed;

            // 25 matches the minimum size of 25 by 25 returned by getMinimumSize, so one default
            // row and column fit the smallest allowed grid.
            rowHeight.Value = 25d;
            columnWidth.Value = 25d;

            // These names label the selected value and the column, row and depth indexes.
            selectedValue.PropertyName = "Selected Value";
            columnIndex.PropertyName = "Column Index";
            rowIndex.PropertyName = "Row Index";
            depthIndex.PropertyName = "Depth Index";

            dataSource.AddressesITag = false;
            dataSource.CanAddressVectors = true;
            dataSource.AcceptsDataType = false;
            dataSource.InsertBracketInVectors = false;
        }

#if false // repeat of GMatrixGrid.2.cs
        /// <summary>
        /// Function that resizes the Matrix Grid in function of its parameters
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Resize(int width, int height)
        {
            // The DataGrid control and the stored Size are set to the same values so that the
            // drawn control and the saved geometry stay in step; a call that changes only one
            // leaves them different.
            dataGrid.Width = width;

            dataGrid.Height = height;

            Size._Width = width;
            Size._Height = height;
        }

        [ System.ComponentModel.Browsable(false) ]
        public int Count
               {
            // Reading Count may build the underlying DataGrid as a side effect, so an object whose
            // component has not yet been created still reports its row count instead of failing.
            get{
                       if( dataGrid == null)
                        CreateComponent();
                       
                       // This counts the items the DataGrid holds, not rows in the data source.
                       return dataGrid.Items.Count;
                      }

               }
#endif
        #region Functions

#if false // repeat of GMatrixGrid.2.cs
        public void SetLineStyle()
        {
            // Turning grid lines off still leaves the vertical lines; only the horizontal ones are
            // hidden.
            if (ShowGridLines.Value)
                dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
            else
                dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
        }

        public void SetLineBackgroundColor(System.Windows.Media.Brush oBrush)
        {
            dataGrid.RowBackground = oBrush;
        }

        /// <summary>
        /// A new grid is placed at 200 by 200 before the user resizes it.
        /// </summary>
        public override Size getDefaultSize()
        {
            return new Size(200, 200);
        }
        public override Size getMinimumSize()
        {
            return new Size(25, 25);
        }

        /// <summary>
        /// Device the Instance of the Object, but its the parent Object
        /// </summary>
        /// <returns></returns>
        public override System.Type getScriptWrapper()
        {
            // Scripts see this object through the IMatrixGrid interface, and
            // getScriptWrapperObject returns a MatrixGridScript built around this instance.
            return typeof(Graphics.Objects.ScriptObjects.IMatrixGrid);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new MatrixGridScript(this);
        }
#endif

        #endregion
        #endregion
    }
}
