#region Using Directives
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls;
#endregion

namespace Graphics.Objects;

/// <summary>
/// Grafico de matriz de valores.
/// </summary>
#if false // repeat of GMatrixGrid.21.cs
[AttributeDisplayName("DisplayName_GMatrixGrid")]
[DataContract(Name = "GMatrixGrid", Namespace = "Graphics.Objects")]
#endif
public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
{
    #region Variaveis Privadas
    
#if false // repeat of GMatrixGrid.21.cs
    private DataGrid dataGrid;
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    private StackPanel footerPanel;
#endif
#if false // repeat of GMatrixGrid.21.cs
    private Dictionary<Kernel.Tag.ITagProperty, Kernel.Tag.IEvent> subscriptions;
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    /// <summary>
    /// -1 means no cell is selected; DgZIndex returns this value unchanged.
    /// </summary>
    private int currentIndex = -1;
#endif

#if false // repeat of GMatrixGrid.21.cs
    private Kernel.Tag.ITagProperty tagProperty;
#endif

#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    private bool isRefreshing;
#endif

    #endregion
    #region Itens
    
#if false // repeat of GMatrixGrid.21.cs
    /// <summary>
    /// Itens do grafico de grade.
    /// </summary>
    [DataMember(Name = "Items")]
    private ObservableCollection<CellHelper> cellItems = new ObservableCollection<CellHelper>();
#endif
    
    #endregion
    #region Configuração
    
#if false // repeat of GMatrixGrid.21.cs
    /// <summary>
    /// DataContractSerializer runs neither constructors nor field initializers when it reads an
    /// object, so on a loaded grid these fields hold only what was stored, and a member missing
    /// from the stored data stays null.
    /// </summary>
    [DataMember(Name = "DataSource")]
    private Graphics.Objects.Properties.GPropEditTag dataSource = new Graphics.Objects.Properties.GPropEditTag();
    [DataMember(Name = "ColumnIndex")]
    private GExpr columnIndex = new GExpr();
    [DataMember(Name = "RowIndex")]
    private GExpr rowIndex = new GExpr();
    [DataMember(Name = "DepthIndex")]
    private GExpr depthIndex = new GExpr();
    [DataMember(Name = "SelectedValue")]
    private GExpr selectedValue = new GExpr();
    [DataMember(Name = "InputEnable")]
    private Graphics.Objects.Properties.GPropBool inputEnable = new Graphics.Objects.Properties.GPropBool();
    [DataMember(Name = "CellAutoSize")]
    private Graphics.Objects.Properties.GPropBool cellAutoSize = new Graphics.Objects.Properties.GPropBool();
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    [DataMember(Name = "ColumnHeaderBgd")]
    private Graphics.Objects.Properties.GPropBrush columnHeaderBgd = new Graphics.Objects.Properties.GPropBrush();
#endif
#if false // repeat of GMatrixGrid.21.cs
    [DataMember(Name = "ColumnHeaderFgd")]
    private Graphics.Objects.Properties.GPropBrush columnHeaderFgd = new Graphics.Objects.Properties.GPropBrush();
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    [DataMember(Name = "RowHeaderBgd")]
    private Graphics.Objects.Properties.GPropBrush rowHeaderBgd = new Graphics.Objects.Properties.GPropBrush();
    [DataMember(Name = "RowHeaderFgd")]
    private Graphics.Objects.Properties.GPropBrush rowHeaderFgd = new Graphics.Objects.Properties.GPropBrush();
#endif
#if false // repeat of GMatrixGrid.21.cs
    [DataMember(Name = "Background")]
    private Graphics.Objects.Properties.GPropBrush background = new Graphics.Objects.Properties.GPropBrush();
    [DataMember(Name = "Foreground")]
    private Graphics.Objects.Properties.GPropBrush foreground = new Graphics.Objects.Properties.GPropBrush();
    [DataMember(Name = "LineColor")]
    private Graphics.Objects.Properties.GPropBrush lineColor = new Graphics.Objects.Properties.GPropBrush();
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    [DataMember(Name = "AlternatedLineColor")]
    private Graphics.Objects.Properties.GPropBrush altLineColor = new Graphics.Objects.Properties.GPropBrush();
#endif
#if false // repeat of GMatrixGrid.21.cs
    [DataMember(Name = "SelectedLine")]
    private Graphics.Objects.Properties.GPropBrush selectedLine = new Graphics.Objects.Properties.GPropBrush();
    [DataMember(Name = "RowHeight")]
    private GPropEditDouble rowHeight = new GPropEditDouble();
    [DataMember(Name = "ColumnWidth")]
    private GPropEditDouble columnWidth = new GPropEditDouble();
    [DataMember(Name = "ShowGridLines")]
    private Graphics.Objects.Properties.GPropBool showGridLines = new Graphics.Objects.Properties.GPropBool();
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    [DataMember(Name = "GFont")]
    private Graphics.Objects.Properties.GFont gFont = new Graphics.Objects.Properties.GFont();
#endif
#if false // repeat of GMatrixGrid.21.cs
    [DataMember(Name = "NumberOfDecimals")]
    private Graphics.Objects.Properties.GNumberOfDecimals numberOfDecimals = new Graphics.Objects.Properties.GNumberOfDecimals
                                                                       {
                                                                           UseDefault = true
                                                                       };
#endif
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    [DataMember(Name = "Esign")]
    private Graphics.Objects.Properties.GEsignConfig esign = new Graphics.Objects.Properties.GEsignConfig();
#endif
#if false // repeat of GMatrixGrid.21.cs
    /// <summary>
    /// Not a DataMember, so it is never stored; _Brushes creates it on first access after
    /// construction or loading.
    /// </summary>
    private Graphics.Objects.Properties.GBrushes brushes;
#endif
    #endregion
    #region Valores Processados
    
    /// <summary>
    /// The fields in this region have no DataMember, so they are not saved with the screen and
    /// start as null or false after loading.
    /// </summary>
#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    private string tagNameCache;
    
    private Dictionary<CellKey, MatrixCells.CellInfo> cellTags;
#endif

#if false // repeat of GMatrixGrid.21.cs
    private Grid grid;
#endif

#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    private bool isLoading;
#endif

#if false // field of GMatrixGrid.21.cs under another name (GMatrixGrid.Fields.cs)
    private bool hasDynamicVector;
#endif
    
    #endregion
    #region Design-time

#if false // repeat of GMatrixGrid.21.cs
    [Browsable(false)]
    public int DgZIndex
    {
        get
        {
            return currentIndex;
        }
        set
        {
            int index;
            if (!int.TryParse(value.ToString(), out index))
            {
                return;
            }

            // Negative values are ignored, so -1 cannot be written back through this setter even
            // though the getter reports it when no cell is chosen.
            if (index < 0)
            {
                return;
            }

            // Names starting with '#' go through ResolveTagName before the size lookup; any other
            // name is looked up exactly as stored.
            string tagName = CurrentTagName.StartsWith('#') ? ResolveTagName(CurrentTagName, false) : CurrentTagName;
            // Only dimension 2 bounds the index: for a size of 4, values 0 to 3 select a cell, and
            // 4 or more are dropped without any change.
            int size = ResolveTagSize(tagName, 2);

            if (index < size)
            {
                SelectCurrentCell(value, true);
            }
        }
    }
    
    [Browsable(false)]
    public override string NamePrefix
    {
        get
        {
            return StringTable.MatrixGrid_NamePrefix;
        }
    }

    [Browsable(false)]
    public override IGraphicSecurity ParentSecurity
    {
        get
        {
            return base.ParentSecurity;
        }
        set
        {
            base.ParentSecurity = value;
        }
    }
#endif
    #endregion
    #region Construtor/Destrutor
    
#if false // repeat of GMatrixGrid.21.cs
    public GMatrixGrid()
    {
        // These names are set only here, so a grid read by the serializer keeps whatever names
        // were stored with it.
        dataSource.PropertyName = "Data Source";
        columnIndex.PropertyName = "Column Index";
        rowIndex.PropertyName = "Row Index";
        depthIndex.PropertyName = "Depth Index";
        selectedValue.PropertyName = "Selected Value";
        ConfigureTagDisplays();
        SetNotificationChange();
    }
#endif
    
    #endregion

    private int ResolveTagSize(string tagName, int dimension)
    {
        // While the viewer runs, sizes come from its tag manager; otherwise, as in the editor,
        // they come from the kernel tag manager.
        if (ViewerTagManager.IsRunning)
        {
            return ViewerTagManager.GetTagSize(tagName, dimension);
        }

        return Kernel.Tag.TagManager.GetTagSize(tagName, dimension);
    }

#if false // repeat of GMatrixGrid.21.cs
    [AttributeTooltip("PropertyGrid_Config_DataSource")]
    [AttributeCategory("Category_Configuration")]
    [OrderCategory(1)]
    [AttributeDisplayName("DisplayName_DataSource")]
    [AttributeDescription("Description_DataSource")]
    public Graphics.Objects.Properties.GPropEditTag DataSource
    {
        get
        {
            return dataSource;
        }
        set
        {
            dataSource = value;
        }
    }

    [AttributeCategory("Category_Configuration")]
    [OrderCategory(3)]
    [AttributeDisplayName("DisplayName_ColumnIndex")]
    [AttributeDescription("Description_ColumnIndex")]
    [AttributeTooltip("PropertyGrid_Config_ColumnIndex")]
    public GExpr ColumnIndex
    {
        get
        {
            return columnIndex;
        }
        set
        {
            columnIndex = value;
        }
    }

    [AttributeTooltip("PropertyGrid_Config_RowIndex")]
    [AttributeDescription("Description_RowIndex")]
    [AttributeDisplayName("DisplayName_RowIndex")]
    [AttributeCategory("Category_Configuration")]
    [OrderCategory(4)]
    public GExpr RowIndex
    {
        get
        {
            return rowIndex;
        }
        set
        {
            rowIndex = value;
        }
    }

    [AttributeDisplayName("DisplayName_DepthIndex")]
    [OrderCategory(5)]
    [AttributeTooltip("PropertyGrid_Config_DepthIndex")]
    [AttributeCategory("Category_Configuration")]
    [AttributeDescription("Description_DepthIndex")]
    public GExpr DepthIndex
    {
        get
        {
            return depthIndex;
        }
        set
        {
            depthIndex = value;
        }
    }

    [AttributeDescription("Description_SelectedValue")]
    [AttributeCategory("Category_Configuration")]
    [AttributeTooltip("PropertyGrid_Config_SelectedValue")]
    [AttributeDisplayName("DisplayName_SelectedValue")]
    [OrderCategory(6)]
    public GExpr SelectedValue
    {
        get
        {
            return selectedValue;
        }
        set
        {
            selectedValue = value;
        }
    }

    [AttributeDisplayName("DisplayName_LineColor")]
    [OrderAttribute(11)]
    [AttributeCategory("Category_Configuration")]
    [OrderCategory(CategoryIndex.Brushes)]
    [AttributeDescription("Description_MG_LineColor")]
    [AttributeTooltip("PropertyGrid_Brushes_LineColor")]
    [Browsable(false)]
    public Graphics.Objects.Properties.GPropBrush LineColor
    {
        get
        {
            return lineColor;
        }
        set
        {
            lineColor = value;
        }
    }

    [OrderCategory(CategoryIndex.Brushes)]
    [OrderAttribute(13)]
    [AttributeDescription("Description_HighlightListBoxItem")]
    [AttributeDisplayName("DisplayName_HighlightItem")]
    [AttributeCategory("Category_Configuration")]
    [AttributeTooltip("PropertyGrid_Brushes_SelectedLine")]
    [Browsable(false)]
    public Graphics.Objects.Properties.GPropBrush SelectedLine
    {
        get
        {
            return selectedLine;
        }
        set
        {
            selectedLine = value;
        }
    }

    [OrderAttribute(12)]
    [OrderCategory(CategoryIndex.Brushes)]
    [AttributeTooltip("PropertyGrid_Brushes_AlternatedLine")]
    [AttributeDescription("Description_MG_AlternatedLineColor")]
    [AttributeDisplayName("DisplayName_AlternatedLineColor")]
    [Browsable(false)]
    [AttributeCategory("Category_Configuration")]
    public Graphics.Objects.Properties.GPropBrush AltLineColor
    {
        get
        {
            return altLineColor;
        }
        set
        {
            altLineColor = value;
        }
    }

    [AttributeCategory("Category_Configuration")]
    [Browsable(false)]
    [OrderAttribute(6)]
    [AttributeDisplayName("DisplayName_Foreground")]
    [AttributeDescription("Description_Foreground")]
    [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
    [OrderCategory(CategoryIndex.Brushes)]
    public Graphics.Objects.Properties.GPropBrush Foreground
    {
        get
        {
            return foreground;
        }
        set
        {
            foreground = value;
        }
    }

    [OrderCategory(CategoryIndex.Brushes)]
    [OrderAttribute(5)]
    [AttributeCategory("Category_Configuration")]
    [AttributeTooltip("PropertyGrid_Brushes_Background")]
    [Browsable(false)]
    [AttributeDescription("Description_MG_Background")]
    [AttributeDisplayName("DisplayName_Background")]
    public Graphics.Objects.Properties.GPropBrush Background
    {
        get
        {
            return background;
        }
        set
        {
            background = value;
        }
    }

    [OrderCategory(CategoryIndex.Brushes)]
    [OrderAttribute(8)]
    [AttributeDisplayName("DisplayName_ColumnHeaderFgd")]
    [AttributeDescription("Description_ColumnHeaderFgd")]
    [AttributeTooltip("PropertyGrid_Brushes_ColumnHeaderForeground")]
    [AttributeCategory("Category_Configuration")]
    [Browsable(false)]
    public Graphics.Objects.Properties.GPropBrush ColumnHeaderFgd
    {
        get
        {
            return columnHeaderFgd;
        }
        set
        {
            columnHeaderFgd = value;
        }
    }

    [AttributeCategory("Category_Configuration")]
    [OrderCategory(CategoryIndex.Brushes)]
    [AttributeTooltip("PropertyGrid_Brushes_ColumnHeaderBackground")]
    [OrderAttribute(7)]
    [Browsable(false)]
    [AttributeDisplayName("DisplayName_ColumnHeaderBgd")]
    [AttributeDescription("Description_ColumnHeaderBgd")]
    public Graphics.Objects.Properties.GPropBrush ColumnHeaderBgd
    {
        get
        {
            return columnHeaderBgd;
        }
        set
        {
            columnHeaderBgd = value;
        }
    }

    [OrderCategory(CategoryIndex.Brushes)]
    [OrderAttribute(10)]
    [AttributeDisplayName("DisplayName_RowHeaderFgd")]
    [AttributeDescription("Description_RowHeaderFgd")]
    [AttributeTooltip("PropertyGrid_Brushes_RowHeaderForeground")]
    [Browsable(false)]
    [AttributeCategory("Category_Configuration")]
    public Graphics.Objects.Properties.GPropBrush RowHeaderFgd
    {
        get
        {
            return rowHeaderFgd;
        }
        set
        {
            rowHeaderFgd = value;
        }
    }

    [Browsable(false)]
    [AttributeCategory("Category_Configuration")]
    [OrderCategory(CategoryIndex.Brushes)]
    [OrderAttribute(9)]
    [AttributeDisplayName("DisplayName_RowHeaderBgd")]
    [AttributeDescription("Description_RowHeaderBgd")]
    [AttributeTooltip("PropertyGrid_Brushes_RowHeaderBackground")]
    public Graphics.Objects.Properties.GPropBrush RowHeaderBgd
    {
        get
        {
            return rowHeaderBgd;
        }
        set
        {
            rowHeaderBgd = value;
        }
    }

    [AttributeCategory("Category_Brushes")]
    [AttributeDisplayName("DisplayName_GBrushes")]
    [AttributeDescription("Description_GBrushes")]
    [OrderCategory(CategoryIndex.Esign)]
    [AttributeTooltip("PropertyGrid_Brushes")]
    public Graphics.Objects.Properties.GBrushes _Brushes
    {
        get
        {
            // After disposal null is returned instead of building a new GBrushes around a disposed
            // object.
            if (disposed)
            {
                return null;
            }

            if (brushes == null)
            {
                brushes = new GBrushes(this);
            }

            return brushes;
        }
    }
#endif
}
