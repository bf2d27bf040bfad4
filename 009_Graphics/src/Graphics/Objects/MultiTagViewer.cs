using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Containers;
using Graphics.Objects.Adorners;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
#if false // repeat of MultiTagViewer.50.cs
    [AttributeDisplayName("DisplayName_MultiTagViewer"), DataContract(Name = "MultiTagViewer", Namespace = "Graphics.Objects")]
#endif
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Config Param
        private UpdateMVTDynamicHandler updateHandler;
        private AdornedControl adorner;
#if false // repeat of MultiTagViewer.50.cs
        private DataGridFix dataGrid;
        private TagViewerRowList rows;
#endif
        private DynamicVector dynamicTags;
        private Dictionary<string, object> filterProperties;
        private Dictionary<MultiTagViewerItem, string> columnIndexByItem;
        private Dictionary<int, bool> columnVisibilityOnOpen;
#if false // repeat of MultiTagViewer.50.cs
        private bool isDynamicVector;
#endif
        private bool isDefaultState;
        private bool isLegacyMode;
        private string dynamicVectorName;
#if false // repeat of MultiTagViewer.50.cs
        private ITagProperty tagProperty;
        private IEvent tagEvent;
        private System.Timers.Timer refreshTimer;
#endif
        private Task pollingTask;
        private bool fontStyleFlag;
#if false // repeat of MultiTagViewer.50.cs
        private MouseButtonEventHandler mouseDownHandler;
        private MouseButtonEventHandler mouseUpHandler;
#endif
        private MouseButtonEventHandler mouseDoubleClickHandler;
        private MouseButtonEventHandler cellLeftButtonDownHandler;
        private MouseButtonEventHandler cellLeftButtonUpHandler;
        private MouseButtonEventHandler cellDoubleClickHandler;
#if false // repeat of MultiTagViewer.50.cs
        private MouseButtonEventHandler cellMouseDownHandler;
        private MouseButtonEventHandler cellClickHandler;
        private SelectionChangedEventHandler selectionChangedHandler;
#endif
        private MouseButtonEventHandler previewLeftDownHandler;
#if false // repeat of MultiTagViewer.50.cs
        private MouseButtonEventHandler doubleClickHandler;
#endif
        private MouseButtonEventHandler contextMenuHandler;
#if false // repeat of MultiTagViewer.50.cs
        private MouseButtonEventHandler previewMouseDownHandler;
        private KeyboardFocusChangedEventHandler focusChangedHandler;
        // Design parameters
        [DataMember(Name = "PropArray")] private List<ITagProperty> tagProperties = null;
        /// <summary>
        /// These DataMember names are what saved screens contain. The field names can change
        /// freely, but renaming a Name breaks loading of existing files.
        /// </summary>
        [DataMember(Name = "LineStyle")] private GPropBrush lineStyle = null;
        [DataMember(Name = "AlternatedLineStyle")] private GPropBrush alternatedLineStyle = null;
        [DataMember(Name = "SelectedLineStyle")] private GPropBrush selectedLineStyle = null;
        [DataMember(Name = "Background")] private GPropBrush background = null;
#endif
#if false // repeat of MultiTagViewer.50.cs: refs over the .50 fields, MultiTagViewer.Joins.cs
        [DataMember(Name = "HeaderBackground")] private GPropBrush headerBackground = null;
        [DataMember(Name = "HeaderForeground")] private GPropBrush headerForeground = null;
        [DataMember(Name = "BorderColor")] private GPropBrush borderColor = null;
#endif
#if false // repeat of MultiTagViewer.50.cs
        [DataMember(Name = "SelectedGridIndex")] private GExpr selectedGridIndex;
        [DataMember(Name = "SelectedArrayIndex")] private GExpr selectedArrayIndex;
        [DataMember(Name = "Config")] private GMultiTagViewer config = null;
        [DataMember(Name = "ShowGridLines", IsRequired = false)] private GPropBool showGridLines = null;
        [DataMember(Name = "ShowHeader")] private GPropBool showHeader = null;
        [DataMember(Name = "GFont")] private GFont font = null;
        [DataMember(Name = "RowHeight")] private GPropEditDoubleMinMax rowHeight = null;
        [DataMember(Name = "SpaceBetweenCells")] private GPropEditDouble spaceBetweenCells = null;
        [DataMember(Name = "NumberOfDecimals")] private GNumberOfDecimals numberOfDecimals = null;
