/*
 * Backs a data-virtualized tag list with a running item count and a set of callbacks given to the
 * constructor, and stores no tags itself. Page fetches and unloads, and every add, insert or
 * remove, go to those callbacks. After each change the provider adjusts its own count and raises
 * CollectionChanged. Any callback may be null; that step is then skipped, but the count still
 * changes and the event is still raised. The many-element methods publish their index list through
 * Indexes just before raising the event, so handlers can read every position from it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using WPFHelpers.DataVirtualization;
using Kernel.Helpers;
using System.Collections.Concurrent;
using System;

namespace TagsEditor.Controls.TagsList
{
    public class TagWrapperItemProvider : IItemsProvider<TagWrapper>, INotifyPropertyChanged, INotifyCollectionChanged, IItemsProviderManyElements
    {
        /// <summary>
        /// Only the constructor and the add, insert and remove methods change this tally; it is
        /// never re-read from the callbacks.
        /// </summary>
        int count;
        FetchRangeDelegate FetchHandler;
        UnloadPageDelegate UnloadHandler;
        AddChangedTagDelegate AddChangedTagHandler;
        InsertChangedTagDelegate InsertChangedTagDelegate;
        RemoveChangedTagDelegate RemoveChangedTagHandler;
        /// <summary>
        /// Holds the index list of the last multi-element change, or null after a single-element
        /// one, but only when a CollectionChanged handler was attached at that moment; otherwise it
        /// keeps the previous value.
        /// </summary>
        List<int> indexes;

        public TagWrapperItemProvider(int count, FetchRangeDelegate fetchHandler, UnloadPageDelegate unloadHandler, AddChangedTagDelegate addChangedTagHandler, InsertChangedTagDelegate insertChangedTagDelegate, RemoveChangedTagDelegate removeChangedTagHandler)
        {
            this.count = count;
            FetchHandler = fetchHandler;
            UnloadHandler = unloadHandler;
            AddChangedTagHandler = addChangedTagHandler;
            InsertChangedTagDelegate = insertChangedTagDelegate;
            RemoveChangedTagHandler = removeChangedTagHandler;
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Returns null when no fetch callback is set. overallCount always reports the local count,
        /// whatever the callback returned.
        /// </summary>
        public IList<TagWrapper> FetchRange(int startIndex, int pageCount, out int overallCount)
        {
            IList<TagWrapper> list = null;
            if (FetchHandler != null)
            {
                list = FetchHandler(startIndex, pageCount);
            }

            overallCount = Count;
            return list;
        }

        public void UnloadPage(int startIndex, IList<TagWrapper> page)
        {
            if (UnloadHandler != null)
            {
                UnloadHandler(startIndex, page);
            }
        }

        public void AddElement(TagWrapper newElement)
        {
            if (newElement == null)
            {
                throw new ArgumentException();
            }
            if (AddChangedTagHandler != null)
            {
                AddChangedTagHandler(newElement);
            }
            // The event reports the new element at the end: a count of 5 becomes 6, and the Add is
            // raised at index 5.
            count++;
            if (CollectionChanged != null)
            {
                indexes = null;
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newElement, this.count - 1));
            }
        }

        public void RemoveElement(int index, TagWrapper removedElement)
        {
            if (removedElement == null)
            {
                throw new ArgumentException();
            }
            if (index < 0)
            {
                throw new ArgumentException();
            }
           
           
            if (RemoveChangedTagHandler != null)
            {
                RemoveChangedTagHandler(index, removedElement);
            }
            count--;
            // Clamps the count at zero, so removing from an empty provider leaves 0 instead of
            // going negative.
            if (count < 0)
            {
                count = 0;
            }

            if (CollectionChanged != null)
            {
                indexes = null;
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedElement, index));
            }
        }

        public void RemoveManyElements(List<int> indexes, List<TagWrapper> items)
        {
            if(indexes == null|| items == null || indexes.Count != items.Count || indexes.Count < 1)
            {
                throw new ArgumentException();
            }
            // Null entries are skipped, so neither the callback nor the count sees them. They
            // still appear in the items list passed to the event.
            for(int i = 0; i < indexes.Count; i++)
            {
                int index = indexes[i];
                TagWrapper item = items[i];
                if(item != null)
                {
                    if (RemoveChangedTagHandler != null)
                    {
                        RemoveChangedTagHandler(index, item);
                    }
                    count--;
                    if (count < 0)
                    {
                        count = 0;
                    }
                }
            }
            if(CollectionChanged != null)
            {
                this.indexes = indexes;
                // The last index in the list is reported as the event's position; for indexes [2,
                // 5, 9] the Remove event carries 9. Listeners that need every position read
                // Indexes, which is assigned just before the event is raised.
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, indexes[indexes.Count - 1]));
            }
        }

        public void InsertManyElements(List<int> indexes, List<TagWrapper> items)
        {
            if (indexes == null || items == null || indexes.Count != items.Count || indexes.Count < 1)
            {
                throw new ArgumentException();
            }
            // Unlike RemoveManyElements, null items are not skipped here: each entry calls the
            // insert callback and adds one to the count.
            for (int i = 0; i < indexes.Count; i++)
            {
                int index = indexes[i];
                TagWrapper item = items[i];
                if (InsertChangedTagDelegate != null)
                    InsertChangedTagDelegate(index, item);
                count++;
            }
            if (CollectionChanged != null)
            {
                this.indexes = indexes;
                // The first index in the list is reported as the starting position; for indexes
                // [3, 4] the Add event carries 3.
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, indexes[0]));
            }
        }

        public void InsertElement(int index,  TagWrapper addedElement)
        {
            if (addedElement == null)
            {
                throw new ArgumentException();
            }
            if (index < 0)
            {
                throw new ArgumentException();
            }

            if (InsertChangedTagDelegate != null)
                InsertChangedTagDelegate(index, addedElement);

            count++;
            if(CollectionChanged != null)
            {
                indexes = null;
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedElement, index));
            }
        }

        /// <summary>
        /// Returns the same list object the caller passed in, so later changes the caller makes to
        /// that list show up here.
        /// </summary>
        public List<int> Indexes
        {
            get
            {
                return indexes;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raised only after the callbacks and the count update, so handlers see the new Count.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
