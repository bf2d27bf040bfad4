/*
 * Keeps an editable list of screen tag items (name, type and an on-change script) that is
 * serialized under "Items", bound to a grid, and always ends with one blank row for new entries.
 * After construction or deserialization, StartDic (or SetEvents) hooks each item so that item and
 * script changes are forwarded as "Items" changing and changed notifications on this object. Item
 * updates call UpdateItems, which restores the blank row and publishes a name-to-type map to
 * TagPicker and ConfigHelper. Dispose detaches those handlers and empties the list.
 */
namespace Graphics.Objects.Properties;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Kernel;
using Kernel.Logic;
using ConfigSuite;
using ConfigSuite.Configuration;
using Editors.Controls;
using System.Collections.Specialized;
using System.ComponentModel;
using WPFHelpers.Collections;
using System.Runtime.Serialization;

#nullable disable

[DataContract(Name = "DictionaryOfScreenTags")]
public class DictionaryOfScreenTags : INotifyPropertyChanged, INotifyPropertyChanging
{
    /// <summary>
    /// Only this field is a data member, so script visibility, window type and the editing and undo
    /// flags start at their defaults after deserialization.
    /// </summary>
    [DataMember(Name = "Items")]
    PHIObservableCollectionWpf<ScreenTagItem> items;

    Visibility script;

    /// <summary>
    /// Set only while BlankScreenTagItem adds its row, so OnPropertyChanging does not forward the
    /// collection's own changing event for it.
    /// </summary>
    bool isEditing;
    WindowType windowType;

    /// <summary>
    /// Stored here and pushed down to every current item by the InUndoRedo setter.
    /// </summary>
    bool isUndoRedo;

    /// <summary>
    /// Backing delegates for the two events; the event accessors update them with compare-exchange
    /// loops, and SetChanged and SetChanging invoke them.
    /// </summary>
    PropertyChangedEventHandler propertyChanged;
    PropertyChangingEventHandler propertyChanging;

    /// <summary>
    /// Makes Dispose(bool) do its work only once.
    /// </summary>
    bool disposedValue = false;

    /// <summary>
    /// Deserialized method. Creates new Collection instance.
    /// </summary>
    [OnDeserialized]
    void OnDeserialized(StreamingContext c)
    {
        // Data contract deserialization does not run the constructor, so a missing list is
        // replaced by the same single blank row the constructor creates.
        if (Items == null)
        {
            Items = new PHIObservableCollectionWpf<ScreenTagItem>
            {
                new ScreenTagItem("", "", null),
            };
        }

        // Gives every item a script object so that later registration on OnChangeScript has
        // something to attach to.
        foreach (ScreenTagItem item in Items)
        {
            if (item.OnChangeScript == null)
            {
                item.OnChangeScript = new GLogic();
            }
        }
    }

    /// <summary>
    /// Constructor that sets new collection as items.
    /// </summary>
    public DictionaryOfScreenTags()
    {
        // One row with an empty name is the blank placeholder; BlankScreenTagItem adds another
        // only when the last row has a name.
        items = new PHIObservableCollectionWpf<ScreenTagItem>
            {
                new ScreenTagItem("", "", null),
            };
    }

