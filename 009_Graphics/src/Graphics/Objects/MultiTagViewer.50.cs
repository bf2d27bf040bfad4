/*
 * Implements part of a graphical-editor object that shows tag values in a data grid. It holds a
 * custom update event, the fields persisted through data contracts, runtime grid and timer state,
 * and the properties shown in the property grid. Subscribers attach through
 * RegisterOnUpdateMVTDynamic, which first drops any earlier subscription of the same method.
 * OnUpdateMVTDynamic then calls them with this viewer's own tag name. Setting ParentSecurity
 * pushes the owning document and this object into every column's graphic object, so all column
 * objects share the viewer's context.
 */
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Adorners;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Containers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// Class to provide a Multi Tag Viewer on the graphical editor.
    /// </summary>
    [AttributeDisplayName("DisplayName_MultiTagViewer")]
    [DataContract(Name = "MultiTagViewer", Namespace = "Graphics.Objects")]
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Delegates and Events

        /// <summary>
        /// Backing delegate for UpdateMVTDynamicEvent. Checking it for null tells whether any
        /// subscriber is attached.
        /// </summary>
        private UpdateMVTDynamicHandler updateMvtDynamicHandler;

        /// <summary>
        /// The add and remove accessors write straight to the private field. Subscribing through
        /// the public event and reading the field therefore see the same list.
        /// </summary>
        public event UpdateMVTDynamicHandler UpdateMVTDynamicEvent
        {
            add { updateMvtDynamicHandler += value; }
            remove { updateMvtDynamicHandler -= value; }
        }
        // Tag dynamics
        public void OnUpdateMVTDynamic(ITypeString tag)
        {
            // The tag argument is never read: subscribers always receive GetTagName() of this
            // viewer. With no subscribers the call does nothing.
            if (updateMvtDynamicHandler != null)
                updateMvtDynamicHandler(GetTagName());
        }

        // Register MultiTagViewer dynamics
        public void RegisterOnUpdateMVTDynamic(UpdateMVTDynamicHandler handler)
        {
            // An earlier subscription of the same method is removed only when something is already
            // subscribed. Calling Register twice with one handler therefore leaves a single copy,
            // so the handler fires once per update instead of twice.
            if (updateMvtDynamicHandler != null)
                UnregisterOnUpdateMVTDynamic(handler);

            UpdateMVTDynamicEvent += handler;
        }

        // Unregister MultiTagViewer dynamics
        public void UnregisterOnUpdateMVTDynamic(UpdateMVTDynamicHandler handler)
        {
            if (updateMvtDynamicHandler != null)
            {
                // GetInvocationList returns a snapshot array, so changing the field inside the
                // loop does not disturb the iteration.
                Delegate[] delegates = updateMvtDynamicHandler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    // Entries are matched by method only, ignoring the target, and each match
                    // triggers one removal attempt. For example, if the same handler appears twice
                    // in the list, both entries match and two removals run, leaving none.
                    if (delegates[i].Method == handler.Method)
                    {
                        // The -= removes the last occurrence of a delegate equal to handler (same
                        // target and method). If no such occurrence is present, the list is left
                        // unchanged.
                        UpdateMVTDynamicEvent -= handler;
                    }
                }
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Fields without a DataMember attribute are not written by the data contract serializer.
        /// That serializer does not run constructors, so after a read these fields start at their
        /// default values (null, false or 0).
        /// </summary>
        private AdornedControl adornedControl;
        private DataGridFix dataGrid;
        private TagViewerRowList rows;
        private DynamicVector dynamicVector;
        private Dictionary<string, object> cellValues;
        private Dictionary<MultiTagViewerItem, string> columnHeaderCounts;
        private Dictionary<int, bool> colVisOnOpenValues;

        private bool isDynamicVector;
        private bool isEnabled;
        private bool isDirty;

        private string expressionText;

        private ITagProperty tagProperty;

        #endregion

        #region Timer variables

        private IEvent tagEvent;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread by default, not on the
        /// dispatcher thread stored in this object.
        /// </summary>
        private System.Timers.Timer refreshTimer;

        private Task refreshTask;

        private bool applyFontStyleToHeader;

        #endregion

        #region Event handler variables

        /// <summary>
        /// Keeping each handler in a field keeps the exact delegate instance available. A later -=
        /// or RemoveHandler only detaches a delegate equal to the one that was attached.
        /// </summary>
        private MouseButtonEventHandler mouseDownHandler;
        private MouseButtonEventHandler mouseUpHandler;
        private MouseButtonEventHandler mouseEnterHandler;
        private MouseButtonEventHandler checkBoxMouseDownHandler;
        private MouseButtonEventHandler checkBoxMouseUpHandler;
        private MouseButtonEventHandler checkBoxDoubleClickHandler;
        private MouseButtonEventHandler previewMouseDownHandler;
        private MouseButtonEventHandler mouseWheelHandler;
        private SelectionChangedEventHandler selectionChangedHandler;
        private MouseButtonEventHandler mouseLeftDownHandler;
        private MouseButtonEventHandler cellClickHandler;
        private MouseButtonEventHandler cellMouseDownHandler;
        private MouseButtonEventHandler doubleClickHandler;
        private KeyboardFocusChangedEventHandler focusChangedHandler;

        #endregion

        #region Properties Variables

        /// <summary>
        /// The Name values are the persisted element names and differ from some field names; for
        /// example, this list is stored as PropArray. Changing a Name stops previously saved data
        /// from mapping onto the field.
        /// </summary>
        [DataMember(Name = "PropArray")]
        private List<ITagProperty> tagProperties;

        [DataMember(Name = "LineStyle")]
        private GPropBrush lineStyle;

        [DataMember(Name = "AlternatedLineStyle")]
        private GPropBrush alternatedLineStyle;

        [DataMember(Name = "SelectedLineStyle")]
        private GPropBrush selectedLineStyle;

        [DataMember(Name = "Background")]
        private GPropBrush background;

        [DataMember(Name = "HeaderBackground")]
        private GPropBrush headerBackgroundBrush;

        [DataMember(Name = "HeaderForeground")]
        private GPropBrush headerForegroundBrush;

        [DataMember(Name = "BorderColor")]
        private GPropBrush borderColorBrush;

        [DataMember(Name = "SelectedGridIndex")]
        private GExpr selectedGridIndex;

        [DataMember(Name = "SelectedArrayIndex")]
        private GExpr selectedArrayIndex;

        /// <summary>
        /// The multi tag viewer configuration
        /// </summary>
        [DataMember(Name = "Config")]
        private GMultiTagViewer config;

        /// <summary>
        /// IsRequired = false is also the default for every other DataMember here. When an element
        /// is absent from stored data, reading does not fail and the field stays null.
        /// </summary>
        [DataMember(Name = "ShowGridLines", IsRequired = false)]
        private GPropBool showGridLines;

        [DataMember(Name = "ShowHeader")]
        private GPropBool showHeader;

        [DataMember(Name = "GFont")]
        private GFont font;

        /// <summary>
        /// A double property for row height
        /// </summary>
        [DataMember(Name = "RowHeight")]
        private GPropEditDoubleMinMax rowHeight;

        /// <summary>
        /// A double property for spacing between cells
        /// </summary>
        [DataMember(Name = "SpaceBetweenCells")]
        private GPropEditDouble spaceBetweenCells;

        /// <summary>
        /// Private GNumberOfDecimals property to maintain the control representations
        /// </summary>
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;

        /// <summary>
        /// The esign configuration
        /// </summary>
        [DataMember(Name = "Esign")]
        private GEsignConfig esignConfig;

        #endregion

        #region Variables

        private GBrushes brushes;
        private int currentIndex;
        private Dispatcher dispatcher;
        private int columnCount;

        private bool countApplied;
        private bool isFiltered;

        private Dictionary<TagKey, ITagProperty> tagPropertyMap;

        private double minWidth;

        private double maxWidth;

        private Dictionary<int, KeyValuePair<ITypeString, int[]>> tagPaths;
        private Dictionary<GItemComboBox, string> comboBoxTexts;
        private bool isEditing;
        private bool focusSelectPending;
        private bool hasPendingChanges;

        private Dictionary<string, List<IEvent>> eventHandlersByName;
        private bool isDisposed;

        /// <summary>
        /// Static, so this is one slot shared by every MultiTagViewer in the process rather than a
        /// per-object value.
        /// </summary>
        private static MultiTagViewer instance;
        #endregion

        #region AbstractObjectWithItems implementations

        /// <summary>
        ///     Gets the prefix name for the current object.
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix { get { return StringTable.MultiTagViewer_NamePrefix; } }

        /// <summary>
        /// ParentSecurity property setter override, does just as the original function intends to, but this function also
        /// passes the document and this object to each of the GraphicalObject inside of the mtv viewer fields.
        /// </summary>
        [Browsable(false)]
        public override ConfigSuite.Security.IGraphicSecurity ParentSecurity
        {
            get { return base.ParentSecurity; }
            set
            {
                // The base setter runs before the loop, so the column objects are wired after the
                // viewer's own security value has changed.
                base.ParentSecurity = value;
                // Reads config directly, so config must be set before ParentSecurity is assigned.
                // Columns whose GraphicObject is null are skipped.
                foreach (MultiTagViewerItem obj in config.ColumnsFields)
                {
                    if (obj.GraphicObject != null)
                    {
                        // Each column object gets the viewer's document and has the viewer as its
                        // parent, so every column object points back to this viewer.
                        obj.GraphicObject.ParentDocument = ParentDocument;
                        obj.GraphicObject.ParentObject = this;
                    }
                }
            }
        }

        #endregion

        #region Properties

        #region Cell Editor

        /// <summary>
        /// The spacing between cells
        /// </summary>
        [AttributeTooltip("PropertyGrid_Config_CellsSpacing")]
        [AttributeDescription("Description_SpaceBetweenCells")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(4)]
        [AttributeDisplayName("DisplayName_SpaceBetweenCells")]
        public GPropEditDouble SpaceBetweenCells
        {
            get { return spaceBetweenCells; }
            set
            {
                // Assigning a value equal under == returns early, so a no-op assignment fires no
                // SetChanged notification.
                if (spaceBetweenCells == value)
                    return;

                spaceBetweenCells = value;
                SetChanged("SpaceBetweenCells");
            }
        }

        /// <summary>
        /// A double property for row height
        /// </summary>
        [AttributeDisplayName("DisplayName_RowHeight")]
        [AttributeDescription("Description_RowHeight")]
        [AttributeTooltip("PropertyGrid_Config_RowHeight")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(4)]
        public GPropEditDoubleMinMax RowHeight
        {
            get { return rowHeight; }
            set
            {
                // Same early-return rule as SpaceBetweenCells. Only a different value reaches
                // SetChanged with the name RowHeight.
                if (rowHeight == value)
                    return;

                rowHeight = value;
                SetChanged("RowHeight");
            }
        }

        #endregion

        #region ParameterConfiguration

        /// <summary>
        /// The font configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [Order(6)]
        [AttributeDescription("Description_Font")]
        [AttributeDisplayName("DisplayName_Font")]
        [OrderCategory(2)]
        public GFont Font
        {
            get { return font; }
            set
            {
                // Unlike the neighbouring setters there is no equality check, so every assignment,
                // even of the same object, calls SetChanged("Font").
                font = value;
                SetChanged("Font");
            }
        }

        /// <summary>
        /// Multi tag viewer configuration
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_GMTVConfig")]
        [AttributeDisplayName("DisplayName_GMTVConfig")]
        [OrderCategory(1)]
        [AttributeTooltip("PropertyGrid_Config_MTVConfig")]
        public GMultiTagViewer Config
        {
            get { return config; }
            set
            {
                // The setter only swaps the reference. It raises no SetChanged and does not
                // re-wire the column objects' ParentDocument or ParentObject; that happens only
                // when ParentSecurity is set.
                if (config == value)
                    return;

                config = value;
            }
        }

        #endregion

        #region ColorsConfiguration

        /// <summary>
        /// Row line brush
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [Order(3)]
        [AttributeDescription("Description_rowColor")]
        [AttributeDisplayName("DisplayName_rowColor")]
        [OrderCategory(CategoryIndex.COLOR)]
        [AttributeTooltip("PropertyGrid_Brushes_LineColor")]
        [Browsable(false)]
        public GPropBrush LineStyle
        {
            get { return lineStyle; }
            set
            {
                // The colour properties carry category and order attributes but are hidden from
                // the property grid by Browsable(false). Their setters store the brush without
                // calling SetChanged.
                if (lineStyle == value)
                    return;

                lineStyle = value;
            }
        }

        /// <summary>
        /// Alternated row line brush
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [Order(4)]
        [AttributeDescription("Description_AlternatedrowColor")]
        [AttributeDisplayName("DisplayName_AlternatedrowColor")]
        [OrderCategory(CategoryIndex.COLOR)]
        [AttributeTooltip("PropertyGrid_Brushes_AlternatedLine")]
        [Browsable(false)]
        public GPropBrush AlternatedLineStyle
        {
            get { return alternatedLineStyle; }
            set
            {
                // Follows the LineStyle pattern: an equal value returns early, and a new one is
                // stored without a change notification.
                if (alternatedLineStyle == value)
                    return;

                alternatedLineStyle = value;
            }
        }

        /// <summary>
        /// Selected row line brush
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [Order(5)]
        [AttributeDescription("Description_SelectedrowColor")]
        [AttributeDisplayName("DisplayName_SelectedrowColor")]
        [OrderCategory(CategoryIndex.COLOR)]
        [AttributeTooltip("PropertyGrid_Brushes_SelectedLine")]
        [Browsable(false)]
        public GPropBrush SelectedLineStyle
        {
            get { return selectedLineStyle; }
            set
            {
                // Same pattern as the other row brushes; the value is persisted under the
                // SelectedLineStyle element name.
                if (selectedLineStyle == value)
                    return;

                selectedLineStyle = value;
            }
        }

        /// <summary>
        /// DataGrid Background Brush
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [Order(0)]
        [AttributeDescription("Description_Background")]
        [AttributeDisplayName("DisplayName_Background")]
        [OrderCategory(CategoryIndex.COLOR)]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set
            {
                // Background follows the same rule: it is hidden from the grid, and a different
                // brush is stored with no SetChanged call.
                if (background == value)
                    return;

                background = value;
            }
        }

        #endregion
        #endregion
    }
}
