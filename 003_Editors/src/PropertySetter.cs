/*
 * Connects an editable value to a PropertyWrapper. Content reads and writes the wrapper's
 * ContentValue. Every PropertyChanged from the wrapper is re-raised as a change of Content. A
 * write that throws is swallowed and answered with a Content notification, so listeners re-read
 * the value the wrapper still holds. Dispose disposes the wrapper once and releases it.
 */
using System.ComponentModel;
using System;

namespace Editors
{
    public class PropertySetter : INotifyPropertyChanged
    {
        PropertyWrapper _wrapper;
        public PropertySetter(PropertyWrapper wrapper)
        {
            _wrapper = wrapper;
            _wrapper.PropertyChanged += new PropertyChangedEventHandler(_wrapper_PropertyChanged);
        }
        public object Content 
        { 
            get 
            {
                return _wrapper.ContentValue; 
                
            }
            set
            {
                try
                {
                    _wrapper.ContentValue = value;
                }
                catch (Exception)
                {
                    // Raising the change here makes bound views show the wrapper's unchanged value
                    // again instead of the rejected input.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Content"));
                }
            }
        }


        void _wrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The wrapper's property name is ignored, and any change is reported as Content.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Content"));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool _disposed = false;

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the wrapper is disposed at most once.
            if (_disposed)
                return;

            if (disposing)
            {
                // Free managed resources
                if (_wrapper != null)
                {
                    _wrapper.Dispose();
                    _wrapper = null;
                }
            }

            _disposed = true;
        }

    }
}
