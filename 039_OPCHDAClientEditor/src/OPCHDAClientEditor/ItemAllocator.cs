/*
 * Wraps one object, kept only if it is of type T, and exposes it read-only through Selected. The
 * property-change events accept handlers but discard them, so subscribers are never notified.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace OPCHDAClientEditor
{
    public class ItemAllocator<T> : IItemAllocator, INotifyPropertyChanged, INotifyPropertyChanging where T : class
    {
        T _Value;
        string _Enable;

        /// <summary>
        /// Static, so each closed ItemAllocator type shares one factory instance.
        /// </summary>
        static OPCHDAFactory _Factory = new OPCHDAFactory();

        private string Enable
        {
            get { return _Enable; }
            set { _Enable = value; }
        }

        public ItemAllocator()
        {
        }

        public ItemAllocator(object data)
        {
            // A null argument or one of another type leaves Selected null.
            if (data is T)
                _Value = data as T;
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add { }
            remove { }
        }

        public object Selected
        {
            get { return _Value; }
        }
    }
}