    /// <summary>
    /// Needed the strt the dictionary for the data context of the datagrid.
    /// </summary>
    public void StartDic()
    {
        if (this.items == null)
        {
            this.items = new PHIObservableCollectionWpf<ScreenTagItem>();
            this.items.Add(new ScreenTagItem("", "", null));
        }

        // Runs before CollectionChanged is subscribed, so a row added here raises no
        // OnCollectionChanged; the loop below hooks it like every other item.
        this.BlankScreenTagItem();

        if (this.Items != null)
        {
            IEnumerator<ScreenTagItem> enumerator = this.Items.GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    ScreenTagItem current = enumerator.Current;

                    // Normalizes path separators in the type, e.g. "Folder/Tag" becomes
                    // "Folder\Tag".
                    if (current.Type != null && current.Type.Contains("/"))
                    {
                        current.Type = current.Type.Replace("/", "\\");
                    }

                    // To update the items when they change.
                    current.RegisterUpdateItemsEvent(this.UpdateItems);
                    // Changing events from the item and its script go to OverridePropertyChanged,
                    // changed events go to OnPropertyChanged; both are re-raised as "Items" on
                    // this object.
                    current.RegisterOnPropertyChanging(this.OverridePropertyChanged);
                    current.RegisterOnPropertyChanged(this.OnPropertyChanged);
                    current.OnChangeScript.RegisterOnPropertyChanging(this.OverridePropertyChanged);
                    current.OnChangeScript.RegisterOnPropertyChanged(this.OnPropertyChanged);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        // add event handler.
        this.Items.RegisterOnPropertyChanging(this.OnPropertyChanging);
        // Each call adds another subscription with +=, so calling StartDic twice makes every
        // collection change handled twice.
        this.Items.CollectionChanged += this.OnCollectionChanged;
    }

    void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Raised for every collection action, before any new item is hooked.
        this.SetChanged("Items");

        // Only the first entry of NewItems is hooked; other actions such as Remove just raise the
        // notification above.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            var MyObject = e.NewItems[0] as ScreenTagItem;
            MyObject.RegisterUpdateItemsEvent(this.UpdateItems);
            MyObject.RegisterOnPropertyChanging(this.OverridePropertyChanged);
            MyObject.RegisterOnPropertyChanged(this.OnPropertyChanged);
            MyObject.OnChangeScript.RegisterOnPropertyChanging(this.OverridePropertyChanged);
            MyObject.OnChangeScript.RegisterOnPropertyChanged(this.OnPropertyChanged);
        }
    }

    /// <summary>
    /// Hooks the same item and script handlers as StartDic and creates a missing script first, but
    /// does not add the blank row, normalize types or subscribe to the collection.
    /// </summary>
    public void SetEvents()
    {
        foreach (ScreenTagItem current in this.Items)
        {
            // To update the items when they change.
            current.RegisterUpdateItemsEvent(this.UpdateItems);
            current.RegisterOnPropertyChanging(this.OverridePropertyChanged);
            current.RegisterOnPropertyChanged(this.OnPropertyChanged);

            if (current.OnChangeScript == null)
            {
                current.OnChangeScript = new GLogic();
            }

            current.OnChangeScript.RegisterOnPropertyChanging(this.OverridePropertyChanged);
            current.OnChangeScript.RegisterOnPropertyChanged(this.OnPropertyChanged);
        }
    }

    /// <summary>
    /// Despite its name this handles changing events: any item or script change about to happen
    /// becomes an "Items" changing notification.
    /// </summary>
    void OverridePropertyChanged(object sender, PropertyChangingEventArgs e)
    {
        this.SetChanging("Items");
    }

    void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        this.SetChanged("Items");
    }

    /// <summary>
    /// Keeps a trailing blank row: with rows "A", "" nothing is added; with rows "A", "B" a third
    /// row named "" with type "Generic" is appended. An empty list gets no row.
    /// </summary>
    void BlankScreenTagItem()
    {
        if (this.items.Count > 0)
        {
            if (!string.IsNullOrEmpty(this.items[this.items.Count - 1].Name))
            {
                var newitem = new ScreenTagItem("", "Generic", null);
                this.isEditing = true;
                this.items.Add(newitem);
                this.isEditing = false;

                // The notification uses the name "BlankScreenTagItem" rather than "Items".
                this.SetChanged("BlankScreenTagItem");
            }
        }
    }

    /// <summary>
    /// Registered on the collection itself in StartDic; it is the only handler that honours
    /// isEditing.
    /// </summary>
    void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
    {
        if (this.isEditing)
        {
            return;
        }

        this.SetChanging("Items");
    }

    /// <summary>
    /// Method to update names of editor.
    /// </summary>
    void UpdateItems()
    {
        // Items call this through RegisterUpdateItemsEvent; it first restores the blank row so
        // that naming the last row opens a new one.
        this.BlankScreenTagItem();

        this.SetChanged("Items");

        // Builds a name-to-type map where the first row with a name wins: rows A:Integer, A:String
        // and "" give {A: Integer}.
        var dic = new Dictionary<string, string>();

        foreach (var item in this.Items)
        {
            if (!string.IsNullOrEmpty(item.Name))
            {
                // needed otherwise there are duplicates.
                if (!dic.ContainsKey(item.Name))
                {
                    dic.Add(item.Name, item.Type);
                }
            }
        }

        // The same map object is handed to TagPicker and stored as
        // ConfigHelper.AutoCompleteScreenTags.
        TagPicker.RaiseEvent(dic);
        ConfigHelper.AutoCompleteScreenTags = dic;
    }

    public PHIObservableCollectionWpf<ScreenTagItem> Items
    {
        get => this.items;
        set => this.items = value;
    }

    /// <summary>
    /// Builds the same first-wins name-to-type map as UpdateItems, as a new dictionary on every
    /// read and without publishing it.
    /// </summary>
    public Dictionary<string, string> Dic
    {
        get
        {
            Dictionary<string, string> diGic = new Dictionary<string, string>();

            var i = this.Items;

            for (var j = 0; j < i.Count; j++)
            {
                var item = i[j];
                if (!string.IsNullOrEmpty(item.Name))
                {
                    if (!diGic.ContainsKey(item.Name))
                    {
                        diGic.Add(item.Name, item.Type);
                    }
                }
            }

            return diGic;
        }
    }

    /// <summary>
    /// Not a data member, so it is not serialized; each assignment raises a change notification
    /// even when the value is unchanged.
    /// </summary>
    public Visibility ScriptVisibility
    {
        get => this.script;
        set
        {
            this.script = value;
            this.SetChanged("ScriptVisibility");
        }
    }

    /// <summary>
    /// A null item is ignored. Deleting the blank row from "A", "" leaves "A", after which
    /// BlankScreenTagItem appends a new blank "Generic" row.
    /// </summary>
    public void Delete(ScreenTagItem item)
    {
        if (item == null)
        {
            return;
        }

        this.items.Remove(item);

        this.BlankScreenTagItem();

        this.SetChanged("Items");
    }

    /// <summary>
    /// Each item appends its logic units to the caller's list; nothing is added when there are no
    /// items.
    /// </summary>
    public void GetLogics(IList<ILogicalUnit> units)
    {
        if (this.Items != null)
        {
            foreach (var item in this.Items)
            {
                item.GetLogics(units);
            }
        }
    }

    public WindowType WindowType
    {
        get => this.windowType;
        set => this.windowType = value;
    }

    /// <summary>
    /// The setter copies the flag to items present at that moment; rows added afterwards keep their
    /// own value.
    /// </summary>
    public bool InUndoRedo
    {
        get => this.isUndoRedo;
        set
        {
            this.isUndoRedo = value;

            var enumerator = this.items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.Current.InUndoRedo = this.isUndoRedo;
            }
        }
    }

