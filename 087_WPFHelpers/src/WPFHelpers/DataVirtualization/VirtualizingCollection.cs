using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Diagnostics;
using Kernel.Helpers;
namespace WPFHelpers.DataVirtualization
{
    /// <summary>
    /// This class provides the logic for a data source that hands out data to the UI 
    /// like a virtualized list, pulling the data from another source on demand.
    /// It is an implementation of an <see cref="IEnumerable"/>, 
    /// <see cref="IList"/>, <see cref="INotifyCollectionChanged"/> 
    /// and <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    /// <typeparam name="T">The type of the wrapped items.</typeparam>
    public class VirtualizingCollection<T>
        : IList<DataWrapper<T>>,
            IList, INotifyCollectionChanged, INotifyPropertyChanged where T : class
    {

        #region constructors

        /// <summary>
        /// Creates a collection that also tracks the changes of the provider's list.
        /// </summary>
        /// <param name="itemsProvider">The provider of the data.</param>
        /// <param name="pageSize">The number of items per page.</param>
        /// <param name="pageTimeout">The time in milliseconds after which an untouched page is removed.</param>
        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, int pageTimeout)
        {
            // Only this constructor follows the provider's CollectionChanged. With the other two,
            // cached pages are not adjusted when the provider adds or removes items.
            _itemsProvider = itemsProvider;
            _itemsProvider.PropertyChanged += ItemsProviderOnPropertyChanged;
            _itemsProvider.CollectionChanged += ItemsProviderOnCollectionChanged;
            _numArticlesPerPage = pageSize;
            _pageTimeout = pageTimeout;
        }

