using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Graphics.Objects
{
    /// <summary>
    /// The collection a data grid shows while its rows are read on a background task (GDataGrid.LoadData,
    /// written from that caller): AddBatch adds the rows a batch at a time and tells the view
    /// once a batch instead of once a row.
    /// </summary>
    public class ObservableCollectionBatch<T> : ObservableCollection<T>
    {
        public void AddBatch(IEnumerable<T> items, int batchSize)
        {
            if (items == null)
                return;
            List<T> all = items.ToList();
            for (int start = 0; start < all.Count; start += batchSize)
            {
                foreach (T item in all.Skip(start).Take(batchSize))
                    Items.Add(item);
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
