/*
 * Adapts alarm wrappers to a virtualizing item list by holding an item count and a set of
 * callbacks supplied at construction. Page fetches and unloads go straight to those callbacks.
 * Adding, inserting or removing an item first calls the matching callback, then adjusts the count,
 * then raises CollectionChanged so bound views update. FetchRange reports this stored count as the
 * overall size.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using WPFHelpers.DataVirtualization;

namespace AlarmsEditor.Controls
{
    public class AlarmWrapperItemProvider : IItemsProvider<AlarmItemWrapper>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// This is the total reported by Count and FetchRange. It changes only through AddElement,
        /// InsertElement and RemoveElement, never by asking the data source again.
        /// </summary>
        private int _count;
        private FetchRangeDelegate _fetchHandler;
        private UnloadPageDelegate _unloadHandler;
        private AddChangedAlarmDelegate _addChangedAlarmHandler;
        private InsertChangedAlarmDelegate _insertChangedAlarmHandler;
        private RemoveChangedAlarmDelegate _removeChangedAlarmHandler;

        public AlarmWrapperItemProvider(int count, FetchRangeDelegate fetchHandler, UnloadPageDelegate unloadHandler, AddChangedAlarmDelegate addChangedAlarmHandler, InsertChangedAlarmDelegate insertChangedAlarmHandler, RemoveChangedAlarmDelegate removeChangedAlarmHandler)
        {
            _count = count;
            _fetchHandler = fetchHandler;
            _unloadHandler = unloadHandler;
            _addChangedAlarmHandler = addChangedAlarmHandler;
            _insertChangedAlarmHandler = insertChangedAlarmHandler;
            _removeChangedAlarmHandler = removeChangedAlarmHandler;
        }

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Returns null when no fetch callback was given. overallCount is the stored count, not the
        /// length of the returned page.
        /// </summary>
        public IList<AlarmItemWrapper> FetchRange(int startIndex, int pageCount, out int overallCount)
        {
            IList<AlarmItemWrapper> result = null;
            if (_fetchHandler != null)
                result = _fetchHandler(startIndex, pageCount);
            overallCount = Count;
            return result;
        }

        public void UnloadPage(int startIndex, IList<AlarmItemWrapper> page)
        {
            if (_unloadHandler != null)
                _unloadHandler(startIndex, page);
        }

        public void AddElement(AlarmItemWrapper newElement)
        {
            if (newElement == null)
                return;
            if (_addChangedAlarmHandler != null)
                _addChangedAlarmHandler(newElement);
            // The notification index is the new last position. For example, a count of 5 becomes 6
            // and the item is reported at index 5.
            _count++;
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newElement, _count - 1));
        }

        public void RemoveElement(int index, AlarmItemWrapper removedElement)
        {
            // Null items and negative indexes return before any callback runs, so the count and
            // notifications stay unchanged.
            if (removedElement == null)
                return;
            if (index < 0)
                return;
            if (_removeChangedAlarmHandler != null)
                _removeChangedAlarmHandler(index, removedElement);
            _count--;
            // This floor keeps Count from going negative when removals outnumber the items
            // counted.
            if (_count < 0)
                _count = 0;
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedElement, index));
        }

        public void RemoveManyElements(List<int> indexes, List<AlarmItemWrapper> items)
        {
        }

        public void InsertElement(int index, AlarmItemWrapper addedElement)
        {
            if (addedElement == null)
                return;
            if (index < 0)
                return;
            // The caller's index goes to both the callback and the notification unchecked against
            // the count.
            if (_insertChangedAlarmHandler != null)
                _insertChangedAlarmHandler(index, addedElement);
            _count++;
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedElement, index));
        }

        public void InsertManyElements(List<int> indexes, List<AlarmItemWrapper> items)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
