/*
 * Lets the user pick and order the columns shown for an alarm, using two list boxes: an
 * "available" list of property descriptors and a "selected" list of GAlarmPropItem entries. Items
 * move between the lists by drag and drop, by the Delete key or by buttons, and the Up and Down
 * buttons reorder the selected list. A descriptor and an item are paired when the descriptor's
 * DisplayName equals the item's Path. Reorders within the selected list are wrapped in
 * AlarmConfiguration.IsMoving and OnItemMoving/OnItemMoved so the owning configuration can react.
 * Setting AlarmType rebuilds the available list from the browsable properties of the matching
 * alarm interface, leaving out any already selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel.Design;
using System.Reflection;
using System.CodeDom.Compiler;
using Kernel.Alarm;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmPropEditConfig.xaml
    /// </summary>
    public partial class AlarmPropEditConfig : UserControl
    {
        /// <summary>
        /// The list last pressed on; MouseMove detaches itself from this list when there is nothing
        /// to drag.
        /// </summary>
        ItemsControl _itDrag = new ItemsControl();
        /// <summary>
        /// Full descriptor set for the current alarm type, against which both lists are matched by
        /// DisplayName; it stays empty until UpdateAlarmColumns picks a type.
        /// </summary>
        PropertyDescriptorCollection _Columns = new PropertyDescriptorCollection(null);
        /// <summary>
        /// Backing value for Type, compared on set so that an unchanged type skips the rebuild.
        /// </summary>
        AlarmTypes _type;

        public AlarmPropEditConfig() : base()
        {
            // Both lists share the drop and mouse-down handlers, and Drop tells them apart by
            // sender; only the selected list reacts to Delete, and the available list is filled
            // when it loads.
            InitializeComponent();

            lsbColumns.Drop += lsbColumns_Drop;
            lsbColumns.PreviewMouseDown += lv_PreviewMouseDown;
            lsbColumns.Loaded += LsbColumns_Loaded;

            lsbSelectedColumns.Drop += lsbColumns_Drop;
            lsbSelectedColumns.PreviewKeyDown += lsbSelectedColumns_PreviewKeyDown;
            lsbSelectedColumns.PreviewMouseDown += lv_PreviewMouseDown;
        }

        void lsbSelectedColumns_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete) return;


            PHIObservableCollectionWpf<GAlarmPropItem> alarmColumns = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            ObservableCollection<PropertyDescriptor> _columns = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
            GAlarmPropItem selected = lsbSelectedColumns.SelectedItem as GAlarmPropItem;
            if (selected == null) return;

            // Finds the descriptor paired with the selected item, so that it can be returned to
            // the available list.
            PropertyDescriptor pd = null;
            for (int z = 0; z < _Columns.Count; z++)
            {
                if (_Columns[z].DisplayName != selected.Path) continue;

                pd = _Columns[z];
                break;
            }

            // If no descriptor matches the item's Path, the item is left in place.
            if (pd != null)
            {
                alarmColumns.Remove(selected);
                // The descriptor is appended at the end of the available list, not put back at its
                // former position.
                _columns.Add(pd);
                lsbSelectedColumns.SelectedIndex = 0;
            }
            lsbColumns.Items.Refresh();
            lsbSelectedColumns.Items.Refresh();
        }

        void lsbColumns_Drop(object sender, DragEventArgs e)
        {
            ObservableCollection<PropertyDescriptor> _columns = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
            PHIObservableCollectionWpf<GAlarmPropItem> dv = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            // This format string is the type name under which a DataObject built from a reflected
            // property descriptor stores it, so a non-null value means the drag came from the
            // available list.
            PropertyDescriptor dragged = e.Data.GetData("System.ComponentModel.ReflectPropertyDescriptor") as PropertyDescriptor;
            GAlarmPropItem op = null;

            // A drop on the selected list either adds a new item or reorders an existing one; a
            // drop on the available list removes an item.
            if (sender.Equals(lsbSelectedColumns))
            {
                // IsMoving stays raised until just before the add or insert, and it is lowered on
                // every exit from this branch except when the target's index cannot be found.
                AlarmConfiguration.IsMoving = true;
                // The ListBoxItem under the cursor, or null when the drop lands on empty space, in
                // which case the item is appended.
                ListBoxItem target = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);

                if (dragged != null)
                {
                    // The new item is built from the Key of the AlarmTypesPaths entry whose Value
                    // equals the descriptor's display name, together with the current Type.
                    var pk = GAlarmPropEdit.AlarmTypesPaths.FirstOrDefault(oItem => oItem.Value == dragged.DisplayName);
                    GAlarmPropItem itAdd = new GAlarmPropItem(pk.Key, Type);
                    if (target == null)
                    {
                        _columns.Remove(dragged);
                        AlarmConfiguration.IsMoving = false;
                        dv.Add(itAdd);
                    }
                    else
                    {
                        int dropIndex = lsbSelectedColumns.Items.IndexOf(target.Content);
                        if (dropIndex > -1)
                        {
                            _columns.Remove(dragged);
                            AlarmConfiguration.IsMoving = false;
                            dv.Insert(dropIndex, itAdd);
                            if (lsbSelectedColumns.SelectedIndex != dropIndex)
                            {
                                lsbSelectedColumns.SelectedIndex = dropIndex;
                                lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
                            }
                        }
                    }
                }
                else
                {
                    // Without a descriptor, the payload can only be an item dragged within the
                    // selected list, and it is reordered.
                    op = e.Data.GetData(typeof(GAlarmPropItem)) as GAlarmPropItem;
                    if (op == null)
                    {
                        AlarmConfiguration.IsMoving = false;
                        return;
                    }
                    // Dropped on empty space: the item moves to the end, and the selection follows
                    // it to the last index.
                    if (target == null)
                    {
                        dv.Remove(op);
                        AlarmConfiguration.OnItemMoving();
                        AlarmConfiguration.IsMoving = false;
                        dv.Add(op);
                        AlarmConfiguration.OnItemMoved();
                        lsbSelectedColumns.SelectedIndex = lsbSelectedColumns.Items.Count - 1;
                        lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
                    }
                    else
                    {
                        // The index is taken before the removal, so the item ends up after the
                        // target when dragged downward: in A,B,C,D, dragging A onto C gives index
                        // 2, and the list becomes B,C,A,D.
                        int dropIndex = lsbSelectedColumns.Items.IndexOf(target.Content);
                        if (dropIndex > -1)
                        {
                            dv.Remove(op);
                            AlarmConfiguration.OnItemMoving();
                            AlarmConfiguration.IsMoving = false;
                            dv.Insert(dropIndex, op);
                            AlarmConfiguration.OnItemMoved();
                        }
                        if (lsbSelectedColumns.SelectedIndex != dropIndex)
                        {
                            lsbSelectedColumns.SelectedIndex = dropIndex;
                            lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
                        }
                    }
                }
            }
            else if (sender.Equals(lsbColumns))
            {
                // An item dragged from the selected list back to the available list is removed,
                // and its descriptor is restored.
                op = e.Data.GetData(typeof(GAlarmPropItem)) as GAlarmPropItem;
                if (op != null)
                {
                    PropertyDescriptor pd = null;
                    for (int z = 0; z < _Columns.Count; z++)
                    {
                        if (_Columns[z].DisplayName != op.Path) continue;

                        pd = _Columns[z];
                        break;
                    }

                    if (pd != null)
                    {
                        dv.Remove(op);
                        // This avoids listing the descriptor twice if it is already present, for
                        // instance after the collection-changed handler has rebuilt the available
                        // list.
                        if (!_columns.Contains(pd))
                        {
                            _columns.Add(pd);
                        }
                    }
                }

                // The selection is reset to the first remaining item, if there is one.
                if (lsbSelectedColumns.Items.Count > 0)
                {
                    lsbSelectedColumns.SelectedIndex = 0;
                    lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[0];
                }
            }
            // Both views are refreshed, because descriptor and item changes can affect either
            // list.
            lsbColumns.Items.Refresh();
            lsbSelectedColumns.Items.Refresh();
        }

        /// <summary>
        /// A press in either list records that list, lets it accept drops and attaches the
        /// MouseMove handler; a drag only starts once the mouse moves with the left button held.
        /// </summary>
        void lv_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _itDrag = sender as ItemsControl;
            _itDrag.AllowDrop = true;
            _itDrag.MouseMove += ControlToDrop_MouseMove;
        }

        /// <summary>
        /// Wraps the pressed list's selected item, a descriptor or a GAlarmPropItem, as drag data,
        /// and Drop tells the two apart by format.
        /// </summary>
        void ControlToDrop_MouseMove(object sender, MouseEventArgs e)
        {
            DataObject dd;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is ListBox)
                {
                    if (((ListBox)sender).SelectedItem is PropertyDescriptor)
                    {
                        dd = new DataObject(((ListBox)sender).SelectedItem as PropertyDescriptor);
                    }
                    else if (((ListBox)sender).SelectedItem is GAlarmPropItem)
                    {
                        dd = new DataObject(((ListBox)sender).SelectedItem as GAlarmPropItem);
                    }
                    else
                        dd = null;

                }
                else
                {
                    dd = null;
                }
                if (dd == null)
                {
                    // With nothing selected to drag, the handler detaches until the next press.
                    _itDrag.MouseMove -= ControlToDrop_MouseMove;
                    return;
                }

                // DoDragDrop blocks until the drop completes, so Drop has already run when it
                // returns.
                DragDrop.DoDragDrop(sender as DependencyObject, dd, DragDropEffects.Link);
            }
        }
        #region - Tratamento do botao click nos itens -
        private void btSendLeftToRight_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<PropertyDescriptor> _columns = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
            PHIObservableCollectionWpf<GAlarmPropItem> dv = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            PropertyDescriptor selected = lsbColumns.SelectedItem as PropertyDescriptor;

            // Hooks the rebuild of the available list to changes in the selected collection,
            // before any change is made.
            dv.RegisterOnCollectionChanged(lsbSelectedColumns_CollectionChanged);

            if (selected == null) return;

            var pk = GAlarmPropEdit.AlarmTypesPaths.FirstOrDefault(oItem => oItem.Value == selected.DisplayName);
            GAlarmPropItem it = new GAlarmPropItem(pk.Key, Type);

            // Inserts at the smaller of the descriptor's index in the available list and the
            // selected count: index 3 with 2 selected items appends at 2, while index 1 inserts at
            // 1.
            int index = (lsbSelectedColumns.Items.Count >= lsbColumns.Items.IndexOf(selected)) ?
                lsbColumns.Items.IndexOf(selected) : lsbSelectedColumns.Items.Count;

            if (index > -1)
            {
                _columns.Remove(selected);
                dv.Insert(index, it);
            }

            // Both branches of the condition give 0, so the first available item is selected
            // whenever one exists.
            lsbColumns.SelectedIndex = lsbColumns.Items.Count == 0 ? lsbColumns.Items.Count : 0;

            if (!lsbColumns.Items.IsEmpty)
            {
                lsbColumns.SelectedItem = lsbColumns.Items[lsbColumns.SelectedIndex];
            }
        }

        /// <summary>
        /// Only removes the item, leaving the registered collection-changed handler to rebuild the
        /// available list with the freed descriptor.
        /// </summary>
        private void btSendRightToLeft_Click(object sender, RoutedEventArgs e)
        {
            PHIObservableCollectionWpf<GAlarmPropItem> dv = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            dv.RegisterOnCollectionChanged(lsbSelectedColumns_CollectionChanged);

            dv.Remove(lsbSelectedColumns.SelectedItem as GAlarmPropItem);

            // The same collection is reassigned and refreshed so that the view shows the removal
            // before the selection resets to the first item.
            lsbSelectedColumns.ItemsSource = dv;
            lsbSelectedColumns.Items.Refresh();
            lsbSelectedColumns.SelectedIndex = 0;

            lsbColumns.SelectedIndex = lsbColumns.Items.Count == 0 ? lsbColumns.Items.Count : 0;
            if (!lsbColumns.Items.IsEmpty)
            {
                lsbColumns.SelectedItem = lsbColumns.Items[lsbColumns.SelectedIndex];
            }
        }

        private void btSendItemUp_Click(object sender, RoutedEventArgs e)
        {
            SendUpDown(EnumDestinationItem.Up);
        }

        private void btSendItemDown_Click(object sender, RoutedEventArgs e)
        {
            SendUpDown(EnumDestinationItem.Down);
        }

        /// <summary>
        /// Moves the selected item one place by removing it and inserting it at the adjacent index;
        /// for example, with items A,B,C and B selected, Down removes B and inserts it at 2, giving
        /// A,C,B.
        /// </summary>
        void SendUpDown(EnumDestinationItem type)
        {
            int dropat;
            if (type == EnumDestinationItem.Down)
            {
                int i = lsbSelectedColumns.SelectedIndex;
                dropat = i + 1;
            }
            else
            {
                int i = lsbSelectedColumns.SelectedIndex;
                dropat = i - 1;
            }

            PHIObservableCollectionWpf<GAlarmPropItem> a = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            GAlarmPropItem t;

            if (lsbSelectedColumns.SelectedItem == null)
            {
                return;
            }
            // Out-of-range targets are ignored: Up on index 0 gives -1, and Down on the last of 3
            // items gives 3.
            if (dropat >= a.Count)
            {
                return;
            }
            if (dropat <= -1)
            {
                return;
            }



            // Raised before the removal so that the configuration can treat the remove and the
            // following insert as one move, with OnItemMoving and OnItemMoved around the insert.
            AlarmConfiguration.IsMoving = true;
            t = (GAlarmPropItem)lsbSelectedColumns.SelectedItem;
            a.Remove(t);

            AlarmConfiguration.OnItemMoving();
            AlarmConfiguration.IsMoving = false;
            a.Insert(dropat, t);
            AlarmConfiguration.OnItemMoved();

            // The selection follows the moved item.
            lsbSelectedColumns.SelectedIndex = dropat;
        }

        private void btnSelectSourceFile_Click(object sender, RoutedEventArgs e)
        {
            // Reassigns SelectedItem from the current index so that both properties agree.
            if (lsbSelectedColumns.SelectedIndex > -1)
            {
                lsbSelectedColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
            }
        }

        private void btnSelectDestinationFile_Click(object sender, RoutedEventArgs e)
        {
            // Sets the available list's selection to whatever item sits at the selected list's
            // current index.
            if (lsbSelectedColumns.SelectedIndex > -1)
            {
                lsbColumns.SelectedItem = lsbSelectedColumns.Items[lsbSelectedColumns.SelectedIndex];
            }
        }

        private void LsbColumns_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the available list first; the handler is then registered only if the selected
            // list is already bound to the expected collection type.
            UpdateAlarmColumns();
            PHIObservableCollectionWpf<GAlarmPropItem> observableItems = lsbSelectedColumns.ItemsSource as PHIObservableCollectionWpf<GAlarmPropItem>;
            if (observableItems == null) return;
            observableItems.RegisterOnCollectionChanged(lsbSelectedColumns_CollectionChanged);
        }

        #endregion

        #region - Atuualização dos listbox -

        /// <summary>
        /// Rebuilds the available list from scratch: it adds every browsable descriptor in
        /// _Columns, then removes each one whose DisplayName matches the Path of any non-null
        /// selected item.
        /// </summary>
        void lsbSelectedColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PHIObservableCollectionWpf<GAlarmPropItem> _observable = sender as PHIObservableCollectionWpf<GAlarmPropItem>;

            ObservableCollection<PropertyDescriptor> _columns = lsbColumns.ItemsSource as ObservableCollection<PropertyDescriptor>;
            _columns.Clear();
            foreach (PropertyDescriptor pd in _Columns)
            {
                if (!pd.IsBrowsable) continue;
                _columns.Add(pd);
            }

            if (_observable != null)
            {
                foreach (GAlarmPropItem pa in _observable)
                {
                    if (pa == null) continue;

                    for (int index = 0; index < _Columns.Count; index++)
                    {
                        if (_Columns[index].DisplayName == pa.Path)
                        {
                            _columns.Remove(_Columns[index]);
                        }
                    }
                }
            }
            lsbColumns.Items.Refresh();
        }

        /// <summary>
        /// Replaces _Columns with the browsable properties of the interface for AlarmType, then
        /// publishes a fresh collection that holds only the descriptors not already selected.
        /// </summary>
        void UpdateAlarmColumns()
        {
            ObservableCollection<PropertyDescriptor> cols = new ObservableCollection<PropertyDescriptor>();

            // An unlisted type leaves _Columns as it was, so the previous or empty descriptor set
            // is reused.
            switch (AlarmType)
            {
                case AlarmTypes.UserEvent:
                    _Columns = TypeDescriptor.GetProperties(typeof(IUserEvent), new Attribute[] {
                        new BrowsableAttribute(true)});
                    break;
                case AlarmTypes.PHIEvent:
                case AlarmTypes.DatabaseEvent:
                    _Columns = TypeDescriptor.GetProperties(typeof(IAlarm), new Attribute[] 
                    {
                        new BrowsableAttribute(true)
                    });
                    break;
                case AlarmTypes.CalendarEvent:
                    _Columns = TypeDescriptor.GetProperties(typeof(IAlarmEvent), new Attribute[]
                    {
                        new BrowsableAttribute(true)
                    });
                    break;
                default:
                    break;
            }
            foreach (PropertyDescriptor pd in _Columns)
            {
                bool add = true;
                // Assumes every entry in the selected list is a GAlarmPropItem, and compares its
                // Path with the descriptor's DisplayName.
                foreach (GAlarmPropItem pa in lsbSelectedColumns.Items)
                {
                    if (pa.Path == pd.DisplayName)
                    {
                        add = false;
                        break;
                    }
                }
                if (add)
                {
                    cols.Add(pd);
                }
            }
            lsbColumns.ItemsSource = cols;
        }

        /// <summary>
        /// Bindable alarm type; every change is passed through OnTypeChanged into Type, which
        /// triggers the rebuild.
        /// </summary>
        public AlarmTypes AlarmType
        {
            get { return (AlarmTypes)GetValue(AlarmTypeProperty); }
            set { SetValue(AlarmTypeProperty, value); }
        }

        public static readonly DependencyProperty AlarmTypeProperty =
            DependencyProperty.Register("AlarmType", typeof(AlarmTypes), typeof(AlarmPropEditConfig),
            new PropertyMetadata(OnTypeChanged));

        /// <summary>
        /// Flag raised by OnPropertyChanged.
        /// </summary>
        public bool UpdateAlarmObj
        {
            get { return (bool)GetValue(UpdateAlarmObjProperty); }
            set { SetValue(UpdateAlarmObjProperty, value); }
        }

        public static readonly DependencyProperty UpdateAlarmObjProperty =
            DependencyProperty.Register("UpdateAlarmObj", typeof(bool), typeof(AlarmPropEditConfig),
            new PropertyMetadata());

        /// <summary>
        /// The configuration whose IsMoving flag and OnItemMoving/OnItemMoved notifications are
        /// driven during reorders and drops into the selected list, which read it without a null
        /// check.
        /// </summary>
        public GAlarmPropEdit AlarmConfiguration
        {
            get { return (GAlarmPropEdit)GetValue(AlarmConfigurationProperty); }
            set { SetValue(AlarmConfigurationProperty, value); }
        }

        public static readonly DependencyProperty AlarmConfigurationProperty =
            DependencyProperty.Register("AlarmConfiguration", typeof(GAlarmPropEdit), typeof(AlarmPropEditConfig),
            new PropertyMetadata());

        /// <summary>
        /// Also used when building new items; a change detaches the old available list and rebuilds
        /// it through UpdateAlarmColumns, which reads AlarmType rather than this value.
        /// </summary>
        public AlarmTypes Type
        {
            set
            {
                if (_type == value) return;
                _type = value;
                lsbColumns.ItemsSource = null;
                UpdateAlarmColumns();
            }
            get { return _type; }
        }

        #endregion

        /// <summary>
        /// Copies the new dependency-property value into Type; an equal value is ignored by Type's
        /// setter.
        /// </summary>
        private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AlarmPropEditConfig ap = (AlarmPropEditConfig)d;
            ap.Type = ap.AlarmType;

        }

        private void OnPropertyChanged(object sender, EventArgs e)
        {
            UpdateAlarmObj = true;
        }

        /// <summary>
        /// A double-click in the selected list switches the enclosing TabControl, if there is one,
        /// to its second tab.
        /// </summary>
        private void lsbSelectedColumns_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TabControl ctrl = WPFHelper.GetVisualParent<TabControl>(sender as Visual);
            if (ctrl != null)
            {
                ctrl.SelectedIndex = 1;
            }
        }

    }
}
