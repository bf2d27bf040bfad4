/*
 * Defines a list box graphic object whose design-time settings (item list, selection expressions,
 * selection script, brushes, corner radius, decimals and e-sign options) are data-contract fields
 * and survive serialization. The fields that hold runtime WPF controls, subscriptions and caches
 * are not data members, so they are never written out. The constructor fills every setting with a
 * default value. CreateComponent then builds the visual tree once and reuses it: a Grid holding a
 * ListBox and a Label. Each call reapplies the brushes and hands off to UpdateListBoxStyle, which
 * rebuilds the list's styles. The Foreground, Background and HighlightItem setters wrap each
 * assignment in SetChanging and SetChanged notifications.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AttributeCategory = ConfigSuite.AttributeHelper.AttributeCategory;

namespace Graphics.Objects
{
    [DataContract(Name = "GListBox", Namespace = "Graphics.Objects")]
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Private variables
        /// <summary>
        /// Stored under the contract name "ItemsList". The constructor sets its expression to an
        /// empty string and its ParentType to "ListBox".
        /// </summary>
        [DataMember(Name = "ItemsList")]
        private GItemList _gtItems;
        [DataMember(Name = "LBItems")]
        private List<GText> _items;
        [DataMember(Name = "SelectionChanged")]
        private GLogic _selectionChanged;
        [DataMember(Name = "SelectedIndex")]
        private GExpr m_exprSelectedIndex;
        [DataMember(Name = "SelectedText")]
        private GExpr m_exprSelectedText;
        [DataMember(Name = "CornerRadius")]
        private GCornerRadius _cornerRadius;
        [DataMember(Name = "Foreground", IsRequired = false)]
        private GPropBrush _foreground;
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush _background;
        [DataMember(Name = "HighlightItem", IsRequired = false)]
        private GPropBrush _highlightItem;
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals _numberOfDecimals;
        [DataMember(Name = "Esign")]
        private GEsignConfig _esign;

        /// <summary>
        /// The Grid, ListBox and Label are held as plain objects and cast at each use.
        /// CreateComponent creates all three together, so if m_oGrid is set, the other two are set
        /// as well.
        /// </summary>
        private object m_oGrid;
        private object m_oListBox;
        private object m_oLabel;
        /// <summary>
        /// Stays null until _Brushes is first read. It is then filled once and reused.
        /// </summary>
        private object _oBrushes;

        private List<GListBoxTagItem> m_lSubscribedItems;
        private List<GListBoxTag> m_lSubscribedTags;

        private Dictionary<GListBoxRuntimeItem, ITagProperty> m_dpDynamicSize;
        private Dictionary<GListBoxRuntimeItem, IEvent> m_deDynamicEvents;
        private Dictionary<GListBoxRuntimeItem, bool> _runtimeItems;
        private List<GListBoxRuntimeItem> _removedRuntimeItems;
        private List<object> _removedItems;
        private Dictionary<ListBoxItem, string> _itemTextDictionary;
        private Dictionary<string, Action> m_dActionToExecuteAfterLoad;
        /// <summary>
        /// Starts at -1 in the constructor.
        /// </summary>
        private int _runtimeItemsInitialIndex;
        private bool checkEsignOnChanged;
        /// <summary>
        /// Combined with the object's name to key the selection-changed logic. For example, an
        /// object named "List1" gets the key "List1_SelectionChanged".
        /// </summary>
        internal const string SelectionChangedSuffix = "SelectionChanged";
        private const string PROCESS_SELECTED_INDEX = "ProcessSelectedIndexChanged";
        private const string PROCESS_SELECTED_TEXT = "ProcessSelectedTextChanged";
        public bool OnOpenUpdated;
        private bool hasChangedItems;
        private bool hasChanhedItemsFromScript;
        private bool _resetingCache;
        private bool m_bIsDynamicTag;
        private List<string> listDynOpt;

        #endregion variables

        #region Public properties

        [Browsable(false)]
        public override string NamePrefix => StringTable.GListBox_NamePrefix;

        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        public GPropBrush Foreground
        {
            get => _foreground;
            // Raises the changing and changed notifications on every assignment, even when the new
            // brush equals the old one. HighlightItem is different because it compares first.
            set
            {
                SetChanging("ListForeground");
                _foreground = value;
                SetChanged("Foreground");
            }
        }

        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        public GPropBrush Background
        {
            get => _background;
            set
            {
                SetChanging("ListBackground");
                _background = value;
                SetChanged("Background");
            }
        }

        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Style)]
        public GBrushes _Brushes
        {
            // Returns null once the object is disposed. Otherwise it creates a GBrushes bound to
            // this object on the first read and returns that same instance on every later read.
            get
            {
                if (disposed)
                    return null;
                if (_oBrushes == null)
                {
                    _oBrushes = new GBrushes(this);
                }
                return (GBrushes)_oBrushes;
            }
        }

        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Script)]
        public GEsignConfig Esign
        {
            get => _esign;
            set => _esign = value;
        }

        [Browsable(false)]
        public List<GText> LBItems
        {
            get => _items;
        }

        [OrderCategory(CategoryIndex.GExpressions)]
        [AttributeDisplayName("DisplayName_SelectedIndex")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedIndex")]
        [AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
        public GExpr SelectedIndex
        {
            get { return m_exprSelectedIndex; }
            set { m_exprSelectedIndex = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_SelectedText")]
        [AttributeDisplayName("DisplayName_SelectedText")]
        [AttributeTooltip("PropertyGrid_Config_SelectedText")]
        [OrderCategory(CategoryIndex.GExpressions1)]
        public GExpr SelectedText
        {
            get { return m_exprSelectedText; }
            set { m_exprSelectedText = value; }
        }

        [OrderCategory(CategoryIndex.Config)]
        [AttributeTooltip("PropertyGrid_Config_Items")]
        [AttributeCategory("Category_Configuration")]
        [AttributeDescription("Description_ItemList")]
        [AttributeDisplayName("DisplayName_ItemList")]
        public GItemList ItemsList
        {
            get => _gtItems;
            set => _gtItems = value;
        }

        [AttributeCategory("Category_Script")]
        [AttributeDescription("Description_SelectionChanged")]
        [AttributeDisplayName("DisplayName_SelectionChanged")]
        [AttributeTooltip("PropertyGrid_Script_SelectionChanged")]
        [OrderCategory(CategoryIndex.Script)]
        public GLogic SelectionChanged
        {
            // The logic is resolved through RetrieveLogic, which gets the backing field by
            // reference and a key built from the current name. If the object is renamed, later
            // reads use the new key.
            get => RetrieveLogic(ref _selectionChanged, $"{Name.Text}_{SelectionChangedSuffix}");
            set => _selectionChanged = value;
        }

        [Browsable(false)]
        public GCornerRadius CornerRadius
        {
            get => _cornerRadius;
            set => _cornerRadius = value;
        }

        [AttributeDescription("Description_HighlightListBoxItem")]
        [AttributeDisplayName("DisplayName_HighlightItem")]
        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Brushes_Highlight")]
        public GPropBrush HighlightItem
        {
            get => _highlightItem;
            set
            {
                // Returns early when the new brush compares equal to the current one, so no
                // notifications are raised. When the current brush is null, the comparison is
                // skipped and the value is always assigned.
                if (_highlightItem != null && _highlightItem.CompareTo(value) == 0)
                    return;

                SetChanging("ListHighlightItem");
                _highlightItem = value;
                SetChanged("HighlightItem");
            }
        }

        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [OrderCategory(CategoryIndex.Configuratio1)]
        [AttributeCategory("Category_Configuration")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get => _numberOfDecimals;
            set => _numberOfDecimals = value;
        }

        #endregion Public properties

        #region Constructors

        /// <summary>
        /// Sets a default for every serialized setting and creates the runtime collections empty.
        /// Code that reads these fields after construction can therefore rely on them being
        /// non-null until something replaces them.
        /// </summary>
        public GListBox() 
        {
            _gtItems = new GItemList();
            _items = new List<GText>();
            _selectionChanged = new GLogic();

            m_exprSelectedIndex = new GExpr();
            m_exprSelectedText = new GExpr();

            _cornerRadius = new GCornerRadius();
            _foreground = new GPropBrush();
            _background = new GPropBrush();
            _highlightItem = new GPropBrush();

            // Starts in default mode, so no explicit decimal count is set at creation.
            _numberOfDecimals = new GNumberOfDecimals
            {
                UseDefault = true
            };

            _esign = new GEsignConfig();
            
            _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();
            _removedRuntimeItems = new List<GListBoxRuntimeItem>();
            _removedItems = new List<object>();
            _itemTextDictionary = new Dictionary<ListBoxItem, string>();

            m_dActionToExecuteAfterLoad = new Dictionary<string, Action>();

            // -1 is the starting value of the runtime item index.
            _runtimeItemsInitialIndex = -1;
            // E-sign checking on change starts enabled, while the e-sign configuration itself
            // starts with HasEsign false.
            checkEsignOnChanged = true;

            listDynOpt = new List<string>();

            _gtItems.Text.Expression = "";
            _gtItems.ParentType = "ListBox";
            // The two selection expressions are split by kind: the index accepts numeric constants
            // only and the text accepts string constants only. A literal such as 3 is valid for
            // SelectedIndex but not for SelectedText.
            m_exprSelectedIndex.AcceptNumericConstants = true;
            m_exprSelectedIndex.AcceptStringConstants = false;
            m_exprSelectedIndex.PropertyName = "Selected Index";

            m_exprSelectedText.AcceptNumericConstants = false;
            m_exprSelectedText.AcceptStringConstants = true;
            m_exprSelectedText.PropertyName = "Selected Text";

            // The defaults are black text on a white background with a blue highlight. Image
            // display is collapsed for foreground and highlight but left as it is for background.
            _foreground.SelectedBrush = Brushes.Black;
            _foreground.ShowImage = Visibility.Collapsed;

            _background.SelectedBrush = Brushes.White;

            _highlightItem.SelectedBrush = Brushes.Blue;
            _highlightItem.ShowImage = Visibility.Collapsed;

            _cornerRadius.CornerRadius = 0.0;
            _esign.HasEsign = false;
        }

        #endregion constructors

        #region public methods

        #region from abstract class GObject

        /// <summary>
        /// Returns null once the object is disposed. Otherwise it always returns the same Grid
        /// after the first call.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            // The controls are created only on the first call, so later calls keep the existing
            // ListBox and its items. The Label is added after the ListBox, so if both sit in the
            // same cell, the Label is drawn on top.
            if (m_oGrid == null)
            {
                m_oGrid = new Grid();
                m_oListBox = new ListBox();
                m_oLabel = new Label();

                ((Grid)m_oGrid).Children.Add((ListBox)m_oListBox);
                ((Grid)m_oGrid).Children.Add((Label)m_oLabel);
            }

            // A null brush property leaves the ListBox's current brush unchanged instead of
            // clearing it.
            if (Foreground != null)
                ((ListBox)m_oListBox).Foreground = Foreground.SelectedBrush;
            if (Background != null)
                ((ListBox)m_oListBox).Background = Background.SelectedBrush;

            // The style is applied last, after the brushes are set.
            UpdateListBoxStyle();
            return (Grid)m_oGrid;
        }

        /// <summary>
        /// Does nothing until CreateComponent has created the ListBox. After that, it replaces any
        /// previous style with a new empty Style, sets the item container style from
        /// CreateListBoxItemStyle, and calls ApplyTemplate so the template is applied straight
        /// away.
        /// </summary>
        public void UpdateListBoxStyle()
        {
            if (m_oListBox == null)
                return;
            ((ListBox)m_oListBox).Style = new Style();
            ((ListBox)m_oListBox).ItemContainerStyle = CreateListBoxItemStyle();
            ((ListBox)m_oListBox).ApplyTemplate();
        }
        #endregion from abstract class GObject

        #endregion public methods

    }

}