#endif
#if false // repeat of MultiTagViewer.50.cs: esign is a ref over esignConfig, MultiTagViewer.Joins.cs
        [DataMember(Name = "Esign")] private GEsignConfig esign = null;
#endif
        private GBrushes brushCollection = new();
#if false // repeat of MultiTagViewer.50.cs
        private int currentIndex;
        private Dispatcher dispatcher;
#endif
        private int lastSelectedGridIndex;
        private bool isUpdating;
        private bool isBound;
        private Dictionary<TagKey, ITagProperty> tagKeyProperties;
        private double cellWidth;
        private double cellHeight;
        private Dictionary<int, KeyValuePair<ITypeString, int[]>> arrayTypes;
        private Dictionary<GItemComboBox, string> comboBoxLabels;
        private bool isRendered;
        private bool isFocusHandled;
        private bool columnsDirty;
        private Dictionary<string, List<IEvent>> eventSubscriptions;
        private bool isFrozen;
#if false // repeat of MultiTagViewer.50.cs
        private static MultiTagViewer instance;

        /// <summary>
        /// The add and remove accessors update the handler field without a lock. Each pass builds a
        /// new delegate from the last value seen, and the compare-exchange stores it only if the
        /// field still holds that value. If another thread changed the field in between, the loop
        /// retries with the newer value, so no concurrent subscription is lost.
        /// </summary>
        public event UpdateMVTDynamicHandler UpdateMVTDynamicEvent
        {
            add
            {
                UpdateMVTDynamicHandler current = updateHandler;
                UpdateMVTDynamicHandler expected;
                do
                {
                    expected = current;
                    // Delegate.Combine with a null first argument returns value itself, so the
                    // first subscriber needs no special case.
                    UpdateMVTDynamicHandler combined = (UpdateMVTDynamicHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref updateHandler, combined, expected);
                }
                while (!ReferenceEquals(current, expected));
            }
            remove
            {
                UpdateMVTDynamicHandler current = updateHandler;
                UpdateMVTDynamicHandler expected;
                do
                {
                    expected = current;
                    // Delegate.Remove returns null once the last entry is gone, which makes the
                    // null checks elsewhere treat the event as having no subscribers.
                    UpdateMVTDynamicHandler reduced = (UpdateMVTDynamicHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref updateHandler, reduced, expected);
                }
                while (!ReferenceEquals(current, expected));
            }
        }

        /// <summary>
        /// Subscribers always receive the vector name from GetVectorName(); the tag argument is not
        /// passed on.
        /// </summary>
        public void OnUpdateMVTDynamic(ITypeString tag)
        {
            if (updateHandler != null)
            {
                updateHandler(GetVectorName());
            }
        }

        /// <summary>
        /// This re-subscribes: any earlier registration of the same handler is dropped first, so it
        /// ends up in the invocation list once.
        /// </summary>
        public void RegisterOnUpdateMVTDynamic(UpdateMVTDynamicHandler handler)
        {
            if (updateHandler == null)
            {
                UpdateMVTDynamicEvent += handler;
            }
            else
            {
                UnregisterOnUpdateMVTDynamic(handler);
                UpdateMVTDynamicEvent += handler;
            }
        }

        /// <summary>
        /// The scan matches on Method only, but the removal uses Delegate.Remove on the whole
        /// handler. An entry with the same method and a different target is counted, and the
        /// removal then leaves the list unchanged. One removal is attempted for each matching
        /// entry, so a handler that was added several times is removed that many times.
        /// </summary>
        public void UnregisterOnUpdateMVTDynamic(UpdateMVTDynamicHandler handler)
        {
            Delegate[] delegates;

            // With no subscribers there is no invocation list to read.
            if (updateHandler == null)
                return;

            delegates = updateHandler.GetInvocationList();

            for (int i = 0; i < delegates.Length; i++)
            {
                if (delegates[i].Method == handler.Method)
                {
                    UpdateMVTDynamicEvent -= handler;
                }
            }
        }
#endif
        #endregion

        #region MultiTagViewer-specific properties

