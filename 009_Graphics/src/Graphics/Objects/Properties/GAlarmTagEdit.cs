#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using ImagesEditor;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using TagsGroupEditor;
using WPFHelpers.Collections;

#endregion

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only Items is a data member. DataContractSerializer runs neither the constructor nor field
    /// initializers, so after loading the other fields start null or default and no handlers are
    /// registered until SetNotificationChanges is called.
    /// </summary>
#if false // repeat of GAlarmTagEdit.2.cs
    [DataContract(Name = "GAlarmTagEdit", Namespace = "Graphics.Objects.Properties")]
#endif
    public partial class GAlarmTagEdit : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable,
        IGraphicProperty, ICommonProperty, IDisposable, ITooltip
    {
        #region Delegates

#if false // repeat of GAlarmTagEdit.2.cs
        public delegate DictionaryOfScreenTags ScreenTags();
#endif

        #endregion

#if false // repeat of GAlarmTagEdit.2.cs
        [DataMember(Name = "Items")] private PHIObservableCollectionWpf<GAlarmItem> items = new PHIObservableCollectionWpf<GAlarmItem>();
        private List<GAlarmItem> initialTags = new List<GAlarmItem>();
#endif
        private bool initialized;
#if false // repeat of GAlarmTagEdit.2.cs
        private bool inUndoRedo = false;
#endif
        private PHIObservableCollectionWpf<GAlarmItem> tags = new PHIObservableCollectionWpf<GAlarmItem>();
#if false // repeat of GAlarmTagEdit.2.cs
        private GAlarmItem selectedItem;
        private int selectedIndex;
#endif
        private DictionaryOfScreenTags dicScreenTags;
        private System.Windows.Visibility showControls;
        private bool doCompound = false;

        private PropertyChangedEventHandler propertyChangedHandler;

        private PropertyChangingEventHandler propertyChangingHandler;
#if false // repeat of GAlarmTagEdit.2.cs
        private bool isCommonPropertyEqual = true;
        private bool disposed;
#endif

        #region Constructors

#if false // repeat of GAlarmTagEdit.2.cs
        public GAlarmTagEdit()
        {
            this.SetNotificationChanges(false);
        }
#endif

        #endregion

#if false // repeat of GAlarmTagEdit.2.cs
        [Browsable(false)]
        public string TooltipAlarmTagConfig
        {
            get
            {
                // Null when tooltips are turned off in the project settings.
                if (ProjectSettingsHandler.ShowTooltip)
                {
                    return StringTable.PropertyGrid_Config_AlarmConfig_TagConfig;
                }

                return null;
            }
        }

        /// <summary>
        /// The flag is pushed only to the items present now. Items added later keep their own
        /// value.
        /// </summary>
        public bool InUndoRedo
        {
            get { return this.inUndoRedo; }

            set
            {
                this.inUndoRedo = value;
                foreach (GAlarmItem item in this.items)
                {
                    item.InUndoRedo = this.inUndoRedo;
                }
            }
        }
#endif

        #region INotifyPropertyChanged Members

#if false // repeat of GAlarmTagEdit.2.cs
        /// <summary>
        /// With subscribed false, the PropertyChanging handlers for the collection and each item
        /// are attached as well. With true, only the change and collection handlers are attached.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            this.initialized = subscribed;

            if (!this.initialized)
            {
                this.Items.RegisterOnPropertyChanging(this.PropertyItemChanging);
            }

            this.Items.RegisterOnCollectionChanged(this.ItemsCollectionChanged);

            foreach (GAlarmItem item in this.Items)
            {
                item.RegisterOnPropertyChanged(this.PropertyItemChanged);
                if (!this.initialized)
                {
                    item.RegisterOnPropertyChanging(this.PropertyItemChanging);
                }
            }
        }

        public void SetItemsNotificationChanges(GAlarmItem item = null)
        {
            if (item != null)
            {
                item.RegisterOnPropertyChanged(this.PropertyItemChanged);
                if (!this.initialized)
                {
                    item.RegisterOnPropertyChanging(this.PropertyItemChanging);
                }
            }
            else
            {
                foreach (GAlarmItem itemLocal in this.Items)
                {
                    itemLocal.RegisterOnPropertyChanged(this.PropertyItemChanged);
                    if (!this.initialized)
                    {
                        itemLocal.RegisterOnPropertyChanging(this.PropertyItemChanging);
                    }
                }
            }
        }
