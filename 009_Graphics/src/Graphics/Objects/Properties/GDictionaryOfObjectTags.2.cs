/*
 * Keeps a serializable list of name/value tag items for a graphic object. Change events from each
 * item and from the list are forwarded to this object's own PropertyChanging and PropertyChanged
 * subscribers. Whenever an item reports an update, the current name-to-value map is pushed to
 * TagPicker. The constructor and OnDeserialized only create a list holding one empty item and
 * attach no handlers, so StartDic must run before item changes are forwarded. ResetDic rebuilds or
 * patches the list with InUndoRedo raised and then rewires it through StartDic, while Dispose
 * detaches the handlers and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Editors.Controls;
using System.Runtime.Serialization;
using System.ComponentModel;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only itemsField is a data member, so the flags and every event subscription are left out of
    /// serialization.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="GDictionaryOfObjectTags")]
    public class GDictionaryOfObjectTags : INotifyPropertyChanged, INotifyPropertyChanging, IComparable
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "Items")]
        private PHIObservableCollectionWpf<ObjectTagItem> itemsField;
        private bool inUndoRedoField = false;
        private bool _updating = false;

        private bool _disposed = false;

        public delegate GView GetGviewHandler();

        public event GetGviewHandler GetGviewEvent;

        public GView GetGview()
        {
            // The event is copied to a local so that an unsubscribe between the null check and the
            // call cannot null it; with no subscriber the result is null, and with several the
            // last delegate's return value wins.
            GetGviewHandler del = GetGviewEvent;

            if (del != null)
            {
                return del();
            }
            return null;
        }

        /// <summary>
        /// Subscriptions are matched by Method alone, so a handler for the same method on a
        /// different instance replaces the earlier one, leaving at most one subscription per
        /// method.
        /// </summary>
        public void RegisterGetGviewEvent(GetGviewHandler handler)
        {
            Delegate[] targets = GetGviewEvent?.GetInvocationList();

            if (targets == null)
            {
                GetGviewEvent += handler;
                return;
            }

            // Remove any previous subscription of the same method before adding it again.
            for (int i = 0; i < targets.Length; i++)
            {
                Delegate target = targets[i];
                if (target.Method == handler.Method)
                {
                    GetGviewEvent -= (GetGviewHandler)target;
                }
            }

            GetGviewEvent += handler;
        }

        /// <summary>
        /// Every subscription whose method matches is removed, whatever instance it was bound to.
        /// </summary>
        public void UnregisterGetGviewEvent(GetGviewHandler handler)
        {
            // If there are no targets, then we don't have to do anything
            Delegate[] targets = GetGviewEvent?.GetInvocationList();
            if (targets == null)
                return;

            // Loop through the targets and remove the target
            // from the event subscription
            for (int i = 0; i < targets.Length; i++)
            {
                Delegate target = targets[i];

                // Does this target instance have a method pointer to
                // the one we want to remove
                if (target.Method == handler.Method)
                {
                    GetGviewEvent -= (GetGviewHandler)target;
                }
            }
        }

        public GDictionaryOfObjectTags()
        {
            Items = new PHIObservableCollectionWpf<ObjectTagItem>();
            // A new object starts with one empty placeholder item rather than an empty list.
            Items.Add(new ObjectTagItem());
        }

        public void StartDic()
        {
            // The check reads the field, not Items, because the Items getter hands back a fresh
            // unstored collection when the field is null.
            if (itemsField == null)
            {
                Items = new PHIObservableCollectionWpf<ObjectTagItem>();
                Items.Add(new ObjectTagItem());
            }

            foreach (var dictionary in Items)
            {
                dictionary.RegisterUpdateItemsEvent(ObjectTagUpdateMethod);
                dictionary.RegisterOnPropertyChanging(Object_OnPropertyChanging);
                dictionary.RegisterOnPropertyChanged(Object_OnPropertyChanged);
            }

            Items.RegisterOnPropertyChanging(Items_OnPropertyChanging);
            Items.CollectionChanged += mc_CollectionChanged;
        }

        /// <summary>
        /// With changeExistingItems, values are copied by name onto the current items, and no item
        /// is added or removed. Otherwise a new list of copies is built, but only when obj is
        /// non-null. For example, current [a=1,b=2] with newItems [b=5,c=7] gives [a=1,b=5] in the
        /// first case and [b=5,c=7] in the second. A null newItems or null obj yields an empty list
        /// with no placeholder.
        /// </summary>
        public void ResetDic(List<ObjectTagItem> newItems,IGraphicObject obj, bool changeExistingItems = false)
        {
            // While the flag is set, the changing handlers stay silent, so copying values raises
            // no Items PropertyChanging.
            InUndoRedo = true;
            
            PHIObservableCollectionWpf<ObjectTagItem> dictionary = new PHIObservableCollectionWpf<ObjectTagItem>();

            if (newItems != null)
            {
                if (changeExistingItems)
                {
                    dictionary = itemsField;
                    foreach (ObjectTagItem property in newItems)
                    {
                        // Find returns the first item with that name, so later duplicates in the
                        // current list keep their old values.
                        ObjectTagItem p = dictionary.Find((o) => o.Name == property.Name);
                        if (p != null)
                        {
                            p.Value = property.Value;
                        }
                    }
                }
                else
                {
                    foreach (ObjectTagItem property in newItems)
                    {
                        if (obj != null)
                            dictionary.Add(new ObjectTagItem(property.Name, property.Value));
                    }
                }
            }
            

            itemsField = dictionary;

            // By this point the field holds the new list, so the flag is cleared on that list's
            // items.
            InUndoRedo = false;
            
            // StartDic wires the new list's items and the list itself; an empty list stays empty,
            // because the placeholder is added only when the field is null.
            StartDic();
            SetChanged("Items");
        }

        /// <summary>
        /// Items is always raised, while ObjectTagValue is raised only when Updating is false. On
        /// Add, only NewItems[0] gets the three item handlers wired. Other actions raise just these
        /// notifications.
        /// </summary>
        private void mc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)//per rilevare le modifiche tramite interfaccia
        {
            SetChanged("Items");
            if (!Updating)
            {
                SetChanged("ObjectTagValue");
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    (e.NewItems[0] as ObjectTagItem).RegisterUpdateItemsEvent(ObjectTagUpdateMethod);
                    (e.NewItems[0] as ObjectTagItem).RegisterOnPropertyChanging(Object_OnPropertyChanging);
                    (e.NewItems[0] as ObjectTagItem).RegisterOnPropertyChanged(Object_OnPropertyChanged);
                    break;
            }
        }

        /// <summary>
        /// Re-wires the three item handlers on the current items without touching the list's own
        /// handlers.
        /// </summary>
        public void SetEvents()
        {
            foreach (ObjectTagItem obj in Items)
            {
                obj.RegisterUpdateItemsEvent(ObjectTagUpdateMethod);
                obj.RegisterOnPropertyChanging(Object_OnPropertyChanging);
                obj.RegisterOnPropertyChanged(Object_OnPropertyChanged);
            }
        }

        private void Object_OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (InUndoRedo) return;
            SetChanging("Items");
        }

        private void Items_OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (InUndoRedo) return;
            SetChanging("Items");
        }

        /// <summary>
        /// A change to an item's Value maps to ObjectTagValue, and a change to any other property
        /// maps to UserObjectTags.
        /// </summary>
        private void Object_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                SetChanged("ObjectTagValue");
            }
            else
            {
                SetChanged("UserObjectTags");
            }
        }

        /// <summary>
        /// Items with a null or empty name are skipped. When two items share a non-empty name, the
        /// later item's value is sent to the picker.
        /// </summary>
        private void ObjectTagUpdateMethod()
        {
            SetChanged("Items");
            Dictionary<string,string> dic = new Dictionary<string, string>();
            foreach (ObjectTagItem o in Items)
            {
                if (string.IsNullOrEmpty(o.Name)) continue;
                dic[o.Name] = o.Value;
            }
            // The map sent here is freshly built on each call, so receivers never see later edits
            // through it.
            TagPicker.RaiseEvent(dic);
        }

        public PHIObservableCollectionWpf<ObjectTagItem> Items
        {
            // When the field is null, each read returns a new empty collection, so items added to
            // it are not kept.
            get => itemsField ?? new PHIObservableCollectionWpf<ObjectTagItem>();
            set => itemsField = value;
        }

        public Dictionary<string, string> Dic
        {
            get
            {
                // The map is rebuilt on every read, and unnamed items are left out. Add throws
                // ArgumentException when two items share a non-empty name, unlike
                // ObjectTagUpdateMethod, where the later value wins.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (ObjectTagItem objectTagItem in Items)
                {
                    if (string.IsNullOrEmpty(objectTagItem.Name))
                        continue;
                    dic.Add(objectTagItem.Name, objectTagItem.Value);
                }

                return dic;
            }
        }

        public bool InUndoRedo
        {
            get => inUndoRedoField;
            // The setter pushes the flag to every item in the current list, reading the field
            // directly.
            set
            {
                inUndoRedoField = value;
                foreach (var item in itemsField)
                {
                    item.InUndoRedo = inUndoRedoField;
                }
            }
        }

        public bool Updating
        {
            get => _updating;
            // Setting the same value is a no-op; the flag only decides whether
            // mc_CollectionChanged raises ObjectTagValue.
            set
            {
                if (value == _updating)
                    return;

                _updating = value;
            }
        }

        //INotifyPropertyChanged properties
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// Uses the same method-based matching as RegisterGetGviewEvent, so re-registering a method
        /// replaces its earlier subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            Delegate[] targets = PropertyChanged?.GetInvocationList();

            if (targets == null) return;

            foreach (Delegate target in targets)
            {
                if (target.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)target;
                }
            }
        }


        //INotifyPropertyChanging properties
        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
            }
        }
        /// <summary>
        /// Same replace-by-method rule as RegisterOnPropertyChanged, applied to PropertyChanging.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
            {
                PropertyChanging += handler;
            }
            else
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            Delegate[] targets = PropertyChanging?.GetInvocationList();

            if (targets == null) return;

            foreach (Delegate target in targets)
            {
                if (target.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)target;
                }
            }
        }

        //IComparable
        public int CompareTo(object obj)
        {
            // The result is only 0 for equal or 1 for different, never negative. Item counts are
            // compared first, then named-entry counts, then each named entry here must exist in
            // other with an ordinally equal value. For example, [a=1, ""=x] against [a=1, b=2] has
            // 2 items each, but 1 named entry against 2, so it returns 1.
            GDictionaryOfObjectTags other = obj as GDictionaryOfObjectTags;
            if (other == null) return 1;
            if (Items.Count != other.Items.Count) return 1;
            if (Dic.Count != other.Dic.Count) return 1;

            foreach (ObjectTagItem objectTag in Items)
            {
                if (string.IsNullOrEmpty(objectTag.Name)) continue;
                if (!other.Dic.ContainsKey(objectTag.Name) || !string.Equals(other.Dic[objectTag.Name], objectTag.Value))
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// DataContract deserialization does not run the constructor, so a missing list is replaced
        /// here by one holding an empty item. Handlers still need StartDic.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializedAttribute()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (itemsField == null)
            {
                itemsField = new PHIObservableCollectionWpf<ObjectTagItem>();
                itemsField.Add(new ObjectTagItem());
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once.
            if (_disposed) return;

            if (disposing)
            {
                // The list's own handlers are detached first, then each item's update and changing
                // handlers. After that, each slot is nulled and the list is cleared and dropped.
                if (itemsField != null)
                {
                    itemsField.UnregisterOnPropertyChanging(Items_OnPropertyChanging);
                    itemsField.UnregisterOnCollectionChanged(mc_CollectionChanged);

                    for (int i = 0; i < itemsField.Count; i++)
                    {
                        itemsField[i].UnregisterUpdateItemsEvent(ObjectTagUpdateMethod);
                        itemsField[i].UnregisterOnPropertyChanging(Object_OnPropertyChanging);
                        itemsField[i] = null;
                    }
                    itemsField.Clear();

                    itemsField = null;
                }
            }

            _disposed = true;
        }
    }
}
