using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace WPFHelpers.DataVirtualization
{
    /// <summary>
    /// The source of a VirtualizingCollection: it counts and fetches its items a page at a time,
    /// takes back pages the collection drops, and carries out the collection's edits, telling of
    /// them through CollectionChanged (and of a new count through PropertyChanged "Count").
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public interface IItemsProvider<T> : INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>The number of items there are.</summary>
        int Count { get; }

        /// <summary>Fetches pageCount items from startIndex on; overallCount is the total number of items.</summary>
        IList<T> FetchRange(int startIndex, int pageCount, out int overallCount);

        /// <summary>Takes back the items of a page the collection no longer holds.</summary>
        void UnloadPage(int startIndex, IList<T> page);

        void AddElement(T newElement);

        void InsertElement(int index, T addedElement);

        void InsertManyElements(List<int> indexes, List<T> items);

        void RemoveElement(int index, T removedElement);

        void RemoveManyElements(List<int> indexes, List<T> items);
    }

    /// <summary>
    /// A provider that adds or removes several items in one change: Indexes holds the index of
    /// each item of the last change, in the order of its items.
    /// </summary>
    public interface IItemsProviderManyElements
    {
        List<int> Indexes { get; }
    }
}