#pragma warning disable CS8612
    /// <summary>
    /// Lock-free add and remove: the delegate is recombined and swapped with CompareExchange,
    /// retrying when another thread changed it in between.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler current;
            PropertyChangedEventHandler comparand = this.propertyChanged;
            do
            {
                current = comparand;
                comparand = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, (PropertyChangedEventHandler)System.Delegate.Combine(current, value), comparand);
            }
            while (current != comparand);
        }
        remove
        {
            PropertyChangedEventHandler current;
            PropertyChangedEventHandler comparand = this.propertyChanged;
            do
            {
                current = comparand;
                comparand = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, (PropertyChangedEventHandler)System.Delegate.Remove(current, value), comparand);
            }
            while (current != comparand);
        }
    }

    /// <summary>
    /// Invoked synchronously on the calling thread; with no subscribers nothing happens.
    /// </summary>
    protected void SetChanged(string prop)
    {
        if (this.propertyChanged == null)
        {
            return;
        }

        this.propertyChanged(this, new PropertyChangedEventArgs(prop));
    }

    /// <summary>
    /// Removes every handler with the same method before adding, so a method ends up registered at
    /// most once.
    /// </summary>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {
        if (this.propertyChanged == null)
        {
            this.PropertyChanged += handler;
        }
        else
        {
            this.UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }
    }

    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
    {

        if (this.propertyChanged == null)
        {
            return;
        }
        else
        { // Check whether we've already added this handler.
          // Method name should be removed as clients may pass in 
          // different delegate instances.
            var invokeList = this.propertyChanged.GetInvocationList();
            for (var i = 0; i < invokeList.Length; i++)
            {
                var del = invokeList[i];
                // Matches on Method only, so handlers bound to different instances of the same
                // method are also removed; if two objects register the same method, the second
                // registration removes the first.
                if (del.Method == handler.Method)
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }
    }

    /// <summary>
    /// Case-insensitive search in which the first matching row decides, e.g. a row "Speed" of type
    /// "Float" gives "double" for "speed". Unknown types and unmatched names give "var".
    /// </summary>
    public string GetItemType(string name)
    {
        var type = "";
        foreach (var item in this.Items)
        {
            if (item.Name.ToUpper().Equals(name.ToUpper()))
            {
                type = item.Type;

                if (type == "Generic")
                {
                    return "var";
                }

                if (type == "Boolean")
                {
                    return "bool";
                }

                if (type == "Integer")
                {
                    return "int";
                }

                if (type == "Float")
                {
                    return "double";
                }

                if (type == "String")
                {
                    return "string";
                }

                if (type == "DateTime")
                {
                    return "DateTime";
                }

                return "var";
            }
        }

        return "var";
    }
#pragma warning restore CS8612

    /// <summary>
    /// Same compare-exchange accessor pattern as PropertyChanged, for the changing delegate.
    /// </summary>
    public event PropertyChangingEventHandler PropertyChanging
    {
        add
        {
            PropertyChangingEventHandler current;
            PropertyChangingEventHandler comparand = this.propertyChanging;
            do
            {
                current = comparand;
                comparand = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, (PropertyChangingEventHandler)System.Delegate.Combine(current, value), comparand);
            }
            while (current != comparand);
        }
        remove
        {
            PropertyChangingEventHandler current;
            PropertyChangingEventHandler comparand = this.propertyChanging;
            do
            {
                current = comparand;
                comparand = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, (PropertyChangingEventHandler)System.Delegate.Remove(current, value), comparand);
            }
            while (current != comparand);
        }
    }

    /// <summary>
    /// Invoked synchronously; with no subscribers nothing happens.
    /// </summary>
    protected void SetChanging(string prop)
    {
        if (this.propertyChanging == null)
        {
            return;
        }

        this.propertyChanging(this, new PropertyChangingEventArgs(prop));
    }

    /// <summary>
    /// As RegisterOnPropertyChanged: any handler with the same method is removed before this one is
    /// added.
    /// </summary>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {
        if (this.propertyChanging == null)
        {
            this.PropertyChanging += handler;
        }
        else
        {
            this.UnregisterOnPropertyChanging(handler);
            this.PropertyChanging += handler;
        }
    }

    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
    {

        if (this.propertyChanging == null)
        {
            return;
        }
        else
        { // Check whether we've already added this handler.
          // Method name should be removed as clients may pass in 
          // different delegate instances.
            var invokeList = this.propertyChanging.GetInvocationList();
            for (var i = 0; i < invokeList.Length; i++)
            {
                var del = invokeList[i];
                // Method-only match, as in UnregisterOnPropertyChanged.
                if (del.Method == handler.Method)
                {
                    this.PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
        }
    }

    #region IDisposable Support

    /// <summary>
    /// Dispose the object.
    /// </summary>
    public void Dispose()
    {
        // Runs the managed cleanup path and stops a finalizer from running afterwards.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Dispose the object allowing for child objects to be called.
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
        // Repeat calls return here without touching the already cleared list.
        if (this.disposedValue)
        {
            return;
        }

        if (disposing)
        {
            // Unregister events.
            if (this.items != null)
            {
                this.items.UnregisterOnPropertyChanging(this.OnPropertyChanging);
                this.items.UnregisterOnCollectionChanged(this.OnCollectionChanged);

                for (var i = 0; i < this.Items.Count; i++)
                {
                    this.items[i].UnregisterUpdateItemsEvent(this.UpdateItems);

                    this.items[i].UnregisterOnPropertyChanging(this.OverridePropertyChanged);
                    this.items[i].UnregisterOnPropertyChanged(this.OnPropertyChanged);

                    // Only items that have a script are disposed and set to null here; the Clear
                    // below removes every remaining row from the list.
                    if (this.items[i].OnChangeScript != null)
                    {
                        this.items[i].OnChangeScript.UnregisterOnPropertyChanging(this.OverridePropertyChanged);
                        this.items[i].OnChangeScript.UnregisterOnPropertyChanged(this.OnPropertyChanged);

                        this.items[i].Dispose();
                        this.items[i] = null;
                    }
                }

                this.items.Clear();
                // After this, Items is null, so any member that reads Items without a null check,
                // such as Dic or GetItemType, throws.
                this.items = null;
            }
        }

        this.disposedValue = true;
    }

    #endregion IDisposable Support
}
