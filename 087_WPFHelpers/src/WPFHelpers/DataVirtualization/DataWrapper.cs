using System.ComponentModel;

namespace WPFHelpers.DataVirtualization
{
    /// <summary>
    /// One row of a VirtualizingCollection: its index in the whole list and its item, which stays
    /// null (IsLoading) until the page holding it has been fetched.
    /// </summary>
    /// <typeparam name="T">The type of the item.</typeparam>
    public class DataWrapper<T> : INotifyPropertyChanged where T : class
    {
        private int index;
        private T data;

        public DataWrapper(int index)
        {
            this.index = index;
        }

        public DataWrapper(int index, T data)
        {
            this.index = index;
            this.data = data;
        }

        /// <summary>The index of the item in the whole list.</summary>
        public int Index
        {
            get { return index; }
            set
            {
                if (index == value)
                    return;
                index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        /// <summary>The item; null while its page is loading.</summary>
        public T Data
        {
            get { return data; }
            internal set
            {
                data = value;
                OnPropertyChanged(nameof(Data));
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool IsLoading => data == null;

        /// <summary>True while something listens to the row (a bound view shows it).</summary>
        public bool IsInUse => PropertyChanged != null;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
