using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Editors;
using Graphics.Controls;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Messages;
using WPFHelpers.Controls;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Graphics
{
    /// <summary>
    /// The state of the screen designer that its pieces share and no piece declares: the parts of
    /// the surface built by InitializeComponent (GView.Build.cs), the selection, the undo history over the
    /// screen's objects and the flags of the mouse gestures, typed after their use in the pieces.
    /// </summary>
    public partial class GView
    {
        #region The surface (InitializeComponent)

        /// <summary>The view itself under its markup name: the keyboard handler is attached to it.</summary>
        internal GView GView1;
        /// <summary>Canvas row, bar row and script row (RowCanvas, 1, RowScript).</summary>
        internal Grid presentation;
        internal ScrollViewer scroll;
        /// <summary>The scroll's content: grows around topCanvas as objects leave it (DynamicCanvas).</summary>
        internal DynamicCanvas offsetPanel;
        /// <summary>The canvas's grid of dots, first child of topCanvas while the grid is shown.</summary>
        internal Grid grid;
        internal Border borderZoom;
        internal ZoomControler ZoomControler;
        internal ComboView oComboView;
        internal ToggleButton PanMode;
        internal Button CollapseGridButton;
        internal Button designButton;
        internal Button scriptButton;
        internal Button splitButton;
        /// <summary>The mark shown where a pan started.</summary>
        internal FrameworkElement panMarker;
        private Cursor rotateCursor;
        private RotateTransform m_oRotateTransform;
        private Button m_SelectedButton;
        /// <summary>Watch the scroll's computed bar visibility (PanMode is offered only with a bar).</summary>
        private DependencyPropertyDescriptor VerticalScrollBarVisibility;
        private DependencyPropertyDescriptor HorizontalScrollBarVisibility;

        private static readonly Brush k_ButtonSelectedBackground = SystemColors.HighlightBrush;
        private static readonly Brush k_ButtonSelectedForeground = SystemColors.HighlightTextBrush;
        private static readonly Brush k_ButtonUnselectedBackground = SystemColors.ControlBrush;
        private static readonly Brush k_ButtonUnselectedForeground = SystemColors.ControlTextBrush;

        #endregion

        #region Document, objects and selection

        private GDocument _document;
        /// <summary>The screen's window object (its OnOpen/OnWhile/OnClose scripts).</summary>
        internal GViewElement m_oViewElement;
        /// <summary>
        /// The subject of the undo history: the document, its property containers and the screen's
        /// objects; the mementos find their object by its index here.
        /// </summary>
        private List<object> m_oGraphicsArray;
        private GraphicsUndoRedoHistory<List<object>> m_oUndoRedoHistory;
        private GOCreateTool m_oGOCreateTool;
        private List<IGraphicObject> m_oSelectedObjects;
        /// <summary>The properties the selected objects share, shown when more than one is selected.</summary>
        private GViewSelectedItems m_oCommonProperties;
        /// <summary>The tree of the screen's objects shown by oComboView.</summary>
        private ObservableCollection<GraphicItem> m_oGraphicObjects;
        private GraphicsDocProperty _oGraphicsDocProperty;
        private UserObjectDocProperty _oUserObjectDocProperty;
        /// <summary>Selected from outside the view (the script view, the object tree) before a click.</summary>
        private IGraphicObject m_oOutsideSelectedObject;
        private IGraphicObject m_oSelectedOnMouseDown;
        private FrameworkElement _lastReferencedObject;
        private GraphicEditorReference m_graphicReference;
        private GraphicEditorReference m_LateHighlightGraphics;
        /// <summary>The script interfaces whose members the code completion offers.</summary>
        private List<Type> ObjectsType = new List<Type>()
        {
            typeof(IAbstractGObject), typeof(IAbstractGObjectRotatable), typeof(IBitmap), typeof(IButton), typeof(IChart),
            typeof(ICheckBox), typeof(IComboBox), typeof(IEllipse), typeof(IGAlarmViewer), typeof(IGroupbox), typeof(IGrouping),
            typeof(IGroupScreen), typeof(IGTrend), typeof(IGWindow), typeof(ILabel), typeof(ILine), typeof(IMatrixGrid), typeof(IMenu),
            typeof(IMultitagViewer), typeof(INetControl), typeof(IPolygon), typeof(IPolyLine), typeof(IRadioButton), typeof(IRectangle),
            typeof(IScatterGraph), typeof(ISymbol), typeof(ITab), typeof(ITextBox), typeof(IUserObject), typeof(IGDataGrid),
            typeof(IGDashboard), typeof(ISlider), typeof(IBrowser), typeof(IVideoPlayer), typeof(IListBox), typeof(IDateTimePicker),
            typeof(IGridChart)
        };

        #endregion

        #region Mouse gestures

        private bool disposed;
        private bool m_bIsLoading;
        private bool m_bHasInitializedView;
        private bool? hasLoaded;
        private bool m_bMoving;
        private bool m_bSizing;
        private bool m_bRotating;
        private bool m_bSelecting;
        private bool m_bDuplicating;
        private bool m_bPanning;
        private bool m_bPrePan;
        private bool panModeMouse;
        private bool m_bMouseCapturing;
        private bool m_bAutomaticResizing;
        private bool m_bNotFirstClick;
        private bool isMouseOutOfLimit;
        private bool isMovingUndraggable;
        private bool isSelectionComboView;
        private bool isPastingByKeyboard;
        private bool resizingByMouse;
        private bool mouseMoving;
        private bool byArrows;
        private bool changeFocusToCB;
        private bool _swapped;
        private int _rowCanvas;
        private int _rowScript;
        private int mouseRelativeTo;
        private int _clickedMarker = -1;
        private double vOffset;
        private double hOffset;
        private double m_dLastOffsetX;
        private double m_dLastOffsetY;
        private Point startmovepoint;
        private Point endmovepoint;
        private Point panMarkerPosition;
        private Point mouseOffset;
        private Point DownHitPoint;
        private FrameworkElement FrameworkDownUp;
        private Point? lastReference;
        private string lastAction;
        private Rectangle m_oRectangleSelection;
        private List<GSize> m_oOriginalSize = new List<GSize>();
        private List<GLocation> m_oOriginalLocation = new List<GLocation>();
        private GPosition m_oOriginalPointPosition;
        private Dictionary<IGraphicObject, Point> _mouseInitialPoint = new Dictionary<IGraphicObject, Point>();
        /// <summary>The edges of the view an object was dragged past (automatic scroll).</summary>
        private Dictionary<ViewEdge, bool> edges = new Dictionary<ViewEdge, bool>()
        {
            { ViewEdge.Left, false }, { ViewEdge.Top, false }, { ViewEdge.Right, false }, { ViewEdge.Bottom, false }
        };
        /// <summary>Repeats the drawing step while the mouse is held past an edge (OnMouseWhile).</summary>
        private System.Threading.Timer whileTimer;
        private OnMouseWhile MouseWhile;
        /// <summary>Delays the undo step of a script edit until the typing pauses.</summary>
        private System.Threading.Timer Clock;
        private ContentControl oUpdateDataControl;

        #endregion

        #region Script edits

        private string m_sCodeName;
        private string m_sPreviousText;

        #endregion

        #region Saving as HTML

        private static CancellationTokenSource tokenSource;
        private static CancellationToken token;
        private static bool isSavingHTMLDoc;
        private static event StartSaveHTMLDocsHandler StartSaveHTMLDocsEvent;
        private static event UpdateSaveHTMLDocsHandler UpdateSaveHTMLDocsEvent;

        #endregion

        #region Handlers

        private EventHandler loadedHandler;
        private EventHandler savedHandler;
        private MouseButtonEventHandler selectionHandler;
        private MouseButtonEventHandler changeViewHandler;
        private PropertyChangedEventHandler propertyChangedHandler;
        private SelectDocPropertiesHandler selectDocHandler;
        /// <summary>Asked before a click on the canvas: true when the screen logic has errors to show first.</summary>
        private LogicObjectsHasErrorHandler logicObjectsErrorHandler;
        private static ClearReferenceEventHandler clearReferenceHandler;
        private static UpdateImagesFolderHandler updateImagesFolderHandler;

        /// <summary>
        /// The selection handed to the property grid: the pieces name the Selected event's handler list
        /// also propertiesChangedHandler.
        /// </summary>
        private MouseButtonEventHandler propertiesChangedHandler => selectionHandler;

        /// <summary>
        /// The document's own properties shown again (SelectDocPropertiesEvent), under the name some pieces
        /// use.
        /// </summary>
        private SelectDocPropertiesHandler propertiesRefreshHandler => selectDocHandler;

        /// <summary>
        /// Raised once an object is placed or its drawing is cancelled: the studio unchecks the ribbon's
        /// drawing tool.
        /// </summary>
        public static event UnCheckRibbon UnCheckRibbonEvent;

        /// <summary>The UnCheckRibbonEvent's handlers, under the two names the pieces use.</summary>
        private static UnCheckRibbon activeRibbon => UnCheckRibbonEvent;
        private static UnCheckRibbon ribbonRefresher => UnCheckRibbonEvent;

        #endregion
    }
}