#endif

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetChanged("Items");
            // Only the first new item of an Add is hooked here. UpdateTags then rebuilds the
            // sorted view and raises AllTags.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems.Count > 0)
                {
                    GAlarmItem item = e.NewItems[0] as GAlarmItem;
                    if (item != null)
                    {
                        item.RegisterOnPropertyChanged(this.PropertyItemChanged);
                        if (!this.initialized)
                        {
                            item.RegisterOnPropertyChanging(this.PropertyItemChanging);
                        }
                    }
                }
            }

            this.UpdateTags();
        }

        private void PropertyItemChanging(object sender, PropertyChangingEventArgs e)
        {
            this.SetChanging("Items");
        }

        private void PropertyItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // ShowTagPicker changes are ignored, so toggling the picker does not mark Items as
            // changed.
            if (e.PropertyName != "ShowTagPicker")
            {
                this.SetChanged("Items");
            }
        }

#if false // repeat of GAlarmTagEdit.2.cs
        public PHIObservableCollectionWpf<GAlarmItem> Items
        {
            get { return this.items; }

            set
            {
                if (!this.IsEqual(value))
                {
                    // PropertyChanging is not raised while InUndoRedo is set, so replaying a step
                    // does not announce a new change.
                    if (!this.InUndoRedo)
                    {
                        this.SetChanging("Items");
                    }

                    this.items.UnregisterOnCollectionChanged(this.ItemsCollectionChanged);
                    this.items.UnregisterOnPropertyChanging(this.PropertyItemChanging);
                    this.items = value;
                    if (!this.initialized)
                    {
                        this.items.RegisterOnPropertyChanging(this.PropertyItemChanging);
                    }

                    this.items.RegisterOnCollectionChanged(this.ItemsCollectionChanged);
                    this.SetItemsNotificationChanges();
                    this.SetChanged("Items");
                }
            }
        }

        public PHIObservableCollectionWpf<GAlarmItem> AllTags
        {
            get
            {
                // A null check is needed because tags is not restored on deserialization. An empty
                // Items list is re-sorted on every read, and no change is raised here.
                if (this.tags == null || this.tags.Count == 0)
                {
                    this.UpdateTags(false);
                }

                return this.tags;
            }

            set
            {
                this.tags = value;
                this.SetChanged("AllTags");
            }
        }

        public void UpdateTags(bool setchanged = true)
        {
            // Items are copied into a new collection first because Sort removes entries from its
            // input. Items itself keeps its order.
            PHIObservableCollectionWpf<GAlarmItem> tags = new PHIObservableCollectionWpf<GAlarmItem>();
         
            foreach (GAlarmItem tag in this.Items)
            {
                tags.Add(tag);
            }
            
            tags = this.Sort(tags);

            this.tags = tags;
            
            if (setchanged)
            {
                this.SetChanged("AllTags");
            }
        }

        /// <summary>
        /// Rebuilds Items from the sorted tags, or from actualTags if given. With no argument, the
        /// sorted tags must already be built, for example by reading AllTags.
        /// </summary>
        public void UpdateItems(PHIObservableCollectionWpf<GAlarmItem> actualTags = null)
        {
            PHIObservableCollectionWpf<GAlarmItem> tmpItems = new PHIObservableCollectionWpf<GAlarmItem>();
            // CompoundDo is set only if it was not already on, and cleared only in that case, so a
            // caller's outer compound edit stays open.
            bool compound = this.CompoundDo;
            if (!compound)
            {
                this.CompoundDo = true;
            }

            // Built once from the cached screen tags and shared by every item in this pass.
            Dictionary<string, string> dicScreenTags = this.ConvertScreenTagDic();

            foreach (GAlarmItem item in actualTags == null ? this.tags : actualTags)
            {
                item.ScreenTagDic = dicScreenTags;
                // A non-null AllSelectedAux is copied into every alarm flag for the item's kind.
                // It is then reset to null so it is applied once only.
                if (item.AllSelectedAux != null)
                {
                    if (item.IsNumeric)
                    {
                        item.Hi = (bool)item.AllSelectedAux;
                        item.HiHi = (bool)item.AllSelectedAux;
                        item.Lo = (bool)item.AllSelectedAux;
                        item.LoLo = (bool)item.AllSelectedAux;
                        item.Deviation = (bool)item.AllSelectedAux;
                        item.Freeze = (bool)item.AllSelectedAux;
                        item.WatchDog = (bool)item.AllSelectedAux;
                        item.Enumeration = (bool)item.AllSelectedAux;
                    }
                    else if (item.IsBool)
                    {
                        item.True = (bool)item.AllSelectedAux;
                        item.False = (bool)item.AllSelectedAux;
                    }

                    item.AllSelectedAux = null;
                }

                tmpItems.Add(item);
            }

            // CompoundDo is turned off before Items is assigned, so that assignment is not part of
            // the compound edit.
            if (!compound)
            {
                this.CompoundDo = false;
            }

            this.Items = tmpItems;

            foreach (GAlarmItem item in this.Items)
            {
                item.RegisterOnPropertyChanged(this.PropertyItemChanged);
                if (!this.initialized)
                {
                    item.RegisterOnPropertyChanging(this.PropertyItemChanging);
                }

                item.SetChangedAllSelected();
            }
        }

        /// <summary>
        /// Groups items by TagType: Boolean, then Float, then Integer, then any other type
        /// (including null), each group sorted by TagName. For example Boolean "b", Float "x",
        /// Boolean "a", Integer "c" and String "d" come out as a, b, x, c, d. The input is emptied
        /// as items are moved out, so pass a copy.
        /// </summary>
        public PHIObservableCollectionWpf<GAlarmItem> Sort(PHIObservableCollectionWpf<GAlarmItem> toSort)
        {
            PHIObservableCollectionWpf<GAlarmItem> ordered = new PHIObservableCollectionWpf<GAlarmItem>();
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();

            List<string> boolList = new List<string>();
            List<string> floatList = new List<string>();
            List<string> integerList = new List<string>();
            List<string> normalList = new List<string>();

            foreach (GAlarmItem item in toSort)
            {
                if (item.TagType == "Boolean")
                    boolList.Add(item.TagName);
                else if (item.TagType == "Float")
                    floatList.Add(item.TagName);
                else if (item.TagType == "Integer")
                    integerList.Add(item.TagName);
                else
                    normalList.Add(item.TagName);
            }

            boolList.Sort();
            floatList.Sort();
            integerList.Sort();
            normalList.Sort();

            dict.Add("Boolean", boolList);
            dict.Add("Float", floatList);
            dict.Add("Integer", integerList);
            dict.Add("None", normalList);

            // Groups are emitted in the order their keys were added; a Dictionary with no removals
            // enumerates in insertion order.
            foreach (var key in dict.Keys)
            {
                List<string> listSorted = new List<string>();
                dict.TryGetValue(key, out listSorted);

                foreach (string itemName in listSorted)
                {
                    // Items are matched by TagName only. The first remaining item with that name
                    // is taken and removed, so duplicate names are each placed once, in their
                    // original order.
                    for (int i = 0; i < toSort.Count; i++)
                    {
                        if (toSort[i].TagName == itemName)
                        {
                            ordered.Add(toSort[i]);
                            toSort.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            return ordered;
        }

        public GAlarmItem SelectedItem
        {
            get { return this.selectedItem; }
            // The value is always taken while nothing is selected, even if it is null. Otherwise
            // an equal item (CompareTo 0) is ignored.
            set
            {
                if (this.selectedItem != null)
                {
                    if (this.selectedItem.CompareTo(value) == 0)
                    {
                        return;
                    }
                }

                this.selectedItem = value;
                this.SetChanged("SelectedItem");
                // GroupBoxVisibility is derived from SelectedItem, so it is raised with it.
                this.SetChanged("GroupBoxVisibility");
            }
        }

        public System.Windows.Visibility GroupBoxVisibility
        {
            get
            {
                if (this.SelectedItem == null)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                return System.Windows.Visibility.Visible;
            }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                if (this.selectedIndex == value)
                {
                    return;
                }
                
                this.selectedIndex = value;
                this.SetChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Refills the same collection instance, so handlers already on it stay attached. During
        /// undo/redo it refills even when the contents are equal, and without PropertyChanging.
        /// </summary>
        public void SetItems(PHIObservableCollectionWpf<GAlarmItem> items)
        {
            if (!this.IsEqual(items) || this.InUndoRedo)
            {
                // The index is saved before the refill and written back after it, keeping the
                // selected position.
                int index = this.SelectedIndex;
                if (!this.InUndoRedo)
                {
                    this.SetChanging("Items");
                }

                this.Items.SetCollection(items);
                this.SelectedIndex = index;
            }
        }
#endif

        /// <summary>
        /// Compares position by position with CompareTo. The same items in another order count as
        /// different, and collection must be non-null.
        /// </summary>
        private bool IsEqual(PHIObservableCollectionWpf<GAlarmItem> collection)
        {
            if (this.items.Count != collection.Count)
            {
                return false;
            }

            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.items[i].CompareTo(collection[i]) != 0)
                {
                    return false;
                }
            }

            return true;
        }

#if false // repeat of GAlarmTagEdit.2.cs
        public event ScreenTags getScreenTag;

        /// <summary>
        /// Any handler with the same method is removed first, so registering again never stacks
        /// duplicates. Matching is by method only, so the same method bound to another instance is
        /// removed too.
        /// </summary>
        public void RegisterOnGetScreenTag(ScreenTags handler)
        {
            if ((this.getScreenTag == null))
            {
                this.getScreenTag += handler;
            }
            else
            {
                this.UnregisterOnGetScreenTag(handler);
                this.getScreenTag += handler;
            }
        }

        public void UnregisterOnGetScreenTag(ScreenTags handler)
        {
            if ((this.getScreenTag != null))
            {
                Delegate[] delegs = this.getScreenTag.GetInvocationList();
                for (int c = 0; (c < delegs.Length); c++)
                {
                    Delegate d = delegs[c];
                    if ((d.Method == handler.Method))
                    {
                        this.getScreenTag -= (ScreenTags) (d);
                    }
                }
            }
        }

        /// <summary>
        /// With a handler attached, this reads fresh tags and pushes a converted copy to every
        /// item. Without one, it returns the last cached value, which may be null. With several
        /// handlers, only the last one's return value is kept.
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            get
            {
                if (this.getScreenTag != null)
                {
                    this.dicScreenTags = this.getScreenTag();

                    foreach (GAlarmItem item in Items)
                    {
                        item.ScreenTagDic = this.ConvertScreenTagDic();
                    }
                }

                return this.dicScreenTags;
            }
        }

        /// <summary>
        /// Skips empty names and keeps the first entry for a repeated name. Returns an empty
        /// dictionary when no screen tags are cached.
        /// </summary>
        public Dictionary<string, string> ConvertScreenTagDic()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (dicScreenTags != null)
            {
                foreach (ScreenTagItem item in this.dicScreenTags.Items)
                {
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        if (!dic.ContainsKey(item.Name))
                        {
                            dic.Add(item.Name, item.Type);
                        }
                    }
                }
            }

            return dic;
        }

        public System.Windows.Visibility IsVisible
        {
            get { return this.showControls; }
            set
            {
                if (this.showControls == value)
                {
                    return;
                }

                this.showControls = value;
                this.SetChanged("IsVisible");
            }
        }

        public bool CompoundDo
        {
            // The setter raises a change even when the value is the same, so listeners see every
            // start and end of a compound edit.
            get { return doCompound; }
            set
            {
                this.doCompound = value;
                this.SetChanged("CompoundDo");
            }
        }

        public List<GAlarmItem> InitialTags
        {
            get { return this.initialTags; }
        }