#if false // repeat of MultiTagViewer.50.cs
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.MultiTagViewer_NamePrefix; }
        }

        [Browsable(false)]
        public override IGraphicSecurity ParentSecurity
        {
            get { return base.ParentSecurity; }
            // The base security is set first. Then each column's graphic object is attached to
            // this viewer and its document. config must be non-null here, and columns without a
            // graphic object are skipped.
            set
            {
                base.ParentSecurity = value;

                foreach (var item in config.ColumnsFields)
                {
                    if (item.GraphicObject != null)
                    {
                        item.GraphicObject.ParentDocument = ParentDocument;
                        item.GraphicObject.ParentObject = this;
                    }
                }
            }
        }

        [AttributeDisplayName("DisplayName_SpaceBetweenCells"), AttributeTooltip("PropertyGrid_Config_CellsSpacing"),
            AttributeDescription("Description_SpaceBetweenCells"), AttributeCategory("Category_Configuration"), OrderCategory(4)]
        public GPropEditDouble SpaceBetweenCells
        {
            get
            {
                return spaceBetweenCells;
            }
            set
            {
                // Assigning the same instance again returns early, so no change notification is
                // raised.
                if (spaceBetweenCells == value)
                    return;
                spaceBetweenCells = value;
                SetChanged("SpaceBetweenCells");
            }
        }

        [AttributeDisplayName("DisplayName_RowHeight"), AttributeTooltip("PropertyGrid_Config_RowHeight"),
            AttributeDescription("Description_RowHeight"), AttributeCategory("Category_Configuration"), OrderCategory(4)]
        public GPropEditDoubleMinMax RowHeight
        {
            get
            {
                return rowHeight;
            }
            set
            {
                // Assigning the same instance again returns early, so no change notification is
                // raised.
                if (rowHeight == value)
                    return;
                rowHeight = value;
                SetChanged("RowHeight");
            }
        }
#endif
        #endregion
#if false // repeat of MultiTagViewer.50.cs
        [AttributeDisplayName("DisplayName_Font"), AttributeDescription("Description_Font"), AttributeCategory("Category_Configuration"), OrderCategory(2), OrderAttribute(6)]
        public GFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // Unlike SpaceBetweenCells and RowHeight, this raises SetChanged even when the
                // same font is assigned again.
                font = value;
                this.SetChanged("Font");
            }
        }

        [AttributeDisplayName("DisplayName_GMTVConfig"), AttributeTooltip("PropertyGrid_Config_MTVConfig"),
            AttributeDescription("Description_GMTVConfig"), AttributeCategory("Category_Configuration"), OrderCategory(1)]
        public GMultiTagViewer Config
        {
            get { return config; }
            // Assigning a new configuration raises no change notification, and the column parents
            // are not re-attached until ParentSecurity is set again.
            set { config = value; }
        }
#endif

        #region Brushes
#if false // repeat of MultiTagViewer.50.cs
        /// <summary>
        /// This and the other brush properties are hidden from the property grid with
        /// Browsable(false). Their setters raise no change notification.
        /// </summary>
        [AttributeDisplayName("DisplayName_rowColor"),
            AttributeTooltip("PropertyGrid_Brushes_LineColor"), AttributeDescription("Description_rowColor"),
            AttributeCategory("Category_Configuration"), OrderCategory(CategoryIndex.Brushes),
            OrderAttribute(3), Browsable(false)]
        public GPropBrush LineStyle
        {
            get { return lineStyle; }
            set { lineStyle = value; }
        }

        [AttributeDisplayName("DisplayName_SelectedrowColor"),
            AttributeTooltip("PropertyGrid_Brushes_SelectedLine"), AttributeDescription("Description_SelectedrowColor"),
            AttributeCategory("Category_Configuration"), OrderCategory(CategoryIndex.Brushes),
            OrderAttribute(5), Browsable(false)]
        public GPropBrush SelectedLineStyle
        {
            get { return selectedLineStyle; }
            set { selectedLineStyle = value; }
        }

        [AttributeDisplayName("DisplayName_AlternatedrowColor"),
            AttributeTooltip("PropertyGrid_Brushes_AlternatedLine"), AttributeDescription("Description_AlternatedrowColor"),
            AttributeCategory("Category_Configuration"), OrderCategory(CategoryIndex.Brushes),
            OrderAttribute(4), Browsable(false)]
        public GPropBrush AlternatedLineStyle
        {
            get { return alternatedLineStyle; }
            set { alternatedLineStyle = value; }
        }

        [AttributeDisplayName("DisplayName_Background"),
            AttributeTooltip("PropertyGrid_Brushes_Background"), AttributeDescription("Description_Background"),
            AttributeCategory("Category_Configuration"), OrderCategory(CategoryIndex.Brushes), OrderAttribute(0),
            Browsable(false)]
        public GPropBrush Background
        {
            get { return background; }
            set { background = value; }
        }
#endif
        #endregion
    }
}
