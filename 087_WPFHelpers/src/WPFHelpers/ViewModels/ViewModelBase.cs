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
        }
    }
}