#endif

        #endregion

        #region dotNet Attributes

#if false // repeat of GAlarmTagEdit.2.cs's OnDeserialized (one OnDeserialized a type)
        /// <summary>
        /// Keeps a snapshot of the loaded items as InitialTags. The list is new, but it holds the
        /// same item objects.
        /// </summary>
        [OnDeserialized]
        private void CopyAlarms(StreamingContext context)
        {
            this.initialTags = this.items != null ? new List<GAlarmItem>(this.items) : new List<GAlarmItem>();
        }
#endif

        #endregion

        #region INotifyPropertyChanged Members

#if false // repeat of GAlarmTagEdit.2.cs
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler loc1;
                // Lock-free update: retries until no other thread has replaced the handler between
                // the read and the exchange.
                do
                {
                    loc1 = handler;
                    PropertyChangedEventHandler handlerNew = (PropertyChangedEventHandler) Delegate.Combine(loc1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, handlerNew, loc1);
                } while ((handler != loc1));
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler loc1;
                do
                {
                    loc1 = handler;
                    PropertyChangedEventHandler handlerNew = (PropertyChangedEventHandler) Delegate.Remove(loc1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChangedHandler, handlerNew, loc1);
                } while ((handler != loc1));
            }
        }

        protected void SetChanged(string prop)
        {
            if (this.propertyChangedHandler != null)
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Does nothing while the application is being validated. Otherwise a handler with the same
        /// method is removed first so it is never added twice.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            this.UnregisterOnPropertyChanged(handler);

            this.PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.propertyChangedHandler == null)
            {
                return;
            }

            Delegate[] invocationList = this.propertyChangedHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate op = invocationList[i];
                if (op.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler) (op);
                }
            }
        }
