/*
 * Holds a list of GItem entries whose Header.Expression values are joined with ";" into the
 * inherited Text.Expression. SetNotificationChanges wires the collection and each item to handlers
 * that route Text and collection changes into SetChanging/SetChanged("Items"), rebuild the joined
 * expression and then raise UpdateItemsEvent. Items added to the list get a screen-tag callback
 * that forwards to whatever is subscribed to getScreenTag. After deserialization, a stored
 * variable string can become a single item, and the vertical and horizontal alignment option lists
 * are rebuilt. Dispose unhooks these handlers and disposes every item before the base class is
 * disposed.
 */
using Editors;
using Editors.PropertyObjects;
using Editors.Tag;
using Graphics;
using Graphics.Objects;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    public class GItemList : GText, IDragDropProperty, ITooltip
    {
        /// <summary>
        /// Each element contributes one ";"-separated segment of Text.Expression, taken from its
        /// Header.Expression in list order.
        /// </summary>
        private PHIObservableCollectionWpf<GItem> m_items = new PHIObservableCollectionWpf<GItem>();
        /// <summary>
        /// Read only after deserialization: when its Value is true, m_varsString is turned into one
        /// item.
        /// </summary>
        private GPropBool m_expression = new GPropBool();
        private PropEdit m_varsString = new PropEdit();
        private string m_parentType;
        /// <summary>
        /// Each option list holds localized alignment labels, and the matching selected index
        /// points into it; the label order is fixed by SetOptionsVertical and SetOptionsHorizontal.
        /// </summary>
        protected List<string> m_lsOptionsVertical;
        protected int m_nSelectedIndexVertical;
        protected List<string> m_lsOptionsHorizontal;
        protected int m_nSelectedIndexHorizontal;

        private bool m_bIsMoving = false;
        private bool m_bDisposed;

        /// <summary>
        /// Callback type that supplies a map of screen tags, reached by items through
        /// item_getScreenTag.
        /// </summary>
        public delegate Dictionary<string, string> ScreenTags();
        public delegate void UpdateItems();

        #region Properties

        [Browsable(false)]
        public string TooltipItemsList
        {
            get
            {
                // Returns the localized items caption only when the project setting enables
                // tooltips, otherwise null.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                    return ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_Items;

                return null;
            }
        }

        public PHIObservableCollectionWpf<GItem> Items
        {
            get { return m_items; }
            set { m_items = value; }
        }

        public string ParentType
        {
            get { return m_parentType; }
            set { m_parentType = value; }
        }

        #region OptionsVertical

        public virtual List<string> OptionsVertical
        {
            get { return m_lsOptionsVertical; }
            set
            {
                m_lsOptionsVertical = value;
                SetChanged("OptionsVertical");
            }
        }

        #endregion

        #region SelectedIndexVertical

        public virtual int SelectedIndexVertical
        {
            get { return m_nSelectedIndexVertical; }
            set
            {
                // The current value -1 always passes this test, so setting -1 again still raises
                // notifications. Any other equal value is ignored: with index 2, assigning 2 does
                // nothing.
                if ((m_nSelectedIndexVertical == -1) || (m_nSelectedIndexVertical != value))
                {
                    // SetChanging is skipped while InUndoRedo is true, but SetChanged is still
                    // raised.
                    if (!InUndoRedo)
                        SetChanging("SelectedIndexVertical");

                    m_nSelectedIndexVertical = value;
                    SetChanged("SelectedIndexVertical");
                }
            }
        }

        #endregion

        #region OptionsHorizontal

        public virtual List<string> OptionsHorizontal
        {
            get { return m_lsOptionsHorizontal; }
            set
            {
                m_lsOptionsHorizontal = value;
                SetChanged("OptionsHorizontal");
            }
        }

        #endregion

        #region SelectedIndexHorizontal

        public virtual int SelectedIndexHorizontal
        {
            get { return m_nSelectedIndexHorizontal; }
            set
            {
                // Same rule as the vertical index: -1 always notifies, other equal values are
                // ignored.
                if ((m_nSelectedIndexHorizontal == -1) || (m_nSelectedIndexHorizontal != value))
                {
                    if (!InUndoRedo)
                        SetChanging("SelectedIndexHorizontal");

                    m_nSelectedIndexHorizontal = value;
                    SetChanged("SelectedIndexHorizontal");
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Handlers are wired using the current IsSubscribed value. The option lists are then
        /// filled through their property setters, so each raises SetChanged.
        /// </summary>
        public GItemList()
        {
            SetNotificationChanges(IsSubscribed);

            SetOptionsVertical();
            SetOptionsHorizontal();
        }

        #region AbstractPropertyContainer

        public override void LoadContainer(IPropertyContainer container)
        {
            // Loading is skipped entirely when running on the thread named "SaveHTMLThread".
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer(container);
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Collection-changed and item Text-changed handlers are always hooked. Changing handlers,
        /// for both the collection and the items, are hooked only when not subscribed and not at
        /// runtime.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            IsSubscribed = subscribed;

            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                Items.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Items_PropertyChanging));

            Items.RegisterOnCollectionChanged(Items_CollectionChanged);

            foreach (GItem item in Items)
            {
                item.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Text_PropertyChanged));

                if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    continue;

                item.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Text_PropertyChanging));
            }
        }

        private void Items_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("Items");
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The expression is rebuilt before the switch, so this happens for every action. Only
            // Add and Remove raise SetChanged("Items").
            UpdateTextExpression();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        // New items get changed, changing and screen-tag hooks. Here the changing
                        // hook is added regardless of IsSubscribed or runtime.
                        GItem casted_item = ((GItem)item);
                        casted_item.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Text_PropertyChanged));
                        casted_item.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Text_PropertyChanging));

                        casted_item.RegisterGetScreenTag(item_getScreenTag);
                    }
                    SetChanged("Items");
                    break;
                case NotifyCollectionChangedAction.Remove:
                    SetChanged("Items");
                    break;
                default:
                    break;
            }
        }

        private void Text_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Only the Text property of an item is relevant; changes to any other property are
            // ignored.
            if (e.PropertyName != "Text")
                return;

            SetChanging("Items");
        }

        private void Text_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Text")
                return;

            UpdateTextExpression();
            SetChanged("Items");
        }

        /// <summary>
        /// Joins the headers in order, for example "A", "B", "C" becomes "A;B;C". An empty list
        /// leaves the expression as "".
        /// </summary>
        public void UpdateTextExpression()
        {
            // The processing flag and Text.CanValidate stay off while Text is rewritten and are
            // both restored before UpdateItemsEvent is raised.
            m_bCanProcessPropertyChanging = false;

            Text.CanValidate = false;
            Text.Expression = "";

            if (Items.Count > 0)
            {
                string expression = Items[0].Header.Expression;
                for (int i = 1; i < Items.Count; i++)
                {
                    expression = expression + ";" + Items[i].Header.Expression;
                }

                Text.Expression = expression;
            }

            Text.CanValidate = true;

            m_bCanProcessPropertyChanging = true;

            if (UpdateItemsEvent != null)
                UpdateItemsEvent();
        }

        /// <summary>
        /// Does nothing when IsItemsEqual reports no difference. Otherwise it records one
        /// SetChanging, clears the list and adds clones, so the source collection's items are not
        /// shared.
        /// </summary>
        public void SetItems(PHIObservableCollectionWpf<GItem> items)
        {
            if (!IsItemsEqual(items))
            {
                SetChanging("Items");

                Items.Clear();

                foreach (GItem item in items)
                {
                    GItem new_item = item.Clone() as GItem;

                    new_item.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Text_PropertyChanged));
                    new_item.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Text_PropertyChanging));

                    new_item.RegisterGetScreenTag(item_getScreenTag);

                    // Each Add also raises CollectionChanged, which rebuilds Text.Expression
                    // through Items_CollectionChanged.
                    Items.Add(new_item);
                }
            }
        }

        /// <summary>
        /// Compares element by element in order using CompareTo, so the same items in a different
        /// order are unequal. A null argument throws on Count.
        /// </summary>
        public bool IsItemsEqual(PHIObservableCollectionWpf<GItem> oItems)
        {
            if (oItems.Count != Items.Count)
                return false;

            for (int i = 0; i < oItems.Count; i++)
            {
                if (oItems[i].CompareTo(Items[i]) != 0)
                    return false;
            }

            return true;
        }

        #endregion

        #region Serialization

        [OnDeserialized]
        private void SetValuesOnDeserialized(StreamingContext context)
        {
            // Converts a stored variable string into one item when the expression flag is set,
            // outside runtime and when the first tag parses without error.
            if (m_expression != null && m_varsString != null && m_expression.Value)
            {
                string text = m_varsString.Text;

                if (!string.IsNullOrEmpty(text) && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // "@" characters are removed only for parsing; the new item's header keeps the
                    // original text.
                    GeneralTagEnumerator enumerator = new GeneralTagEnumerator(text.Replace("@", ""), null);

                    if (enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                    {
                        Items.Add(new GItem());

                        Items[Items.Count - 1].Header.Expression = m_varsString.Text;
                    }

                    // The enumerator is disposed only on this path, after the first tag has been
                    // checked.
                    enumerator.Dispose();
                }
            }

            if (OptionsVertical == null)
                OptionsVertical = new List<string>();

            if (OptionsHorizontal == null)
                OptionsHorizontal = new List<string>();

            // The lists are rebuilt after loading, so their labels come from the current string
            // table rather than from stored values.
            SetOptionsVertical();
            SetOptionsHorizontal();
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            // The copy gets a cloned item collection. Its indices are assigned through the
            // setters, so change notifications fire on the copy.
            object oObject = base.Clone();

            ((GItemList)oObject).Items.SetCollection(Items.Clone() as PHIObservableCollectionWpf<GItem>);
            ((GItemList)oObject).SelectedIndexVertical = SelectedIndexVertical;
            ((GItemList)oObject).SelectedIndexHorizontal = SelectedIndexHorizontal;

            return oObject;
        }
        #endregion

        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Returns only 0 or 1 and gives no ordering. The result is 0 only for a GItemList with
        /// equal items whose base comparison is also 0.
        /// </summary>
        public override int CompareTo(object obj)
        {
            GItemList other = obj as GItemList;

            if (other == null)
                return 1;

            if (!other.IsItemsEqual(Items))
                return 1;

            if (base.CompareTo(other) == 0)
                return 0;

            return 1;
        }

        /// <summary>
        /// Values that are not a GItemList are ignored. For the index cases, SetChanging is called
        /// here and may be called again inside the setter when the value differs and InUndoRedo is
        /// false.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            GItemList value = newValue as GItemList;

            if (value == null)
                return;

            switch (propertyName)
            {
                case "Items":
                case "ItemsList":
                    SetItems(value.Items);
                    break;
                case "Font.Family":
                    SetChanging("Font.Family");
                    Font.Family = value.Font.Family;                  
                    break;
                case "Font.Size":
                    SetChanging("Font.Size");
                    Font.Size = value.Font.Size;                 
                    break;
                case "Font.Bold":
                    SetChanging("Font.Bold");
                    Font.Bold = value.Font.Bold;
                    break;
                case "Font.Italic":
                    SetChanging("Font.Italic");
                    Font.Italic = value.Font.Italic;
                    break;
                case "SelectedIndexVertical":
                    SetChanging("SelectedIndexVertical");
                    SelectedIndexVertical = value.SelectedIndexVertical;                    
                    break;
                case "SelectedIndexHorizontal":
                    SetChanging("SelectedIndexHorizontal");
                    SelectedIndexHorizontal = value.SelectedIndexHorizontal;
                    break;
                default:
                    base.SetValue(newValue, propertyName);
                    break;
            }
        }

        #region IDragDropProperty Members

        [Browsable(false)]
        public override bool IsCommonPropertyEqual
        {
            get
            {
                return base.IsCommonPropertyEqual;
            }
            set
            {
                base.IsCommonPropertyEqual = value;
            }
        }

        public bool IsMoving
        {
            get
            {
                return m_bIsMoving;
            }
            set
            {
                m_bIsMoving = value;
            }
        }
    
        public event ItemMovingHandler ItemMoving;

        public void OnItemMoving()
        {
            // Unhooks the collection changing handler so a move does not raise
            // SetChanging("Items"); OnItemMoved hooks it back.
            Items.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(Items_PropertyChanging));

            if (ItemMoving != null)
                ItemMoving(this);
        }

        public event ItemMovingHandler ItemMoved;
        
        public void OnItemMoved()
        {
            // Re-hooks without the IsSubscribed and runtime checks used in SetNotificationChanges.
            Items.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Items_PropertyChanging));

            if (ItemMoved != null)
                ItemMoved(this);
        }

        #endregion

        #region getScreenTag

        public event ScreenTags getScreenTag;

        /// <summary>
        /// With several subscribers, the delegate call returns the last handler's result. With
        /// none, an empty dictionary is returned.
        /// </summary>
        public Dictionary<string, string> item_getScreenTag()
        {
            if (getScreenTag != null)
                return getScreenTag();

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Before adding, removes existing subscribers whose Method equals the handler's, matching
        /// by method only, so an entry for another target with the same method is replaced too.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag != null)
                UnregisterGetScreenTag(handler);

            getScreenTag += handler;
        }
        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag == null)
                return;

            // Every invocation-list entry with a matching method is removed, not just the first.
            foreach (Delegate del in getScreenTag.GetInvocationList())
            {
                if (del.Method == handler.Method)
                {
                    getScreenTag -= (ScreenTags)del;
                }
            }
        }

        #endregion

        #region registerUpdateItems

        public event UpdateItems UpdateItemsEvent;

        /// <summary>
        /// Same replacement rule as RegisterGetScreenTag: entries with the same method are removed
        /// before the handler is added.
        /// </summary>
        public void RegisterUpdateItems(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
                UnregisterUpdateItems(handler);

            UpdateItemsEvent += handler;
        }
        public void UnregisterUpdateItems(UpdateItems handler)
        {

            if (UpdateItemsEvent == null)
                return;
            foreach (Delegate del in UpdateItemsEvent.GetInvocationList())
            {
                if (del.Method == handler.Method)
                {
                    UpdateItemsEvent -= (UpdateItems)del;
                }
            }
        }

        #endregion

        #region Options list

        private void SetOptionsVertical()
        {
            // The list order defines what SelectedIndexVertical means: 0 center, 1 bottom, 2 top.
            List<string> op = new List<string>();

            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignCenter);
            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignBottom);
            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignTop);

            OptionsVertical = op;
        }

        private void SetOptionsHorizontal()
        {
            // The list order defines what SelectedIndexHorizontal means: 0 left, 1 center, 2
            // right.
            List<string> op = new List<string>();

            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignLeft);
            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignCenter);
            op.Add(ConfigSuite.Internationalization.StringTable.TextAlignRight);

            OptionsHorizontal = op;
        }

        #endregion

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            // Later calls return here, so handlers are unhooked and members disposed only once.
            if (m_bDisposed)
                return;

            if (disposing)
            {
                if (m_varsString != null)
                {
                    m_varsString.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_varsString.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_varsString.Dispose();
                }
                // Set to null even when it was already null, outside the check above.
                m_varsString = null;

                if (m_expression != null)
                {
                    m_expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_expression.Dispose();
                    m_expression = null;
                }

                if (m_items != null)
                {
                    m_items.UnregisterOnCollectionChanged(Items_CollectionChanged);
                    m_items.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(Items_PropertyChanging));

                    // Each item is unhooked and disposed, and its slot set to null, before the
                    // collection is cleared and dropped.
                    for (int i = 0; i < Items.Count; i++)
                    {
                        m_items[i].UnregisterOnPropertyChanged(new PropertyChangedEventHandler(Text_PropertyChanged));
                        m_items[i].UnregisterOnPropertyChanging(new PropertyChangingEventHandler(Text_PropertyChanging));
                        m_items[i].Dispose();
                        m_items[i] = null;
                    }

                    m_items.Clear();
                    m_items = null;
                }
            }

            // The base class is disposed after this class's members have been released.
            base.Dispose(disposing);

            m_bDisposed = true;
        }
        #endregion
    }
}
