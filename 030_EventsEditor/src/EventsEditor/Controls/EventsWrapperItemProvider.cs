/*
 * Serves pages of EventsWrapper items to a data-virtualizing list by passing each request to
 * delegates the owner supplies. The provider keeps its own item count, starting from the
 * constructor value. AddElement, InsertElement and RemoveElement first pass each change to the
 * matching delegate. They then adjust that count and raise CollectionChanged, so bound views can
 * update without reloading pages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.ComponentModel;
using System.Collections.Specialized;

using WPFHelpers.DataVirtualization;

namespace EventsEditor.Controls
{
    public class EventsWrapperItemProvider : IItemsProvider<EventsWrapper>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        public EventsWrapperItemProvider(
            int count,
            FetchRangeDelegate fetchHandler,
            UnloadPageDelegate unloadHandler,
            AddChangedEventDelegate addChangedEventHandler,
            InsertChangedEventDelegate insertChangedEventDelegate,
            RemoveChangedEventDelegate removeChangedEventHandler)
        {
            this.count = count;
            this.addChangedEventHandler = addChangedEventHandler;
            this.insertChangedEventDelegate = insertChangedEventDelegate;
            this.removeChangedEventHandler = removeChangedEventHandler;
            this.fetchHandler = fetchHandler;
            this.unloadHandler = unloadHandler;
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Returns null when no fetch handler was given. overallCount is the locally tracked count,
        /// not a figure from the handler, so it includes adds, inserts and removes made through
        /// this provider.
        /// </summary>
        public IList<EventsWrapper> FetchRange(int startIndex, int pageCount, out int overallCount)
        {
            IList<EventsWrapper> page = null;

            if (fetchHandler != null)
                page = fetchHandler(startIndex, pageCount);

            overallCount = this.Count;

            return page;
        }

        public void UnloadPage(int startIndex, IList<EventsWrapper> page)
        {
            if (unloadHandler != null)
                unloadHandler(startIndex, page);
        }

        /// <summary>
        /// With no add handler this does nothing: the count stays the same and no event is raised.
        /// </summary>
        public void AddElement(EventsWrapper newElement)
        {
            if(addChangedEventHandler != null)
            {
                addChangedEventHandler(newElement);

                // The count is raised before the event is built, so count - 1 is the new last
                // position. For example, a count of 5 becomes 6 and the Add notification reports
                // index 5.
                count += 1;

                if(CollectionChanged != null)
                {
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newElement, count - 1));
                }
            }
        }

        /// <summary>
        /// A null element or a negative index throws ArgumentException before any handler runs or
        /// any event fires. The upper bound of the index is not checked here.
        /// </summary>
        public void RemoveElement(int index, EventsWrapper removedElement)
        {
            if (removedElement != null)
            {
                if (index >= 0)
                {
                    if (removeChangedEventHandler != null)
                    {
                        removeChangedEventHandler(index, removedElement);
                        // The count drops only when a remove handler exists. The Remove
                        // notification below is raised in either case, using the caller's index.
                        count -= 1;
                    }

                    if (CollectionChanged != null)
                    {
                        CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedElement, index));
                    }
                }
                else
                {
                    throw new System.ArgumentException();
                }
            }
            else
            {
                throw new System.ArgumentException();
            }
        }

        public void RemoveManyElements(List<int> indexes, List<EventsWrapper> items)
        {

        }

        /// <summary>
        /// Uses the same argument checks as RemoveElement. The count grows only when an insert
        /// handler exists.
        /// </summary>
        public void InsertElement(int index, EventsWrapper addedElement)
        {
            if (addedElement != null)
            {
                if (index >= 0)
                {
                    if (insertChangedEventDelegate != null)
                    {
                        insertChangedEventDelegate(index, addedElement);

                        count += 1;
                    }

                    if (CollectionChanged != null)
                    {
                        // The Add notification carries the caller's index, so listeners can shift
                        // the items at and after that position instead of appending.
                        CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedElement, index));
                    }
                }
                else
                {
                    throw new System.ArgumentException();
                }
            }
            else
            {
                throw new System.ArgumentException();
            }
        }

        public void InsertManyElements(List<int> indexes, List<EventsWrapper> items)
        {

        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// This is the item total reported through Count and FetchRange. It is changed only by the
        /// add, insert and remove methods.
        /// </summary>
        private int count;
        private FetchRangeDelegate fetchHandler;
        private UnloadPageDelegate unloadHandler;
        private AddChangedEventDelegate addChangedEventHandler;
        private InsertChangedEventDelegate insertChangedEventDelegate;
        private RemoveChangedEventDelegate removeChangedEventHandler;
    }
}
