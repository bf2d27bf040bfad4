/*
 * Defines a WPF list box graphic object with two kinds of state. Its configuration is saved
 * through DataMember fields: the items, the selected-index and selected-text expressions, the
 * selection script, brushes, corner radius, decimals and e-sign settings. Its runtime state (the
 * built controls, subscriptions and caches) is not saved. The constructor fills every saved field
 * with defaults. CreateComponent builds a Grid holding a ListBox and a Label on its first call and
 * reuses them after that, copies the brushes onto the ListBox, then calls UpdateListBoxStyle to
 * rebuild the style. The brush setters wrap each assignment in SetChanging/SetChanged
 * notifications.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;

using DataModelTag = Kernel.Tag;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Diagnostics;
using System.Windows.Threading;

namespace Graphics.Objects
{
    using Objects.Properties;
    using Symbols;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Controls;

    /// <summary>
    /// Typical lists of textual options.
    /// </summary>
    [DataContract(Name = "GListBox", Namespace = "Graphics.Objects")]
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, DataModelTag.IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Used by the SelectionChanged getter to name the script, so an object named ListBox1 asks
        /// for a logic named "ListBox1_SelectionChanged".
        /// </summary>
        internal const string SelectionChangedSuffix = "SelectionChanged";
        private const string PROCESS_SELECTED_INDEX = "ProcessSelectedIndexChanged";
        private const string PROCESS_SELECTED_TEXT = "ProcessSelectedTextChanged";

        /// <summary>
        /// The DataMember names, not the field names, are what appear in saved data, so a field can
        /// be renamed freely, but changing a Name string stops older saved data from filling that
        /// field.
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
        /// <summary>
        /// With IsRequired = false, data lacking this member still loads, which can leave the field
        /// null; CreateComponent null-checks Foreground and Background for that reason.
        /// </summary>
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
        /// These controls carry no DataMember, so they are never saved; they stay null until
        /// CreateComponent builds them.
        /// </summary>
        private System.Windows.Controls.Grid m_oGrid;
        private System.Windows.Controls.ListBox m_oListBox;
        private System.Windows.Controls.Label m_oLabel;
        /// <summary>
        /// Held as object and cast back by the _Brushes getter, which creates it on first use.
        /// </summary>
        private object _oBrushes;
        private List<GListBoxTagItem> m_lSubscribedItems;
        private List<GListBoxTag> m_lSubscribedTags;
        private Dictionary<GListBoxRuntimeItem, DataModelTag.ITagProperty> m_dpDynamicSize;
        private Dictionary<GListBoxRuntimeItem, DataModelTag.IEvent> m_deDynamicEvents;
        private Dictionary<GListBoxRuntimeItem, bool> _runtimeItems;
        private List<GListBoxRuntimeItem> _removedRuntimeItems;
        private List<object> _removedItems;
        private Dictionary<ListBoxItem, string> _itemTextDictionary;
        private Dictionary<string, Action> m_dActionToExecuteAfterLoad;
        private int _runtimeItemsInitialIndex;
        private bool checkEsignOnChanged;
        public bool OnOpenUpdated;
        private bool hasChangedItems;
        private bool hasChanhedItemsFromScript;
        private bool _resetingCache;
        private bool m_bIsDynamicTag;
        private List<string> listDynOpt;

        /// <summary>
        /// Gets the prefix to be used when renaming the element.
        /// </summary>
        [Browsable(false)]
        public override string NamePrefix
        {
            // Read from the localized string table, so the prefix follows the current language.
            get
            {
                return StringTable.GListBox_NamePrefix;
            }
        }

        #region Propriedades

        /// <summary>
        /// Gets or sets the object <see cref="Properties.GPropBrush"/> that represents the object listbox foreground.
        /// </summary>
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [Browsable(false)]
        public GPropBrush Foreground {
            get { return _foreground; }
            set
            {
                // The notification before the change uses the name "ListForeground" and the one
                // after uses "Foreground", so listeners must match these exact strings.
                SetChanging("ListForeground");
                _foreground = value;
                SetChanged("Foreground");
            }
        }

        /// <summary>
        /// Gets or sets the object <see cref="Properties.GPropBrush"/> that represents the object listbox background.
        /// </summary>
        [Browsable(false)]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [AttributeDescription("Description_BackgroundColor")]
        public GPropBrush Background
        {
            get { return _background; }
            set
            {
                SetChanging("ListBackground");
                _background = value;
                SetChanged("Background");
            }
        }

        [AttributeCategory("Category_Brushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal this returns null rather than building a new wrapper around a
                // disposed object.
                if (disposed) return null;
                // Created on first read and bound to this object; every later read returns the
                // same instance until disposal.
                if (_oBrushes == null)
                    _oBrushes = new GBrushes(this);
                return (GBrushes)_oBrushes;
            }
        }


        /// <summary>
        /// Gets or sets the object <see cref="Objects.Properties.GEsignConfig"/> with esign mode configuration for all variables on the grap
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Esign")]
        [AttributeDisplayName("DisplayName_Esign")]
        [AttributeDescription("Description_Esign")]
        [OrderCategory(5)]
        public GEsignConfig Esign
        {
            get { return _esign; }
            set
            {
                // Assigned without SetChanging/SetChanged, unlike the brush properties, so no
                // change notification is raised.
                _esign = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="List{T}"/> of <see cref="GText"/> that represents ListBox items.
        /// </summary>
        [Browsable(false)]
        public List<GText> LBItems
        {
            // Returns the live list rather than a copy, so adding to or removing from it changes
            // this object's items directly.
            get { return _items; }
        }



        /// <summary>
        /// Gets or sets the <see cref="GExpr"/> that represents expression of index selected on the ListBox.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
        [AttributeDisplayName("DisplayName_SelectedIndex")]
        [AttributeDescription("Description_SelectedIndex")]
        [OrderCategory(2)]
        public GExpr SelectedIndex
        {
            get { return m_exprSelectedIndex; }
            // No notification and no null check; callers replace the whole expression object.
            set { m_exprSelectedIndex = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="GExpr"/> that represents expression of the text user has selected on the listbox control.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_SelectedText")]
        [AttributeDisplayName("DisplayName_SelectedText")]
        [AttributeDescription("Description_SelectedText")]
        [OrderCategory(3)]
        public GExpr SelectedText
        {
            get { return m_exprSelectedText; }
            set { m_exprSelectedText = value; }
        }

        /// <summary>
        /// Gets or sets a <see cref="GItemList"/> with the items of listbox.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_Items")]
        [AttributeDisplayName("DisplayName_ItemList")]
        [AttributeDescription("Description_ItemList")]
        [OrderCategory(1)]
        public GItemList ItemsList
        {
            get { return _gtItems; }
            set
            {
                _gtItems = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="GLogic"/> with script of changed property.
        /// </summary>
        [AttributeCategory("Category_Script")]
        [AttributeTooltip("PropertyGrid_Script_SelectionChanged")]
        [AttributeDisplayName("DisplayName_SelectionChanged")]
        [AttributeDescription("Description_SelectionChanged")]
        [OrderCategory(5)]
        public GLogic SelectionChanged
        {
            // The field is passed by ref, so RetrieveLogic can assign it; the name combines the
            // object's current Name.Text with the suffix, e.g. "Tank_SelectionChanged".
            get { return RetrieveLogic(ref _selectionChanged, String.Format("{0}_{1}", Name.Text, SelectionChangedSuffix)); }
            set { _selectionChanged = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="GCornerRadius"/> that represents the corner radius.
        /// </summary>
        [Browsable(false)]
        public GCornerRadius CornerRadius
        {
            get { return _cornerRadius; }
            set { _cornerRadius = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="GPropBrush"/> that represents the background of the ListBox item when its highlighted
        /// </summary>
        [Browsable(false)]
        [AttributeDisplayName("DisplayName_HighlightItem")]
        [AttributeTooltip("PropertyGrid_Brushes_Highlight")]
        [AttributeDescription("Description_HighlightListBoxItem")]
        public GPropBrush HighlightItem
        {
            get { return _highlightItem; }
            set
            {
                // When the current brush compares equal (CompareTo returns 0), the method returns
                // early, so no change notifications are raised. If the current brush is null, the
                // comparison is skipped and the value is always assigned.
                if (_highlightItem != null && _highlightItem.CompareTo(value) == 0)
                    return;
                SetChanging("ListHighlightItem");
                _highlightItem = value;
                SetChanged("HighlightItem");
            }
        }

        /// <summary>
        /// Gets or sets the number of decimals.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [OrderCategory(7)]
        public GNumberOfDecimals NumberOfDecimals
        {
            get
            {
                return _numberOfDecimals;
            }

            set
            {
                _numberOfDecimals = value;
            }
        }
        #endregion

        #region Construtores

        /// <summary>
        /// Initializes a new instance of the GListBox class.
        /// </summary>
        public GListBox()
        {
            // Each saved field gets an instance here, so a newly constructed object has no null
            // members.
            _gtItems = new GItemList();
            _items = new List<GText>();
            _selectionChanged = new GLogic();
            m_exprSelectedIndex = new GExpr();
            m_exprSelectedText = new GExpr();
            _cornerRadius = new GCornerRadius();
            _foreground = new GPropBrush();
            _background = new GPropBrush();
            _highlightItem = new GPropBrush();
            // Starts with UseDefault set to true.
            _numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };
            _esign = new GEsignConfig();

            // Runtime collections are also created here, so code using them need not null-check on
            // a newly constructed object.
            _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();
            _removedRuntimeItems = new List<GListBoxRuntimeItem>();
            _removedItems = new List<object>();
            _itemTextDictionary = new Dictionary<ListBoxItem, string>();
            m_dActionToExecuteAfterLoad = new Dictionary<string, Action>();
            // Starts at -1 before any runtime items exist.
            _runtimeItemsInitialIndex = -1;
            checkEsignOnChanged = true;
            listDynOpt = new List<string>();

            // The two expressions accept opposite constant kinds: selected text accepts string
            // constants but not numeric ones, and selected index accepts numeric constants but not
            // string ones.
            m_exprSelectedText.PropertyName = "Selected Text";
            m_exprSelectedText.AcceptNumericConstants = false;
            m_exprSelectedText.AcceptStringConstants = true;
            m_exprSelectedIndex.AcceptStringConstants = false;
            m_exprSelectedIndex.AcceptNumericConstants = true;
            m_exprSelectedIndex.PropertyName = "Selected Index";

            // Defaults are square corners, no e-sign, black text on white and a blue highlight.
            _cornerRadius.CornerRadius = 0;
            _esign.HasEsign = false;

             // Hides the image choice for the foreground brush; the highlight brush does the same
             // below, while the background brush keeps its default.
             _foreground.ShowImage = System.Windows.Visibility.Collapsed; 
            _foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            _background.SelectedBrush = System.Windows.Media.Brushes.White;
            _highlightItem.SelectedBrush = System.Windows.Media.Brushes.Blue;
            _highlightItem.ShowImage = System.Windows.Visibility.Collapsed;

            // Items start with an empty expression, and ParentType tells the item list which kind
            // of control owns it.
            _gtItems.Text.Expression = "";
            _gtItems.ParentType = "ListBox";
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns the root Grid, not the ListBox; after disposal it returns null and builds
        /// nothing.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            // The three controls are created together only when the Grid is missing, so repeated
            // calls reuse the same ListBox and Label.
            if (m_oGrid == null)
            {
                m_oGrid = new System.Windows.Controls.Grid();
                m_oListBox = new System.Windows.Controls.ListBox();
                m_oLabel = new System.Windows.Controls.Label();
                // Neither child gets a row or column, so both share the Grid's single cell, and
                // the Label, added second, draws above the ListBox.
                m_oGrid.Children.Add(m_oListBox);
                m_oGrid.Children.Add(m_oLabel); 
            }

            // The brushes are copied on every call, not only on creation, so calling again pushes
            // changed brush settings onto the existing control.
            if (Background != null)
                m_oListBox.Background = Background.SelectedBrush;

            if (Foreground != null)
                m_oListBox.Foreground = Foreground.SelectedBrush;

            // Run last so the new style is built after the brushes have been set.
            UpdateListBoxStyle();
            return m_oGrid;
        }

        /// <summary>
        /// Updates some properties defined on FED form the ListBox style object, and then assigns the new Style to ListBox.
        /// </summary>
        public void UpdateListBoxStyle()
        {
            // Does nothing until CreateComponent has built the ListBox.
            if (m_oListBox != null)
            {
                // A fresh empty Style replaces any earlier one, so setters from a previous call do
                // not carry over.
                m_oListBox.Style = new System.Windows.Style();
                // The item container style, built by CreateListBoxItemStyle, controls how each row
                // looks.
                m_oListBox.ItemContainerStyle = CreateListBoxItemStyle();
                // Forces the template to be built now, so the new styles take effect without
                // waiting for the next layout pass.
                m_oListBox.ApplyTemplate();
            }
        }
        #endregion
    }
}
