/*
 * Holds two dependency properties that set how resize and rotate handles are drawn: ZoomLevel,
 * default 1.0, and MarkerStyle, default 0. Six Thickness properties are computed from ZoomLevel,
 * so the handles sit outside the element by an amount that grows with zoom. These are plain
 * getters, so the ZoomLevel CLR setter raises PropertyChanged for itself and each derived name so
 * that bindings read them again. Both events have Register and Unregister helpers. Registering
 * first removes any subscriber with the same target method, so registering a method repeatedly
 * leaves one subscription.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace Graphics.Objects.Adorners
{
    public class ResizeRotateChrome : Control, INotifyPropertyChanged
    {
        // Fields
        public static readonly DependencyProperty MarkerStyleProperty;
        public static readonly DependencyProperty ZoomLevelProperty;

        // Events
        public event OnStyleChangeHandler OnStyleChangeEvent;

        // Methods
        static ResizeRotateChrome()
        {
            ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(1.0, OnChanged));
            MarkerStyleProperty = DependencyProperty.Register("MarkerStyle", typeof(int), typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(0, OnChanged));
        }

        static void OnChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The change callback does nothing, so a ZoomLevel change made through SetValue or a
            // binding raises no PropertyChanged for the margin properties.
            ;
        }

        public void RegisterOnStyleChangeEvent(OnStyleChangeHandler handler)
        {
            // Clearing matching delegates before adding keeps each method subscribed at most once.
            if (OnStyleChangeEvent != null) UnregisterOnStyleChangeEvent(handler);
            OnStyleChangeEvent += handler;
        }

        public void UnregisterOnStyleChangeEvent(OnStyleChangeHandler handler)
        {
            if (OnStyleChangeEvent == null)
                return;
            var handlers = OnStyleChangeEvent.GetInvocationList();
            for (var i = 0; i < handlers.Length; ++i)
            {
                var registered = handlers[i];
                // Matching compares only the MethodInfo and ignores the delegate's target. Two
                // instances subscribing the same method therefore replace each other.
                if (registered.Method == handler.Method)
                {
                    // GetInvocationList returns an array copy, so removing from the event inside
                    // the loop does not disturb the iteration.
                    OnStyleChangeEvent -= (OnStyleChangeHandler)registered;
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;            
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While Kernel.Logic.LogicalCompiler.ValidatingApplication is true, no handler is
            // attached at all.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanged != null) UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;
            var list = PropertyChanged.GetInvocationList();
            for (var i = 0; i < list.Length; ++i)
            {
                var registered = list[i];
                if (registered.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)registered;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Properties
        public int MarkerStyle
        {
            get
            {
                return (int)GetValue(MarkerStyleProperty);
            }
            set
            {
                SetValue(MarkerStyleProperty, value);
            }
        }

        public double ZoomLevel
        {
            get
            {
                return (double)GetValue(ZoomLevelProperty);
            }
            set
            {
                SetValue(ZoomLevelProperty, value);
                // Each margin name must be raised here, because the margins have no change source
                // of their own.
                OnPropertyChanged("ZoomLevel");
                OnPropertyChanged("RotateMargin");
                OnPropertyChanged("ResizeDefaultMargin");
                OnPropertyChanged("ResizeLeftMargin");
                OnPropertyChanged("ResizeTopMargin");
                OnPropertyChanged("ResizeRightMargin");
                OnPropertyChanged("ResizeBottomMargin");
            }
        }

        public Thickness RotateMargin
        {
            get
            {
                // ZoomLevel 2 gives -16 on every side, pushing the rotate area 16 units past each
                // edge.
                return new Thickness(ZoomLevel * -8);
            }
        }

        public Thickness ResizeDefaultMargin
        {
            get
            {
                return new Thickness(ZoomLevel * -4);
            }
        }

        public Thickness ResizeLeftMargin
        {
            get
            {
                // Only one side is offset. With ZoomLevel 0.5 the result is left -2 and the other
                // three sides 0.
                return new Thickness(ZoomLevel * -4, 0, 0, 0);
            }
        }

        public Thickness ResizeTopMargin
        {
            get
            {
                return new Thickness(0, ZoomLevel * -4, 0, 0);
            }
        }

        public Thickness ResizeRightMargin
        {
            get
            {
                return new Thickness(0, 0, ZoomLevel * -4, 0);
            }
        }

        public Thickness ResizeBottomMargin
        {
            get
            {
                return new Thickness(0, 0, 0, ZoomLevel * -4);
            }
        }
    }
}
