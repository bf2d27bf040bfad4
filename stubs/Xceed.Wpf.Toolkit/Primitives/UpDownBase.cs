// Stand-in for the Extended WPF Toolkit's Xceed.Wpf.Toolkit.Primitives.UpDownBase<T>: a control holding a
// Value of type T, raising ValueChanged when it changes. Callers cast pickers to it to read and set Value
// and call Dispose when their window closes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : Control, IDisposable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        private bool disposed;

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected bool IsDisposed => disposed;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpDownBase<T> control = (UpDownBase<T>)d;
            control.OnValueChanged((T)e.OldValue, (T)e.NewValue);
            control.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        /// <summary>Lets the control show the new value.</summary>
        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
        }

        /// <summary>Releases what the control holds; after it the control no longer follows its value.</summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
