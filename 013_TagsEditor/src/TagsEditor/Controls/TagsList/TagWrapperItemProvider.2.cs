/*
 * Supplies a virtualized list of TagWrapper items whose storage lives outside the class. Page
 * fetches, page unloads, adds, inserts and removes are all forwarded to delegates given to the
 * constructor, while the class itself only tracks the item count. After a change it raises
 * CollectionChanged so bound views can update. Batch operations also publish their index lists
 * through Indexes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Controls.TagsList;

public class TagWrapperItemProvider : IItemsProvider<TagWrapper>, INotifyPropertyChanged, INotifyCollectionChanged, IItemsProviderManyElements
{
    public TagWrapperItemProvider(
        int count,
        FetchRangeDelegate fetchHandler,
        UnloadPageDelegate unloadHandler,
        AddChangedTagDelegate addChangedTagHandler,
        InsertChangedTagDelegate insertChangedTagDelegate,
        RemoveChangedTagDelegate removeChangedTagHandler)
    {
        this.count = count;

        this.fetchHandler = fetchHandler;
        this.unloadHandler = unloadHandler;

        this.addChangedTagHandler = addChangedTagHandler;
        insertChangedTagHandler = insertChangedTagDelegate;
        this.removeChangedTagHandler = removeChangedTagHandler;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public event NotifyCollectionChangedEventHandler? CollectionChanged;
    /// <summary>
    /// The only size information held here; each mutation adjusts it locally rather than asking a
    /// handler, and it is reported through Count and FetchRange.
    /// </summary>
    private int count;
    private FetchRangeDelegate? fetchHandler;
    private UnloadPageDelegate? unloadHandler;
    private AddChangedTagDelegate? addChangedTagHandler;
    private InsertChangedTagDelegate? insertChangedTagHandler;
    private RemoveChangedTagDelegate? removeChangedTagHandler;

    /// <summary>
    /// Set to the caller's list by batch operations and cleared by single-item ones, but only when
    /// CollectionChanged has subscribers; otherwise the previous value stays. Listeners read it
    /// through Indexes, because a batch event carries just one index.
    /// </summary>
    private List<int>? manyElementsIndexes;

    public int Count => count;

    /// <summary>
    /// Returns null when no fetch handler was supplied, and overallCount always reports the local
    /// count rather than anything from the handler.
    /// </summary>
    public IList<TagWrapper>? FetchRange(int startIndex, int pageCount, out int overallCount)
    {
        IList<TagWrapper>? result = null;
        if (fetchHandler != null)
        {
            result = fetchHandler(startIndex, pageCount);
        }

        overallCount = Count;

        return result;
    }

    public void UnloadPage(int startIndex, IList<TagWrapper> page)
    {
        unloadHandler?.Invoke(startIndex, page);
    }


    public void AddElement(TagWrapper newElement)
    {
        if (newElement == null)
        {
            throw new System.ArgumentException();
        }

        // The handler runs before the count changes, so it sees the size before the addition.
        addChangedTagHandler?.Invoke(newElement);

        count++;

        if (CollectionChanged != null)
        {
            manyElementsIndexes = null;
            // The new item is reported at the end of the list: with a count of 5 before the call,
            // count becomes 6 and the event index is 5.
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newElement, count - 1));
        }
    }

    public void RemoveElement(int index, TagWrapper removedElement)
    {
        if (removedElement == null || index < 0)
        {
            throw new System.ArgumentException();
        }

        removeChangedTagHandler?.Invoke(index, removedElement);

        count--;
        // Clamps the count so that a removal at zero leaves it at 0 instead of -1.
        if (count < 0)
        {
            count = 0;
        }
        if (CollectionChanged != null)
        {
            manyElementsIndexes = null;
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedElement, index));
        }
    }
    public void RemoveManyElements(List<int> indexes, List<TagWrapper> items)
    {
        if (indexes == null || items == null || indexes.Count != items.Count || indexes.Count < 1)
        {
            throw new System.ArgumentException();
        }

        for (int i = 0; i < indexes.Count; i++)
        {
            int index = indexes[i];
            TagWrapper item = items[i];
            // Null entries get no handler call and no decrement, yet they stay in the items list
            // that the event reports.
            if (item != null)
            {
                removeChangedTagHandler?.Invoke(index, item);
                this.count--;
                if (this.count < 0)
                {
                    this.count = 0;
                }
            }
        }

        if (CollectionChanged != null)
        {
            manyElementsIndexes = indexes;
            // The event uses the last index as its position; with indexes [2, 5, 7] it reports 7,
            // so listeners need Indexes for the other positions.
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, indexes[^1]));
        }
    }
    public void InsertManyElements(List<int> indexes, List<TagWrapper> items)
    {
        if (indexes == null || items == null || indexes.Count != items.Count || indexes.Count < 1)
        {
            throw new System.ArgumentException();
        }

        for (int i = 0; i < indexes.Count; i++)
        {
            int index = indexes[i];
            TagWrapper item = items[i];
            // Unlike removal, null items are not skipped here, so every entry adds one to the
            // count.
            insertChangedTagHandler?.Invoke(index, item);

            this.count++;
        }

        if (CollectionChanged != null)
        {
            manyElementsIndexes = indexes;
            // The event uses the first index as its position; with indexes [3, 4] it reports 3.
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, indexes[0]));
        }
    }

    public void InsertElement(int index, TagWrapper addedElement)
    {
        if (addedElement == null)
        {
            throw new System.ArgumentException();
        }
        if (index < 0)
        {
            throw new System.ArgumentException();
        }

        insertChangedTagHandler?.Invoke(index, addedElement);

        count++;

        if (CollectionChanged != null)
        {
            manyElementsIndexes = null;
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedElement, index));
        }
    }

    public List<int>? Indexes => manyElementsIndexes;

    /// <summary>
    /// Raises PropertyChanged for the given name, and does nothing when there are no subscribers.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
