/*
 * Defines the control that the resize/rotate adorner draws, with two dependency properties
 * registered once in the static constructor: an integer marker style and a zoom level that
 * defaults to 1. Read-only Thickness properties derive negative margins from the zoom level. The
 * ZoomLevel setter raises PropertyChanged for each of these margins so that bound elements read
 * them again. Handlers for PropertyChanged and for the style-change event are added through
 * Register methods and removed through Unregister methods. These methods check the application's
 * validation flag and match handlers by their method.
 */
using Kernel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Adorners
{
    public class ResizeRotateChrome : Control, INotifyPropertyChanged
    {
        static ResizeRotateChrome()
        {
#pragma warning disable CA1031
            try
            {
                // Both properties use OnStyleChanged as their change callback. MarkerStyle
                // defaults to 0 and ZoomLevel to 1.0, which gives margins of -4 and -8 at the
                // default zoom.
                MarkerStyleProperty = DependencyProperty.Register("MarkerStyle", typeof(int), typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(0, new PropertyChangedCallback(OnStyleChanged)));
                ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ResizeRotateChrome), new FrameworkPropertyMetadata((double)1, new PropertyChangedCallback(OnStyleChanged)));
            }
            catch
            {
                Manager.Management.EventHandler.AddMessage(string.Format("error: {0}()", System.Reflection.MethodBase.GetCurrentMethod()?.Name));
            }
#pragma warning restore CA1031 
        }

        // Using a DependencyProperty as the backing store for MarkerStyle.  This enables animation, styling, binding, etc
        public static readonly DependencyProperty MarkerStyleProperty;
        public static readonly DependencyProperty ZoomLevelProperty;

        #region properties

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
                // Only assignments made through this CLR setter raise the notifications below.
                // They name every computed margin because each margin getter reads ZoomLevel.
                SetValue(ZoomLevelProperty, value);
                NotifyPropertyChanged("ResizeDefaultMargin");
                NotifyPropertyChanged("ResizeLeftMargin");
                NotifyPropertyChanged("ResizeTopMargin");
                NotifyPropertyChanged("ResizeRightMargin");
                NotifyPropertyChanged("ResizeBottomMargin");
                NotifyPropertyChanged("ZoomLevel");
                NotifyPropertyChanged("RotateMargin");
            }
        }

        public Thickness RotateMargin
        {
            get
            {
                // The margin scales with zoom: at ZoomLevel 2 it is -16 on all four sides, which
                // is twice the default resize margin.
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
                // Each side-specific margin offsets a single edge. For example, ZoomLevel 1.5
                // gives a left margin of -6 and zero on the other sides.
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

        #endregion

        private static void OnStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

#pragma warning disable CA1003
        public event OnStyleChangeHandler OnStyleChangeEvent;
#pragma warning restore CA1003

        public void RegisterOnStyleChangeEvent(OnStyleChangeHandler handler)
        {
            // While the application is validating, any subscribed handler with the same method is
            // removed before the add, so repeated registration leaves a single copy of that
            // method.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication && OnStyleChangeEvent != null)
            {
                UnregisterOnStyleChangeEvent(handler);
            }
            OnStyleChangeEvent += handler;
        }

        public void UnregisterOnStyleChangeEvent(OnStyleChangeHandler handler)
        {
            if (OnStyleChangeEvent != null)
            {
                // The loop walks a snapshot of the invocation list, so removing handlers during
                // the loop is allowed. Matching uses Method only, so handlers with that method are
                // removed whatever instance they are bound to.
                Delegate[] d = OnStyleChangeEvent.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    if (d[i].Method == handler.Method)
                    {
                        OnStyleChangeEvent -= (OnStyleChangeHandler)d[i];
                    }
                }
            }
        }

#pragma warning disable CA1003
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CA1003

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is validating and subscribers already exist, this call only
            // removes handlers that have the same method and does not add handler. In every other
            // case it subscribes handler.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication && PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            else
                PropertyChanged += handler;
        }
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                // As in UnregisterOnStyleChangeEvent, every entry whose Method equals
                // handler.Method is removed, so duplicates go in one call.
                Delegate[] d = PropertyChanged.GetInvocationList();
                for (int i = 0; i < d.Length; i++)
                {
                    if (d[i].Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)d[i];
                    }
                }
            }
        }
    }
}
