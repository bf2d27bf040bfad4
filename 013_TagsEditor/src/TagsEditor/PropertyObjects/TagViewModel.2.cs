/*
 * A node in a tag tree: each node holds a name, a data type name, an optional parent and a lazily
 * created child collection, and it raises expand and collapse notifications to its subscribers.
 * The two events use lock-free compare-exchange accessors. The register methods first remove
 * matching subscriptions before adding, so registering the same handler again does not stack it.
 * OnItemExpanded sets the AlreadyUpdated flag and OnItemCollapsed clears it. Selection lookup,
 * containment and DisplayName walk the tree, and Dispose tears down the whole subtree depth first.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using WPFHelpers.Collections;
using WPFHelpers.ViewModels;

namespace TagsEditor.PropertyObjects;
public class TagViewModel : ViewModelBase
{
    private RoutedEventHandler? ItemExpandedHandler;

    public event RoutedEventHandler? ItemExpandedEvent
    {
        add
        {
            RoutedEventHandler handler;
            RoutedEventHandler compare;

            do
            {
                handler = ItemExpandedHandler;
                // Builds the new list from a snapshot; CompareExchange publishes it only if the
                // field still holds that snapshot, otherwise another thread changed it in between
                // and the loop retries with the fresh value.
                compare = (RoutedEventHandler?)Delegate.Combine(handler!, value);
            }
            while (handler != System.Threading.Interlocked.CompareExchange(ref ItemExpandedHandler, compare, handler));
        }
        remove
        {
            RoutedEventHandler handler;
            RoutedEventHandler compare;

            do
            {
                handler = ItemExpandedHandler;
                // Same retry pattern as add; removing a handler that is not in the list leaves the
                // delegate unchanged.
                compare = (RoutedEventHandler?)Delegate.Remove(handler, value);
            }
            while (handler != System.Threading.Interlocked.CompareExchange(ref ItemExpandedHandler, compare, handler));

        }
    }

    public void RegisterOnItemExpanded(RoutedEventHandler handler)
    {
        // Clears earlier subscriptions of this handler so repeated registration leaves a single
        // entry.
        if (ItemExpandedHandler is not null) UnregisterOnItemExpanded(handler);
        ItemExpandedEvent += handler;
    }

    public void UnregisterOnItemExpanded(RoutedEventHandler handler)
    {
        if (ItemExpandedHandler is null) return;

        var invocationList = ItemExpandedHandler.GetInvocationList();

        for (int i = 0; i < invocationList.Length; i++)
        {
            // Compares only the MethodInfo, so entries for the same method on other targets also
            // match; each match triggers one removal of handler, which Delegate.Remove applies to
            // its last occurrence with the same target and method.
            if (invocationList[i].Method == handler.Method)
            {
                ItemExpandedEvent -= handler;
            }
        }
    }

    public void OnItemExpanded(RoutedEventArgs args)
    {
        ItemExpandedHandler?.Invoke(this, args);
        // The flag is set after the subscribers have run, so they still see the value from before
        // the expand.
        _alreadyUpdated = true;
    }

    private RoutedEventHandler? ItemCollapsedHandler;

    public event RoutedEventHandler? ItemCollapsedEvent
    {
        add
        {
            RoutedEventHandler handler;
            RoutedEventHandler compare;

            do
            {
                handler = ItemCollapsedHandler;
                // Same compare-exchange retry as the expanded event.
                compare = (RoutedEventHandler?)Delegate.Combine(handler, value);
            }
            while (handler != System.Threading.Interlocked.CompareExchange(ref ItemCollapsedHandler, compare, handler));
        }
        remove
        {
            RoutedEventHandler handler;
            RoutedEventHandler compare;

            do
            {
                handler = ItemCollapsedHandler;
                compare = (RoutedEventHandler?)Delegate.Remove(handler, value);
            }
            while (handler != System.Threading.Interlocked.CompareExchange(ref ItemCollapsedHandler, compare, handler));

        }
    }

    public void RegisterOnItemCollapsed(RoutedEventHandler handler)
    {
        if (ItemCollapsedHandler is not null) UnregisterOnItemCollapsed(handler);
        ItemCollapsedEvent += handler;
    }

    public void UnregisterOnItemCollapsed(RoutedEventHandler handler)
    {
        if (ItemCollapsedHandler is null) return;

        var invocationList = ItemCollapsedHandler.GetInvocationList();

        for (int i = 0; i < invocationList.Length; i++)
        {
            if (invocationList[i].Method == handler.Method)
            {
                ItemCollapsedEvent -= handler;
            }
        }

    }

    public void OnItemCollapsed(RoutedEventArgs args)
    {
        ItemCollapsedHandler?.Invoke(this, args);
        // Reset on collapse so the next expand is treated as a fresh one.
        _alreadyUpdated = false;
    }

    /// <summary>
    /// True from an expand notification until the next collapse notification.
    /// </summary>
    private bool _alreadyUpdated;
    /// <summary>
    /// Creates a root node with no parent and no data type name.
    /// </summary>
    public TagViewModel(string name)
    {
        _name = "";

        _children = new RENRIVANObservableCollectionWpf<TagViewModel>();

        this._name = name;
    }
    public TagViewModel(string name, TagViewModel? oParent, string DataTypeName)
    {
        _name = "";
        _children = new RENRIVANObservableCollectionWpf<TagViewModel>();

        _name = name;

        _oParent = oParent;
        _dataTypeName = DataTypeName;
    }

    public bool AlreadyUpdated => _alreadyUpdated;

    private string _name;

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    private bool _isSelected;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            if (_isSelected == value)
                return;
            else _isSelected = value;

            // Deselection stores the value but raises no change notification; only selecting
            // raises IsSelected.
            if (!IsSelected)
                return;

            OnPropertyChanged("IsSelected");
        }
    }

    /// <summary>
    /// Depth-first search: returns this node if it is selected, otherwise the first selected direct
    /// child, otherwise the first selection found inside a child's subtree. Example: with children
    /// A (unselected, but with a selected grandchild) and B (selected), A is checked first and its
    /// grandchild is returned.
    /// </summary>
    public TagViewModel? SelectedItem
    {
        get
        {
            TagViewModel? s = null;

            if (IsSelected)
                return this;

            int count = 0;
            if (null != Children)
                while (count < Children.Count)
                {
                    TagViewModel? child = Children[count];

                    if (null != child)
                    {
                        if (child.IsSelected)
                            return child;
                        else
                            if (null != (s = child.SelectedItem))
                            break;
                    }

                    count++;
                }

            return s;
        }
    }

    private EnumTagViewModelType _itemType;

    public EnumTagViewModelType ItemType
    {
        get { return _itemType; }
        set
        {
            if (_itemType == value)
                return;

            _itemType = value;
        }
    }

    private TagViewModel? _oParent;

    public TagViewModel? Parent => _oParent;

    private RENRIVANObservableCollectionWpf<TagViewModel>? _children;

    /// <summary>
    /// Recreated on demand after ClearAllChildren sets it to null, but once the node is disposed it
    /// stays null.
    /// </summary>
    public RENRIVANObservableCollectionWpf<TagViewModel>? Children
    {
        get
        {
            if (_children is null && !_disposed)
                _children = new RENRIVANObservableCollectionWpf<TagViewModel>();

            return _children;
        }
    }

    /// <summary>
    /// Each child clears its own subtree and is disposed before its slot is set to null. With
    /// setToNull false, the emptied collection instance is kept for reuse.
    /// </summary>
    public void ClearAllChildren(bool setToNull = true)
    {
        if (null != _children)
        {
            for (int j = 0; j < _children.Count; j++)
            {
                if (null != _children[j])
                {
                    _children[j]!.ClearAllChildren(setToNull);
                    _children[j]!.Dispose();
                    _children[j] = null!;
                }
            }

            _children.Clear();
            if (setToNull)
                _children = null;
        }
    }

    /// <summary>
    /// Checks this node and then searches the subtree depth first, returning true at the first
    /// child equal to obj.
    /// </summary>
    public bool Contains(object? obj)
    {
        bool bRet = false;

        if (this == obj)
            bRet = true;

        if (bRet == false)
        {
            int icnt = 0;
            if (null != Children)
                while (icnt < Children.Count)
                {
                    TagViewModel? child = Children[icnt];

                    if (null != child)
                    {
                        if (child == obj)
                            return true;

                        if (child.Contains(obj))
                            return true;
                    }

                    icnt++;
                }
        }

        return bRet;
    }
    /// <summary>
    /// A disposed node never equals anything. Otherwise the runtime types must match exactly, and
    /// then two nodes are equal when their dotted DisplayName paths match, even if they are
    /// different instances.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (_disposed) return false;
        if (base.GetType() != obj?.GetType()) return false;
        return DisplayName.Equals(((TagViewModel)obj).DisplayName);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return this.Name + " (ToString)";
    }

    private string? _dataTypeName;

    public string? DataTypeName
    {
        get
        {
            return _dataTypeName;
        }
        set
        {
            _dataTypeName = value;
        }
    }

    /// <summary>
    /// Prefixes each ancestor's name joined with dots, but skips ancestors of type Vector. Example:
    /// root "Plc", then a Vector node "Arr", then the leaf "Elem" gives "Plc.Elem".
    /// </summary>
    public string DisplayName
    {
        get
        {
            string s = Name;
            TagViewModel? tc = Parent;
            while (null != tc)
            {
                // Wenn das Oberobjekt vom Typ Vektor ist, geh da gleich nach oben...
                if (tc.ItemType == EnumTagViewModelType.Vector)
                    tc = tc.Parent;
                else
                {
                    s = tc.Name + "." + s;
                    tc = tc.Parent;
                }
            }

            return s;
        }
    }
    /// <summary>
    /// Only the first call with disposing true does any work. It detaches the collection's change
    /// handlers, drops both event lists, then disposes the subtree through ClearAllChildren, which
    /// also sets the collection to null. Finally it releases the remaining references before base
    /// disposal.
    /// </summary>
    public override void Dispose(bool disposing)
    {
        // Wenn schon disposed wurde - beende
        if (_disposed)
            return;

        if (!disposing)
            return;

        // Managed Memory Stuff
        if (_children is not null)
            _children.ClearOnCollectionChanged();

        ItemExpandedHandler = null;
        ItemCollapsedHandler = null;
        ClearAllChildren();
        _oParent = null;
        _dataTypeName = null;
        _name = null!;
        base.Dispose(disposing);
    }
}
