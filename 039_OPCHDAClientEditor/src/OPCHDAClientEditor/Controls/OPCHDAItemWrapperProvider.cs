/*
 * Connects a data-virtualizing list to caller-supplied delegates: page fetches and page unloads
 * are passed to those delegates, while this provider keeps its own item count. Add, insert and
 * remove calls pass the change to the matching delegate, adjust the count and then raise
 * CollectionChanged so a bound view can update. Any delegate may be null, and the step that would
 * call it is then skipped. Subscribing to either event uses a lock-free compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

using WPFHelpers.DataVirtualization;

namespace OPCHDAClientEditor.Controls
{
    public class OPCHDAItemWrapperProvider : IItemsProvider<OPCHDAItemWrapper>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// Item total reported to the virtualizing list. It is set in the constructor and changed
        /// by AddElement, RemoveElement and InsertElement, not by fetched pages.
        /// </summary>
        int count;

        FetchRangeDelegate fetchHandler;
        UnloadPageDelegate unloadHandler;
        AddChangedHDAItemDelegate addChangedHDAItemHandler;
        InsertChangedHDAItemDelegate insertChangedHDAItemDelegate;
        RemoveChangedHDAItemDelegate removeChangedHDAItemHandler;

        PropertyChangedEventHandler propertyChanged;
        NotifyCollectionChangedEventHandler collectionChanged;

        public OPCHDAItemWrapperProvider(
            int count,
            FetchRangeDelegate fetchHandler,
            UnloadPageDelegate unloadHandler,
            AddChangedHDAItemDelegate addChangedHDAItemHandler,
            InsertChangedHDAItemDelegate insertChangedHDAItemDelegate,
            RemoveChangedHDAItemDelegate removeChangedHDAItemHandler)
        {
            this.count = count;
            this.fetchHandler = fetchHandler;
            this.unloadHandler = unloadHandler;
            this.addChangedHDAItemHandler = addChangedHDAItemHandler;
            this.insertChangedHDAItemDelegate = insertChangedHDAItemDelegate;
            this.removeChangedHDAItemHandler = removeChangedHDAItemHandler;
        }

        #region IItemsProvider Members

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Returns null when no fetch delegate was given. overallCount always comes from the
        /// tracked count rather than from the size of the returned page.
        /// </summary>
        public IList<OPCHDAItemWrapper> FetchRange(int startIndex, int pageCount, out int overallCount)
        {
            IList<OPCHDAItemWrapper> ret = null;
            if (fetchHandler != null)
            {
                ret = fetchHandler(startIndex, pageCount);
            }
            overallCount = Count;
            return ret;
        }

        public void UnloadPage(int startIndex, IList<OPCHDAItemWrapper> page)
        {
            if (unloadHandler != null)
            {
                unloadHandler(startIndex, page);
            }
        }

        #endregion

        public void AddElement(OPCHDAItemWrapper newElement)
        {
            if (newElement == null)
            {
                throw new ArgumentException();
            }

            // The count rises before the delegate runs, so the handler sees the new total. With a
            // count of 5, the new total is 6 and the Add event reports index 5, the last slot.
            count++;
            if (addChangedHDAItemHandler != null)
            {
                addChangedHDAItemHandler(newElement);
            }

            if (collectionChanged != null)
            {
                collectionChanged(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                        newElement, count - 1));
            }
        }

        /// <summary>
        /// A null element or a negative index throws ArgumentException, and in that case no handler
        /// or event runs. The index is not checked against the count.
        /// </summary>
        public void RemoveElement(int index, OPCHDAItemWrapper removedElement)
        {
            if (removedElement == null)
            {
                throw new ArgumentException();
            }

            if (index >= 0)
            {
                // The delegate runs before the decrement, so it still sees the old count.
                if (removeChangedHDAItemHandler != null)
                {
                    removeChangedHDAItemHandler(index, removedElement);
                }

                count--;

                // Keeps the count from going negative. Removing from a count of 0 leaves it at 0,
                // but the Remove event is still raised.
                if (count < 0)
                {
                    count = 0;
                }
            }
            else
            {
                throw new ArgumentException();
            }

            if (collectionChanged != null)
            {
                collectionChanged(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                        removedElement, index));
            }
        }

        public void RemoveManyElements(List<int> indexes, List<OPCHDAItemWrapper> items)
        {
        }

        /// <summary>
        /// Unlike AddElement, the new element goes at the given index instead of the end. The
        /// delegate runs before the count rises, and a negative index throws before anything
        /// changes.
        /// </summary>
        public void InsertElement(int index, OPCHDAItemWrapper addedElement)
        {
            if (addedElement == null)
            {
                throw new ArgumentException();
            }

            if (index >= 0)
            {
                if (insertChangedHDAItemDelegate != null)
                {
                    insertChangedHDAItemDelegate(index, addedElement);
                }
            }
            else
            {
                throw new ArgumentException();
            }

            count++;

            if (collectionChanged != null)
            {
                // Reports an Add at the caller's index, so a bound view shifts later items down by
                // one.
                collectionChanged(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                        addedElement, index));
            }
        }

        public void InsertManyElements(List<int> indexes, List<OPCHDAItemWrapper> items)
        {
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Reads the current delegate, builds the combined list and stores it only if the field
            // still holds what was read. If another thread changed the field in between, the loop
            // retries, so subscriptions made at the same time are not lost.
            add
            {
                PropertyChangedEventHandler oldHandler, handler, newHandler;
                do
                {
                    oldHandler = this.propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                PropertyChangedEventHandler oldHandler, handler, newHandler;
                do
                {
                    oldHandler = this.propertyChanged;
                    newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        /// <summary>
        /// Copying propertyChanged to a local before the null check would stop a concurrent
        /// unsubscribe from clearing it between the check and the call.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Uses the same compare-and-swap retry loop as PropertyChanged. AddElement,
            // RemoveElement and InsertElement read the field directly when they raise the event.
            add
            {
                NotifyCollectionChangedEventHandler oldHandler, handler, newHandler;
                do
                {
                    oldHandler = this.collectionChanged;
                    newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.collectionChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                NotifyCollectionChangedEventHandler oldHandler, handler, newHandler;
                do
                {
                    oldHandler = this.collectionChanged;
                    newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref this.collectionChanged, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        #endregion
    }
}