#endif

        #endregion

        #region INotifyPropertyChanging Members

#if false // repeat of GAlarmTagEdit.2.cs
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = this.propertyChangingHandler;
                PropertyChangingEventHandler loc1;
                do
                {
                    loc1 = handler;
                    PropertyChangingEventHandler handlerNew = (PropertyChangingEventHandler) Delegate.Combine(loc1, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref this.propertyChangingHandler, handlerNew,
                        loc1);
                } while ((handler != loc1));
            }
            remove
            {
                PropertyChangingEventHandler handler = this.propertyChangingHandler;
                PropertyChangingEventHandler loc1;
                do
                {
                    loc1 = handler;
                    PropertyChangingEventHandler handlerNew =
                        (PropertyChangingEventHandler) Delegate.Remove(loc1, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref this.propertyChangingHandler, handlerNew,
                        loc1);
                } while ((handler != loc1));
            }
        }

        protected void SetChanging(string prop)
        {
            if (this.propertyChangingHandler != null)
            {
                this.propertyChangingHandler(this, new PropertyChangingEventArgs(prop));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            this.UnregisterOnPropertyChanging(handler);

            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.propertyChangingHandler != null)
            {
                Delegate[] invocationList = this.propertyChangingHandler.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate op = invocationList[i];
                    if (op.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler) (op);
                    }
                }
            }
        }
