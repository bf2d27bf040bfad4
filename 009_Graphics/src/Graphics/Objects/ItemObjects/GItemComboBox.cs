using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A combo box cell of a multi-tag viewer column: declared nowhere in the first commit, written from
    /// its callers. Its entries are its own list, or, with IsDynamicItems, the values of the enumerated
    /// tag DynamicItem names (the viewer fills the list from them); SelectedIndex and SelectedItem are the
    /// expressions the row's selection is read from and, when chosen, written to. A refused electronic
    /// signature leaves ChangedCanceledByEsign set, so the viewer puts the previous choice back.
    /// </summary>
    [DataContract(Name = "GItemComboBox", Namespace = "Graphics.Objects.ItemObjects")]
    public partial class GItemComboBox : AbstractItemGraphicObject
    {
        [DataMember(Name = "SelectedIndex")]
        private GItemExpr selectedIndex = new GItemExpr(false);

        [DataMember(Name = "SelectedItem")]
        private GItemExpr selectedItem = new GItemExpr(false);

        [DataMember(Name = "Items", IsRequired = false)]
        private ObservableCollection<KeyValuePair<int, GItemComboBoxItem>> itemsForComboBox = new ObservableCollection<KeyValuePair<int, GItemComboBoxItem>>();

        [DataMember(Name = "IsDynamicItems", IsRequired = false)]
        private GPropBool isDynamicItems = new GPropBool();

        [DataMember(Name = "DynamicItem", IsRequired = false)]
        private GPropEdit dynamicItem = new GPropEdit();

        [DataMember(Name = "SelectionChanged", IsRequired = false)]
        private GItemLogic selectionChanged;

        private ComboBox comboBox;

        [OnDeserialized]
        private void OnSelectionDeserialized(StreamingContext context)
        {
            if (selectedIndex == null) selectedIndex = new GItemExpr(false);
            if (selectedItem == null) selectedItem = new GItemExpr(false);
            if (itemsForComboBox == null) itemsForComboBox = new ObservableCollection<KeyValuePair<int, GItemComboBoxItem>>();
            if (isDynamicItems == null) isDynamicItems = new GPropBool();
            if (dynamicItem == null) dynamicItem = new GPropEdit();
        }

        /// <summary>
        /// The expression the selected index is read from and written to.
        /// </summary>
        public GItemExpr SelectedIndex
        {
            get { return selectedIndex; }
        }

        /// <summary>
        /// The expression the selected item's text is read from and written to.
        /// </summary>
        public GItemExpr SelectedItem
        {
            get { return selectedItem; }
        }

        /// <summary>
        /// The entries, keyed by their position.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, GItemComboBoxItem>> ItemsForComboBox
        {
            get { return itemsForComboBox; }
        }

        /// <summary>
        /// True when the entries are the values of the tag DynamicItem names.
        /// </summary>
        public GPropBool IsDynamicItems
        {
            get { return isDynamicItems; }
            set { SetChanging("IsDynamicItems"); isDynamicItems = value; SetChanged("IsDynamicItems"); }
        }

        public GPropEdit DynamicItem
        {
            get { return dynamicItem; }
            set { SetChanging("DynamicItem"); dynamicItem = value; SetChanged("DynamicItem"); }
        }

        public GItemLogic SelectionChanged
        {
            get
            {
                if (selectionChanged == null)
                    selectionChanged = new GItemLogic { Container = this };
                return selectionChanged;
            }
            set { selectionChanged = value; }
        }

        /// <summary>
        /// The row whose combo box takes the entries next (the row sets it before it reads them).
        /// </summary>
        [Browsable(false)]
        public int CurrentIndex { get; set; }

        [Browsable(false)]
        public bool ChangedCanceledByEsign { get; set; }

        /// <summary>
        /// The entries as the row's combo box shows them.
        /// </summary>
        [Browsable(false)]
        public List<ComboBoxItem> ComboItemsSource
        {
            get
            {
                List<ComboBoxItem> items = new List<ComboBoxItem>();
                foreach (KeyValuePair<int, GItemComboBoxItem> entry in itemsForComboBox)
                    items.Add(new ComboBoxItem { Content = entry.Value?.ItemValue ?? "" });
                return items;
            }
        }

        public void ExecuteSelectionChanged(ref object val, ref bool changed, int index)
        {
            changed = selectionChanged != null && selectionChanged.Execute(Engine, ref val, index);
        }

        [Browsable(false)]
        public override FrameworkElement Component
        {
            get { return comboBox ??= new ComboBox(); }
        }

        [Browsable(false)]
        public override string ObjectType
        {
            get { return StringTable.ItemObject_Combobox; }
        }

        protected override IEnumerable<GExpr> GetExpressions()
        {
            yield return selectedIndex;
            yield return selectedItem;
        }

        public override void LoadContainer()
        {
            base.LoadContainer();
            if (selectionChanged != null) selectionChanged.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            if (selectionChanged != null) selectionChanged.Container = null;
        }

        public override object Clone()
        {
            GItemComboBox clone = (GItemComboBox)base.Clone();
            clone.selectedIndex = selectedIndex.Clone() as GItemExpr;
            clone.selectedItem = selectedItem.Clone() as GItemExpr;
            clone.itemsForComboBox = new ObservableCollection<KeyValuePair<int, GItemComboBoxItem>>();
            foreach (KeyValuePair<int, GItemComboBoxItem> entry in itemsForComboBox)
                clone.itemsForComboBox.Add(new KeyValuePair<int, GItemComboBoxItem>(entry.Key, new GItemComboBoxItem(entry.Value?.ItemValue)));
            clone.isDynamicItems = isDynamicItems?.Clone() as GPropBool;
            clone.dynamicItem = dynamicItem?.Clone() as GPropEdit;
            clone.selectionChanged = selectionChanged?.Clone() as GItemLogic;
            clone.comboBox = null;
            return clone;
        }
    }
}
