/*
 * Holds an editable, serializable list of screen tags, each pairing a name and type with a change
 * script, and keeps an unnamed row at the end so a grid always has a slot for a new entry. Edits
 * to any item, its script or the collection are passed on as PropertyChanging/PropertyChanged for
 * "Items", so an owner can track changes. StartDic or SetEvents wires the per-item handlers after
 * construction or deserialization, and items added later are wired by the CollectionChanged
 * handler. When an item reports an update, a name-to-type map is rebuilt and pushed to TagPicker
 * and ConfigHelper.AutoCompleteScreenTags. Dispose unhooks these handlers and releases the items.
 */
using ConfigSuite.Configuration;
using Editors;
using Editors.Controls;
using Editors.Properties.Events;
using Kernel.Logic;
using WPFHelpers.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "DictionaryOfScreenTags")]
    public class DictionaryOfScreenTags : INotifyPropertyChanged, INotifyPropertyChanging
	{
        /// <summary>
        /// DataContract deserialization does not run the constructor, so Items is null when the
        /// data has no "Items" member, and a single blank row is created. Otherwise each item
        /// lacking OnChangeScript gets a new GLogic, because StartDic registers on that script
        /// without checking it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Items == null)
            {
                Items = new PHIObservableCollectionWpf<ScreenTagItem>
                {
                    new ScreenTagItem("", "", null)
                };
            }
            else
            {
                foreach (var item in Items)
                {
                    if (item.OnChangeScript == null)
                    {
                        item.OnChangeScript = new GLogic();
                    }
                }
            }
        }

        public DictionaryOfScreenTags()
        {
		   // The seed row has an empty name and a null type. EnsureBlankItem adds its own
		   // "Generic" blank only when the last row has a name.
		   Items = new PHIObservableCollectionWpf<ScreenTagItem>
		                 {
		                     new ScreenTagItem("", "", null)
		                 };
		}

        /// <summary>
        /// EnsureBlankItem runs before the loop, so an appended blank row is wired as well. Types
        /// are normalised from forward slashes to backslashes, e.g. "A/B" becomes "A\B". A null
        /// type is left unchanged.
        /// </summary>
        public void StartDic()
        {
            if (items == null)
            {
                items = new PHIObservableCollectionWpf<ScreenTagItem>
                {
                    new ScreenTagItem("", "", null)
                };
            }
            EnsureBlankItem();
            foreach (ScreenTagItem item in Items)
            {
                if (item.Type != null && item.Type.Contains("/"))
                {
                    item.Type = item.Type.Replace("/", @"\");
                }

                item.RegisterUpdateItemsEvent(OnItemsUpdated);
                item.RegisterOnPropertyChanging(Item_PropertyChanging);
                item.RegisterOnPropertyChanged(Item_PropertyChanged);

                item.OnChangeScript.RegisterOnPropertyChanging(Item_PropertyChanging);
                item.OnChangeScript.RegisterOnPropertyChanged(Item_PropertyChanged);
            }
            Items.RegisterOnPropertyChanging(Items_PropertyChanging);

		    Items.CollectionChanged += Items_CollectionChanged;
		}

        /// <summary>
        /// A change notification is raised for every action, including remove and reset. Only adds
        /// are wired, and only the first entry of NewItems.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("Items");
            if(e.Action != NotifyCollectionChangedAction.Add)
                return;


            var item = e.NewItems![0] as ScreenTagItem;

            item!.RegisterUpdateItemsEvent(OnItemsUpdated);
            item.RegisterOnPropertyChanging(Item_PropertyChanging);
            item.RegisterOnPropertyChanged(Item_PropertyChanged);

            item.OnChangeScript.RegisterOnPropertyChanging(Item_PropertyChanging);
            item.OnChangeScript.RegisterOnPropertyChanged(Item_PropertyChanged);
        }

        /// <summary>
        /// Re-registers item and script handlers like StartDic does and fills in a missing
        /// OnChangeScript. It does not normalise types or subscribe to the collection's own events.
        /// </summary>
        public void SetEvents()
		{
			 foreach (ScreenTagItem i in this.Items)
              {
                  i.RegisterUpdateItemsEvent(OnItemsUpdated);
                  i.RegisterOnPropertyChanging(Item_PropertyChanging);
                  i.RegisterOnPropertyChanged(Item_PropertyChanged);
                  if (i.OnChangeScript == null)
                  {
                      i.OnChangeScript = new GLogic();
                  }
                  i.OnChangeScript.RegisterOnPropertyChanging(Item_PropertyChanging);
                  i.OnChangeScript.RegisterOnPropertyChanged(Item_PropertyChanged);
			  }
		}

		private void Item_PropertyChanging(object a, PropertyChangingEventArgs b)
        {
            SetChanging("Items");
        }

        private void Item_PropertyChanged(object a, PropertyChangedEventArgs b)
        {
            SetChanged("Items");
        }

        /// <summary>
        /// While EnsureBlankItem appends its padding row, addingBlankItem is true, so that internal
        /// add raises no Changing notification.
        /// </summary>
        private void Items_PropertyChanging(object a, PropertyChangingEventArgs b)
        {
            if (addingBlankItem)
            {
                return;
            }
            SetChanging("Items");
        }

        /// <summary>
        /// A null item is ignored. Removing the trailing blank row leaves a named row last, so
        /// EnsureBlankItem appends a fresh blank.
        /// </summary>
        public void Delete(ScreenTagItem item)
        {
            if (item != null)
            {
                items.Remove(item);
                EnsureBlankItem();
                SetChanged("Items");
            }
        }

        /// <summary>
        /// Runs when an item signals an update. The rebuilt map skips empty names, and the first
        /// occurrence of a duplicate name wins. E.g. rows A/Integer, A/Float and an unnamed Generic
        /// row give {A: Integer}.
        /// </summary>
        private void OnItemsUpdated()
        {
            EnsureBlankItem();
            SetChanged("Items");
            var dictionary = new Dictionary<string, string>();
            foreach (ScreenTagItem i in Items)
            {
                if (!string.IsNullOrEmpty(i.Name) && !dictionary.ContainsKey(i.Name))
                {
                    dictionary.Add(i.Name, i.Type);
                }
            }
            TagPicker.RaiseEvent(dictionary);
            ConfigHelper.AutoCompleteScreenTags = dictionary;
        }

        public PHIObservableCollectionWpf<ScreenTagItem> Items
        {
            get => this.items;
            set => this.items = value;
        }

        /// <summary>
        /// Builds a new dictionary on each read with the same rules as OnItemsUpdated. Keys use the
        /// default case-sensitive comparer, so "a" and "A" are both kept, unlike the
        /// case-insensitive lookup in GetItemType.
        /// </summary>
        public Dictionary<string, string> Dic
        {
            get
            {
                var dictionary = new Dictionary<string, string>();
                foreach (ScreenTagItem i in Items)
                {
                    if (!string.IsNullOrEmpty(i.Name) && !dictionary.ContainsKey(i.Name))
                    {
                        dictionary.Add(i.Name, i.Type);
                    }
                }
                return dictionary;
            }
        }

        public Visibility ScriptVisibility
        {
            get => this.scriptVisibility;
            set
            {
                this.scriptVisibility = value;
                SetChanged("ScriptVisibility");
            }
        }

        /// <summary>
        /// An empty list gets no row. Only the last item's Name is checked, so unnamed rows earlier
        /// in the list do not prevent a new blank from being added.
        /// </summary>
        private void EnsureBlankItem()
        {
            if (items.Count > 0)
            {
                if (!string.IsNullOrEmpty(items[this.items.Count - 1].Name))
                {
                    var item = new ScreenTagItem("", "Generic", null);
                    addingBlankItem = true;
                    items.Add(item);
                    addingBlankItem = false;
                    // Raised as a separate property name so listeners can tell padding apart from
                    // ordinary edits to Items.
                    SetChanged("BlankScreenTagItem");
                }
            }
        }

        public void GetLogics(IList<ILogicalUnit> units)
        {
            if (Items != null)
            {
                foreach (ScreenTagItem i in Items)
                {
                    i.GetLogics(units);
                }
            }
        }

		public WindowType WindowType
        {
            get => this.windowType;
            set => this.windowType = value;
        }

        /// <summary>
        /// The flag is copied to each current item. Items added afterwards keep their own value.
        /// </summary>
        public bool InUndoRedo
        {
            get => this.inUndoRedo;
            set
            {
                this.inUndoRedo = value;
                foreach (ScreenTagItem i in Items)
                {
                    i.InUndoRedo = this.inUndoRedo;
                }
            }
        }

		public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Any existing subscription with the same method is removed before adding, so repeated
        /// registration leaves one subscription per method.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
            {
                PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Matching compares only Delegate.Method and ignores Target, so the same method bound to
        /// another instance is removed too.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] invocationList = PropertyChanged.GetInvocationList();
                int i = 0;
                while (i < invocationList.Length)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Names are matched case-insensitively through ToUpper, and the first match decides. E.g.
        /// an item "Speed" of type "Float" queried as "speed" returns "double". An unknown type or
        /// no matching name gives "var".
        /// </summary>
        public string GetItemType(string name)
        {
            string result = "var";
            foreach (ScreenTagItem i in Items)
            {
                if (i.Name.ToUpper().Equals(name.ToUpper()))
                {
                    string type = i.Type;
                    if (type == "Generic")
                    {
                        result = "var";
                    }
                    else if (type == "Integer")
                    {
                        result = "int";
                    }
                    else if (type == "Float")
                    {
                        result = "double";
                    }
                    else if (type == "Boolean")
                    {
                        result = "bool";
                    }
                    else if (type == "DateTime")
                    {
                        result = "DateTime";
                    }
                    else if (type == "String")
                    {
                        result = "string";
                    }
                    break;
                }
            }
            return result;
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Uses the same method-based deduplication as RegisterOnPropertyChanged.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
            else
            {
                PropertyChanging += handler;
            }
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] invocationList = PropertyChanging.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                    }
                }
            }
        }

  	    /// <summary>
  	    /// Finalization is suppressed after the managed cleanup in Dispose(true).
  	    /// </summary>
  	    public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes later calls no-ops. Each item is unhooked from this object's
        /// handlers. Only items whose OnChangeScript is non-null are then disposed and nulled.
        /// Afterwards the list is cleared and Items returns null, so members that enumerate Items
        /// throw NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (items != null)
                {
                    items.UnregisterOnPropertyChanging(Items_PropertyChanging);
                    items.UnregisterOnCollectionChanged(Items_CollectionChanged);
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i].UnregisterUpdateItemsEvent(OnItemsUpdated);
                        items[i].UnregisterOnPropertyChanging(Item_PropertyChanging);
                        items[i].UnregisterOnPropertyChanged(Item_PropertyChanged);
                        if (items[i].OnChangeScript != null)
                        {
                            items[i].OnChangeScript.UnregisterOnPropertyChanging(Item_PropertyChanging);
                            items[i].OnChangeScript.UnregisterOnPropertyChanged(Item_PropertyChanged);
                            items[i].Dispose();
                            items[i] = null;
                        }
                    }
                    items.Clear();
                    items = null;
                }
            }

            disposed = true;
        }

		/// <summary>
		/// Only this field is a data member, so ScriptVisibility, WindowType, InUndoRedo and the
		/// flags start at their defaults after deserialization.
		/// </summary>
		[DataMember(Name = "Items")]
		private PHIObservableCollectionWpf<ScreenTagItem> items;
        private Visibility scriptVisibility;
        private bool addingBlankItem;
        private WindowType windowType;
        private bool inUndoRedo;
       private bool disposed;
	}
}
