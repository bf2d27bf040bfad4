using System;
using System.ComponentModel;

namespace WPFHelpers.ViewModels
{
    /// <summary>
    /// Base of the view models: tells of its property changes and can be disposed.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set once Dispose has run; a disposed model (the tags editor's tree nodes) compares equal
        /// to nothing and builds no more children.
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// Subscribes the handler once: an earlier subscription of the same method is removed first.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null || handler == null)
                return;
            foreach (Delegate d in PropertyChanged.GetInvocationList())
                if (d.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)d;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Lets go of the listeners; derived models free their own state and call this.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
                PropertyChanged = null;
            _disposed = true;
        }
    }
}