#endif

        #endregion

#if false // repeat of GAlarmTagEdit.2.cs
        public object Clone()
        {
            GAlarmTagEdit clone = new GAlarmTagEdit();
            clone.SetItems(this.Items);
            return clone;
        }

        /// <summary>
        /// Only tests equality: 0 means the same items in the same order, and every other case,
        /// including a null or foreign object, returns 1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            GAlarmTagEdit gr = obj as GAlarmTagEdit;
            if (gr == null)
            {
                return 1;
            }

            if (!gr.IsEqual(this.Items))
            {
                return 1;
            }

            return 0;
        }

        public void SetValue(Object newValue, string propertyName)
        {
            GAlarmTagEdit aux = newValue as GAlarmTagEdit;
            if (aux == null)
            {
                return;
            }

            // Selection state belongs to one view and is not copied. Any other property name
            // copies the whole item list.
            if (propertyName == "SelectedItem" || propertyName == "GroupBoxVisibility")
            {
                return;
            }

            this.SetItems(aux.Items);
        }

        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual == value)
                {
                    return;
                }

                this.isCommonPropertyEqual = value;
                this.SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                // An empty list has no error.
                foreach (GAlarmItem item in this.items)
                {
                    if (item.HasError)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "",
            string fileName = "", string filePath = "")
        {
            bool isOk = true;

            foreach (GAlarmItem item in this.items)
            {
                // &= keeps validating every item, so all errors are collected, not just the first.
                isOk &= item.Validate(ref errors, propertyName, objectName, fileName);
            }

            return isOk;
        }

        public void UpdateTooltip()
        {
            this.SetChanged("TooltipName");
        }
#endif

        #region IDisposable Membres

#if false // repeat of GAlarmTagEdit.2.cs
        /// <summary>
        /// Tool Disposes;
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
#endif

        #endregion

        #region IDisposable Members

#if false // repeat of GAlarmTagEdit.2.cs
        /// <summary>
        /// Base Dispose Method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing. After disposal Items is null.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.items != null)
                {
                    this.items.UnregisterOnCollectionChanged(this.ItemsCollectionChanged);
                    this.items.UnregisterOnPropertyChanging(this.PropertyItemChanging);

                    for (int index = 0; index < this.items.Count; index++)
                    {
                        this.items[index].UnregisterOnPropertyChanging(this.PropertyItemChanging);
                        this.items[index].UnregisterOnPropertyChanged(this.PropertyItemChanged);
                        this.items[index] = null;
                    }

                    this.items.Clear();
                    this.items = null;
                }

                // The dictionary last returned by the getScreenTag handler is disposed here.
                if (this.dicScreenTags != null)
                {
                    this.dicScreenTags.Dispose();
                    this.dicScreenTags = null;
                }
            }

            this.disposed = true;
        }
#endif

        #endregion
    }
}