        /// <summary>
        /// Creates a collection with the given page size.
        /// </summary>
        /// <param name="itemsProvider">The provider of the data.</param>
        /// <param name="pageSize">The number of items per page.</param>
        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize)
        {
            _itemsProvider = itemsProvider;
            _itemsProvider.PropertyChanged += ItemsProviderOnPropertyChanged;
            // The timeout keeps its default of 10000 ms.
            _numArticlesPerPage = pageSize;
        }

        /// <summary>
        /// Creates a collection with the default page size and timeout.
        /// </summary>
        /// <param name="itemsProvider">The provider of the data.</param>
        public VirtualizingCollection(IItemsProvider<T> itemsProvider)
        {
            // Page size and timeout keep their field defaults of 100 items and 10000 ms.
            _itemsProvider = itemsProvider;
            _itemsProvider.PropertyChanged += ItemsProviderOnPropertyChanged;
        }

        #endregion // constructors

        #region IItemsProvider

        /// <summary>
        /// Access to provider which provides the data that is handed out by this collection.
        /// </summary>
        private readonly IItemsProvider<T> _itemsProvider;

        /// <summary>
        /// Gets the underlying IItemsProvider for this collection.
        /// </summary>
        public IItemsProvider<T> ItemsProvider => _itemsProvider;

        /// <summary>
        /// Handles the PropertyChanged event of the ItemsProvider.
        /// </summary>
        private void ItemsProviderOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change of Count is acted on; other property names are ignored.
            if (e.PropertyName == nameof(Count))
                LoadCount();
        }

        /// <summary>
        /// Track changes to the remote list
        /// and refresh pages where neccecary.
        /// </summary>
        private void ItemsProviderOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // A change without a sender or arguments is ignored completely, including the count
            // refresh.
            if (sender == null || e == null)
                return;

            // The count is refreshed before the listener check, so Count follows the provider even
            // when nothing is bound to this collection.
            LoadCount();

            if (CollectionChanged == null)
                return;

            DataWrapper<T>? firstItem = null;
            List<DataWrapper<T>>? items = null;

            // Any action other than Add is read as a removal, using OldItems and OldStartingIndex.
            IList itemsChanged;
            if (e.Action == NotifyCollectionChangedAction.Add)
                itemsChanged = e.NewItems!;
            else
                itemsChanged = e.OldItems!;

            if (itemsChanged == null)
            {
                RefreshDataSource();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return;
            }

            int start;
            if (e.Action == NotifyCollectionChangedAction.Add)
                start = e.NewStartingIndex;
            else
                start = e.OldStartingIndex;

            if (itemsChanged.Count == 1)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                    firstItem = this[start];
                else if (e.Action == NotifyCollectionChangedAction.Add)
                    firstItem = new DataWrapper<T>(e.NewStartingIndex, (T)e.NewItems![0]!);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                items = new List<DataWrapper<T>>(itemsChanged.Count);
                // Without per-item indexes, the removed items are taken as one contiguous run from
                // start.
                for (int i = 0; i < itemsChanged.Count; i++)
                {
                    // A provider that reports per-item indexes allows scattered removals. The
                    // index of each item comes from Indexes, in the same order as the items.
                    IItemsProviderManyElements? m = sender as IItemsProviderManyElements;
                    int index;
                    if (m != null)
                        index = m.Indexes[i];
                    else
                        index = start + i;

                    items.Add(this[index]);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                items = new List<DataWrapper<T>>(itemsChanged.Count);
                for (int i = 0; i < itemsChanged.Count; i++)
                {
                    IItemsProviderManyElements? m = sender as IItemsProviderManyElements;
                    int index;
                    if (m != null)
                        index = m.Indexes[i];
                    else
                        index = e.NewStartingIndex + i;

                    items.Add(new DataWrapper<T>(index, (T)e.NewItems![i]!));
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (itemsChanged.Count == 1)
                {
                    EmptyCachedPages(start, itemsChanged.Count);
                }
                else
                {
                    IItemsProviderManyElements? m = sender as IItemsProviderManyElements;
                    if (m != null)
                    {
                        // Each index is applied as its own single removal, in the provider's
                        // order, so each one acts on the cache as the previous removal left it.
                        for (int i = 0; i < itemsChanged.Count; i++)
                            EmptyCachedPages(m.Indexes[i], 1);
                    }
                    else
                        EmptyCachedPages(start, itemsChanged.Count);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add && start < Count - 1)
            {
                if (itemsChanged.Count == 1)
                {
                    OffsetCachedPages(start, itemsChanged, itemsChanged.Count);
                }
                else
                {
                    IItemsProviderManyElements? o = sender as IItemsProviderManyElements;
                    if (o != null)
                    {
                        // Each index is applied as its own single insert, in the provider's order,
                        // so each one acts on the cache as the previous insert left it.
                        for (int i = 0; i < itemsChanged.Count; i++)
                            OffsetCachedPages(o.Indexes[i], new List<object?> { itemsChanged[i] }, 1);
                    }
                    else
                        OffsetCachedPages(start, itemsChanged, itemsChanged.Count);
                }
            }

            // Several items are announced as one Reset, so listeners re-read the list. The
            // wrappers gathered in items only decide which event is raised.
            if (items != null)
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            else
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(e.Action, firstItem, start));
        }

        /// <summary>
        /// Removes items from the cached page that contains <paramref name="index"/> and
        /// moves the following items back by <paramref name="offset"/>.
        /// </summary>
        /// <param name="index">The index of the first removed item.</param>
        /// <param name="offset">Number of indexes the list is getting bumped back.</param>
        private void EmptyCachedPages(int index, int offset)
        {
            // Example with PageSize 100: index 250 gives page 2, position 50. Only that page is
            // edited, and later pages are dropped below and reloaded on demand. Removing 2 items
            // there turns the items that were 252 to 299 into 250 to 297, and the two pulled in
            // from page 3 become 298 and 299.
            int key = index / PageSize;
            // The page must hold at least iterationIndex + offset items, or the removal loop
            // throws.
            int iterationIndex = index % PageSize;

            if (!_cachedPages.ContainsKey(key))
                return;

            // Remove the items from their page
            for (int i = 0; i < offset; i++)
                _cachedPages[key].Items.RemoveAt(iterationIndex);

            // Move the first elements of the next page back into this page
            if (_cachedPages.ContainsKey(key + 1))
            {
                // This runs before EmptyCachedPage drops page key + 1, so the tail of this page is
                // refilled with the items that slid into it.
                for (int j = 0; j < offset; j++)
                {
                    if (_cachedPages[key + 1].Items.Count > j)
                        _cachedPages[key].Items.Add(_cachedPages[key + 1].Items[j]);
                }
            }

            // Empty the following pages to free up memory
            EmptyCachedPage(key);

            // Move back the numbers of the items behind this index
            for (int i = iterationIndex; i < _cachedPages[key].Items.Count; i++)
                _cachedPages[key].Items[i].Index -= offset;
        }

        /// <summary>
        /// Inserts the items into the cached page that contains <paramref name="index"/>
        /// and moves the following items up.
        /// </summary>
        /// <param name="index">The index of the first inserted item.</param>
        /// <param name="items">The items to insert.</param>
        /// <param name="quantity">The number of items being moved up (should equal items.Count).</param>
        private void OffsetCachedPages(int index, IList items, int quantity)
        {
            // Example with PageSize 100: inserting one item at 250 goes to page 2, position 50.
            // The item that was last on the page is trimmed, since the following pages are dropped
            // and fetched again anyway.
            int key = index / PageSize;
            int insertionIndex = index % PageSize;

            if (!_cachedPages.ContainsKey(key))
                return;

            // Insert the items
            for (int i = 0; i < quantity; i++)
            {
                // This page-relative index is provisional, because the loop below overwrites it
                // with the absolute one. An item that is not a T becomes a wrapper around null.
                DataWrapper<T>? insertionItem = new DataWrapper<T>(insertionIndex + i, (items[i] as T)!);

                _cachedPages[key].Items.Insert(insertionIndex + i, insertionItem);
            }

            // Keep the page at its size
            while (_cachedPages[key].Items.Count > PageSize)
                _cachedPages[key].Items.RemoveAt(_cachedPages[key].Items.Count - 1);

            // Empty the following pages to free up memory
            EmptyCachedPage(key);

            // Renumber the items starting at the insertion point
            int offset = 0;
            // In the example, positions 50 to 99 get indexes 250 to 299.
            for (int i = insertionIndex; i < _cachedPages[key].Items.Count; i++)
            {
                _cachedPages[key].Items[i].Index = index + offset;
                offset++;
            }
        }

        #endregion  // IItemsProvider

        #region properties

        private readonly int _numArticlesPerPage = 100;

        /// <summary>
        /// This value is in milliseconds and is compared against the time since a page was last
        /// touched.
        /// </summary>
        private readonly long _pageTimeout = 10000L;

        private Dictionary<int, DataPage<T>> _cachedPages = new Dictionary<int, DataPage<T>>();

        /// <summary>
        /// The number of items per page.
        /// </summary>
        public int PageSize => _numArticlesPerPage;

        /// <summary>
        /// The time in milliseconds after which an untouched page is removed.
        /// </summary>
        public long PageTimeout => _pageTimeout;


        private int _count = -1;

        /// <summary>
        /// Gets the total number of items available. Will equal -1 until 
        /// a count has been requested from IItemsProvider.
        /// </summary>
        public int Count
        {
            get
            {
                // -1 marks a count that was never read. Setting 0 before LoadCount means a
                // listener that reads Count during the change notification gets 0 instead of
                // starting another load.
                if (_count == -1)
                {
                    _count = 0;
                    LoadCount();
                }

                return _count;
            }
            protected set
            {
                // The notification is raised on every set, even when the value is unchanged.
                _count = value;
                FirePropertyChanged(nameof(Count));
            }
        }
        #endregion // properties

        #region events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e">Arguments to pass to the event.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Take a temporary copy of the handler
            PropertyChangedEventHandler? tmp = PropertyChanged;

            tmp?.Invoke(this, e);

        }

        /// <summary>
        /// Raises the PropertyChanged event using the given name.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void FirePropertyChanged(string? propertyName)
        {
            var reg = new PropertyChangedEventArgs(propertyName); OnPropertyChanged(reg);
        }
        #endregion

        #region pagesupport

        /// <summary>
        /// Clean up any pages that haven't been touched in the timeout peroiod
        /// (dispose the respective entries).
        /// </summary>
        public void CleanUpPages()
        {
            // The keys are copied because pages are removed inside the loop.
            foreach (int key in _cachedPages.Keys.ToArray())
            {
                // The first page is always kept
                if (key == 0)
                    continue;

                TimeSpan timeSinceTouch = DateTime.Now - _cachedPages[key].TouchTime;

                // TouchTime is renewed on every request, so the timeout counts from the last
                // access, not from loading.
                if (timeSinceTouch.TotalMilliseconds <= PageTimeout)
                {
                    // Time not expired

                    continue;
                }

                bool expired = true;
                // A page still in use survives its timeout.
                if (_cachedPages.TryGetValue(key, out DataPage<T>? page))
                    expired = !page.IsInUse;

                if (!expired)
                    continue;

                // Time expired, unregister all of the items in the page
                IEnumerable<DataWrapper<T>> wrappedItems = page!.Items.Cast<DataWrapper<T>>();
                List<T> unwrappedItems = wrappedItems.Select(wrapper => wrapper.Data).ToList();

                // The provider gets the index of the page's first item together with the data
                // being released.
                _itemsProvider.UnloadPage(key * PageSize, unwrappedItems);

                // Remove the page
                _cachedPages.Remove(key);

                // Tell interested people that we've removed a page
                System.Diagnostics.Trace.WriteLine("Removed Page: " + key.ToString());
            }
        }

        /// <summary>
        /// Get rid of all the pages after the specified page index.
        /// Unregister all the data items inside them.
        /// </summary>
        private void EmptyCachedPage(int index)
        {
            if (index < 0)
                throw new ArgumentException();

            // Take a copy of the keys, as pages are removed while iterating.
            int[] keys = _cachedPages.Keys.ToArray();

            for (int i = 0; i < keys.Length; i++)
            {
                int key = keys[i];

                // Only pages strictly after index are removed; the page at index itself stays.
                if (key > index)
                {
                    if (!_cachedPages.TryGetValue(key, out DataPage<T>? page)) continue;

                    // Unregister all of the items in the page
                    IList<T> unwrappedItems = page.Items.Cast<DataWrapper<T>>().Select(wrapper => wrapper.Data).ToList();

                    _itemsProvider.UnloadPage(key * PageSize, unwrappedItems);

                    _cachedPages.Remove(key);

                    // Tell interested people that we've removed a page
                    Trace.WriteLine("Removed Page: " + key.ToString());
                }
            }
        }

        /// <summary>
        /// Unloads and fetches again the data of all cached pages.
        /// </summary>
        public void RefreshDataSource()
        {
            // Unload each page's data and fetch it again, but preserve the keys.

            foreach (var key in _cachedPages.Keys.ToArray())
            {
                if (_cachedPages.TryGetValue(key, out DataPage<T>? page))
                {
                    IList<T> unwrappedItems = page.Items.Cast<DataWrapper<T>>().Select(wrapper => wrapper.Data).ToList();
                    _itemsProvider.UnloadPage(key * PageSize, unwrappedItems);
                    // The fetched list fills the page again; the fetched count is not kept.
                    PopulatePage(key, FetchPage(key, unwrappedItems.Count, out _));
                }
            }
        }

        /// <summary>
        /// Called when a page request has been made.
        /// </summary>
        /// <param name="pageIndex">The index of the page to be requested.</param>
        protected virtual void RequestPage(int pageIndex)
        {
            if (!_cachedPages.ContainsKey(pageIndex))
            {
                // Example: Count 250 and PageSize 100 give 100 items for pages 0 and 1 and 50 for
                // page 2. A page past the end gets a length of zero or less.
                int pageLength = Math.Min(PageSize, Count - pageIndex * PageSize);

                DataPage<T> page = new DataPage<T>(pageIndex * PageSize, pageLength);
                _cachedPages.Add(pageIndex, page);
                Trace.WriteLine("Added page: " + pageIndex.ToString());

                // Load the page
                LoadPage(pageIndex, pageLength);
            }

            _cachedPages[pageIndex].TouchTime = DateTime.Now;
        }

        /// <summary>
        /// This perserves the items that the page already contains.  Useful when we need to expand a page.
        /// </summary>
        protected virtual void RequestPage(int pageIndex, int pageOffset)
        {
            if (_cachedPages.ContainsKey(pageIndex))
            {
                // A page holding more than pageOffset items already covers the requested row, so
                // it is only touched. A shorter page is rebuilt below around its existing item
                // list and loaded again.
                if (_cachedPages[pageIndex].Items.Count > pageOffset) //Page has been loaded, no need to reload it
                {
                    _cachedPages[pageIndex].TouchTime = DateTime.Now;
                    return;
                }
            }

            int pageLength = Math.Min(PageSize, Count - pageIndex * PageSize);

            if (!_cachedPages.ContainsKey(pageIndex))
            {
                DataPage<T> page = new DataPage<T>(pageIndex * PageSize, pageLength);
                _cachedPages.Add(pageIndex, page);
                Trace.WriteLine("Added page: " + pageIndex.ToString());

                // Load the page
                LoadPage(pageIndex, pageLength);
            }
            else
            {
                pageLength = Math.Min(PageSize, Count - pageIndex * PageSize);
                DataPage<T> page = new DataPage<T>(pageIndex * PageSize, pageLength, _cachedPages[pageIndex].Items);
                _cachedPages[pageIndex] = page;
                Trace.WriteLine("Updated page: " + pageIndex.ToString());

                // Load the page
                LoadPage(pageIndex, pageLength);
            }

            _cachedPages[pageIndex].TouchTime = DateTime.Now;
        }

        /// <summary>
        /// Fills the indicated page with the given data items.
        /// </summary>
        /// <param name="pageIndex">The index of the page to populate.</param>
        /// <param name="dataItems">The data items of the page.</param>
        protected virtual void PopulatePage(int pageIndex, IList<T> dataItems)
        {
            Trace.WriteLine("Page populated: " + pageIndex.ToString());

            if (_cachedPages.TryGetValue(pageIndex, out DataPage<T>? page))
                page.Populate(dataItems);
        }

        /// <summary>
        /// Removes all cached pages.
        /// </summary>
        protected void EmptyCache()
        {
            // Pages dropped here are not handed back through UnloadPage, unlike in the other
            // removal paths.
            _cachedPages = new Dictionary<int, DataPage<T>>();
        }

        /// <summary>
        /// Gets the total number of items available.
        /// </summary>
        protected virtual void LoadCount()
        {
            Count = FetchCount();
        }

        /// <summary>
        /// Called when the data items for the indicated page need to be loaded.
        /// </summary>
        /// <param name="pageIndex">The index of the page containing the required item.</param>
        /// <param name="pageLength">The number of items to load.</param>
        protected virtual void LoadPage(int pageIndex, int pageLength)
        {
            int totalNumToLoad = 0;

            // Unregister the data the page already holds
            if (_cachedPages[pageIndex].Items.Any(wrapper => wrapper.Data != null))
            {
                IList<T> loadedItems = _cachedPages[pageIndex].Items.Cast<DataWrapper<T>>().Select(wrapper => wrapper.Data).ToList();
                // The data a page already holds is handed back to the provider before the page is
                // fetched again.
                _itemsProvider.UnloadPage(pageIndex * PageSize, loadedItems);
            }

            PopulatePage(pageIndex, FetchPage(pageIndex, pageLength, out totalNumToLoad));

            // The provider's total from FetchRange replaces Count, which raises PropertyChanged on
            // every page load.
            Count = totalNumToLoad;
        }

        protected IList<T> FetchPage(int pageIndex, int pageLength, out int count)
        {
            // The offset is the absolute index of the page's first item; for example, page 3 with
            // PageSize 100 starts at 300.
            return ItemsProvider.FetchRange(pageIndex * PageSize, pageLength, out count);
        }

        protected int FetchCount()
        {
            return ItemsProvider.Count;
        }

        #endregion // Page Management

        #region CollectionChanged

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        #endregion // INotifyCollectionChanged Members


        #region ApplyToMembers


        /// <summary>
        /// Applies the given method to all the members of all pages in use of a page-based collection.
        /// </summary>
        /// <param name="fApply">A method of type T => bool that is applied to each data item.</param>
        public void ApplyToInUseMembers(Func<T, bool> fApply)
        {
            foreach (DataPage<T> page in _cachedPages.Values)
            {
                // Results of fApply are ignored, and pages not in the cache are never visited.
                if (!page.IsInUse)
                    continue;

                foreach (var wrapper in page.Items)
                    fApply(wrapper.Data);
            }
        }

        /// <summary>
        /// Applies the given method to all the members of all pages of a page-based collection.
        /// </summary>
        /// <param name="fApply">A method of type T => bool that is applied to each data item.</param>
        public void ApplyToAllMembers(Func<T, bool> fApply)
        {
            foreach (DataPage<T> page in _cachedPages.Values)
            {
                foreach (var wrapper in page.Items)
                    fApply(wrapper.Data);
            }
        }

        #endregion

        #region IEnumerable<T> Members
        public IEnumerator<DataWrapper<T>> GetEnumerator()
        {
            // Enumerating goes through the indexer, so it loads every page in turn and re-reads
            // Count at each step.
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion // IEnumerable Members

        #region ICollection<T> Members

        public bool IsReadOnly => true;

        public void Add(DataWrapper<T> item)
        {
            if (item == null || item.Data == null)
                throw new ArgumentException("item");

            _itemsProvider.AddElement(item.Data);
        }

        public bool Contains(DataWrapper<T> item)
        {
            foreach (var page in _cachedPages.Values)
            {
                // Only cached pages are searched, so an item in a page that is not loaded is
                // reported as absent.
                if (page.Items.Contains(item))
                    return true;
            }

            return false;
        }

        public void Clear()
        {
        }

        public int IndexOf(DataWrapper<T> item)
        {
            foreach (var pageKvp in _cachedPages)
            {
                int page = pageKvp.Value.Items.IndexOf(item);

                // Example: position 7 in page 3 with PageSize 100 gives 307.
                if (page != -1)
                    return PageSize * pageKvp.Key + page;
            }

            return -1;
        }

        public void Insert(int index, DataWrapper<T> item)
        {
            if (index < 0 || index > Count)
                throw new ArgumentException("index");

            if (item == null || item.Data == null)
                throw new ArgumentException("item");

            _itemsProvider.InsertElement(index, item.Data);
        }

        public void InsertMany(List<int> indexes, List<T> items)
        {
            if (indexes == null)
                throw new ArgumentException("indexes");

            if (items == null)
                throw new ArgumentException("items");

            _itemsProvider.InsertManyElements(indexes, items);
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentException("index");

            // The indexer may load the page. The provider then gets the wrapper's own Index rather
            // than the argument.
            DataWrapper<T>? item = this[index];

            if (item == null)
                return;

            // Just work on the item - Callback system takes it from there.
            _itemsProvider.RemoveElement(item.Index, item.Data);
        }

        public bool Remove(DataWrapper<T> item)
        {
            if (item == null || item.Data == null)
                throw new ArgumentException("item");

            // Just work on the item - Callback system takes it from there.
            _itemsProvider.RemoveElement(item.Index, item.Data);

            return true;
        }

        public void RemoveMany(List<int> indexes, List<T> items)
        {
            if (indexes == null)
                throw new ArgumentException("indexes");

            if (items == null)
                throw new ArgumentException("items");

            _itemsProvider.RemoveManyElements(indexes, items);
        }

        public void CopyTo(DataWrapper<T>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IList Members

        public DataWrapper<T> this[int index]
        {
            get
            {
                // Example with PageSize 100: index 357 is row 57 of page 3. Rows above 50 also
                // request the next page, rows below 50 request the previous one, and row 50
                // requests neither. The next page is requested only while page < Count / PageSize:
                // with Count 250, pages 0 and 1 prefetch, and page 2 does not. Every read also
                // runs CleanUpPages.
                int page = index / PageSize;
                int row = index % PageSize;

                // Trigger the page fetch
                RequestPage(page, row);

                // Trigger the next page fetch
                if (row > PageSize / 2 && page < Count / PageSize)
                    RequestPage(page + 1);

                // Trigger the previous page fetch
                if (row < PageSize / 2 && page > 0)
                    RequestPage(page - 1);

                // Clear out any unused pages
                CleanUpPages();

                // A row beyond what the page holds, or a negative index, gives null despite the
                // non-nullable return type.
                if (row >= _cachedPages[page].Items.Count || row < 0)
                    return null!;
                // Return the item from the page
                if (_cachedPages[page].Items is { Count: > 0 })
                    return _cachedPages[page].Items[row];

                return null!;
            }
            set => throw new NotSupportedException();
        }

        int IList.Add(object value)
        {
            if (value is DataWrapper<T> item)
                Add(item);
            // Count is read after the provider was asked to add, so this is the last position as
            // Count then reports.
            return Count - 1;
        }


        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }



        #region Not Supported

        bool IList.Contains(object value)
        {
            if (value is DataWrapper<T> item)
                return Contains(item);
            return false;
        }

        int IList.IndexOf(object value)
        {
            if (value is DataWrapper<T> item)
                return IndexOf(item);

            return -1;
        }

        void IList.Insert(int index, object value)
        {
            if (value is DataWrapper<T> item)
                Insert(index, item);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            if (value is DataWrapper<T> item)
                Remove(item);
        }
        #endregion // Not Supported

        public bool IsFixedSize => false;

        /// <summary>
        /// Nothing in this class locks, so all members expect to be called from one thread.
        /// </summary>
        public object SyncRoot => this;

        public bool IsSynchronized => false;

        #endregion // IList
    }
}
