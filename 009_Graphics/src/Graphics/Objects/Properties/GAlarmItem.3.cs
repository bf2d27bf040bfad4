/*
 * Part of GAlarmItem that reports whether any alarm flag is raised, exposes the alarm fields and
 * the per-key alarm property lists, and manages the PropertyChanged and PropertyChanging
 * subscriptions. Both event accessors update their backing delegate with a compare-and-swap loop,
 * so concurrent subscribes and unsubscribes do not overwrite each other. The Register methods
 * first drop any subscribed delegate with the same method and then add the handler. They do
 * nothing while LogicalCompiler.ValidatingApplication is true.
 */
using System;
using System.ComponentModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Logic;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, System.IComparable, System.IDisposable, ScreenTagDic
    {
        /// <summary>
        /// Checks the flags in a fixed order and returns true at the first one set; a null flag
        /// counts as not set. IsNumeric is tested first, so the True and False flags are never read
        /// for a numeric item. An item that is neither numeric nor bool gives false. For example, a
        /// numeric item with only Hi set to true returns true at the Hi check.
        /// </summary>
        public bool HasAlarmSet
        {
            get
            {
                if (IsNumeric)
                {

                    // Each returned Value is true here, because the condition just required it.
                    if (HiHi != null && HiHi.Value)
                        return HiHi.Value;

                    if (Hi != null && Hi.Value)
                        return Hi.Value;

                    if (Lo != null && Lo.Value)
                        return Lo.Value;

                    if (LoLo != null && LoLo.Value)
                        return LoLo.Value;

                    if (Deviation != null && Deviation.Value)
                        return Deviation.Value;

                    if (Freeze != null && Freeze.Value)
                        return Freeze.Value;

                    if (WatchDog != null && WatchDog.Value)
                        return WatchDog.Value;
                
                    if (Enumeration != null && Enumeration.Value)
                        return Enumeration.Value;

                    // No numeric flag is set, so the result is false.
                    return false;
                }
                
                if (IsBool)
                {
                    if (True != null && True.Value)
                        return True.Value;
                    if (False != null && False.Value)
                        return False.Value;
                }

                return false;
            }
        }

        /// <summary>
        /// Assigning Fields raises neither PropertyChanging nor PropertyChanged.
        /// </summary>
        public AlarmFields Fields 
        { 
            get => alarmFields;
            set
            {
                alarmFields = value;
            }
        }

        /// <summary>
        /// Returns the backing dictionary itself, so changes made by callers change this item's
        /// state.
        /// </summary>
        public Dictionary<int, List<GAlarmTagProperty>> AlarmProperties => alarmProperties;


        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Snapshot the delegate, build the combined list, and publish it only if the field
                // still holds the snapshot. Otherwise CompareExchange returns the newer value and
                // the loop retries with it.
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, curHandler);
                } while (handler != curHandler);
            }
            remove
            {
                PropertyChangedEventHandler handler = propertyChanged;
                PropertyChangedEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    // If value is not subscribed, Delegate.Remove leaves the list unchanged and
                    // the swap stores the same delegate.
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, newHandler, curHandler);
                } while (handler != curHandler);
            }
        }

        void OnPropertyChanged(string info)
        {
            // With no subscribers the field is null and nothing is raised.
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(info));
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is attached.
            if (LogicalCompiler.ValidatingApplication)
                return;
            
            if (propertyChanged != null)
            {
                var dists = propertyChanged.GetInvocationList();
                for (var i = 0; i < dists.Length; i++)
                {
                    Delegate del = dists[i];
                    // Matching is by method only, not by target. A delegate for the same method on
                    // another instance is removed too.
                    if (del.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
            // Because matching delegates were removed first, repeated calls with the same handler
            // leave a single subscription for that method.
            PropertyChanged += handler;
        }
        /// <summary>
        /// Removes every subscribed delegate whose method matches, whatever its target. Unlike
        /// registration, it ignores the validation flag and returns early when nothing is
        /// subscribed.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null)
                return;

            var dists = propertyChanged.GetInvocationList();
            for (var i = 0; i < dists.Length; i++)
            {
                Delegate del = dists[i];
                if (del.Method != handler.Method)
                    continue;
                PropertyChanged -= (PropertyChangedEventHandler)del;
            }
        }

        /// <summary>
        /// InUndoRedo is a plain flag; setting it raises no change events.
        /// </summary>
        public bool InUndoRedo
        {
            get => inUndoRedo;
            set
            {
                inUndoRedo = value;
            }
        }
        
        /// <summary>
        /// The same lock-free add and remove pattern as PropertyChanged, applied to
        /// propertyChangingHandler.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add 
            {
                PropertyChangingEventHandler handler = propertyChangingHandler;
                PropertyChangingEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Combine(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChangingHandler, newHandler, curHandler);
                } while (handler != curHandler);
            }
            remove 
            {
                PropertyChangingEventHandler handler = propertyChangingHandler;
                PropertyChangingEventHandler curHandler;
                do
                {
                    curHandler = handler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)Delegate.Remove(curHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChangingHandler, newHandler, curHandler);
                } while (handler != curHandler);
            }
        }

        /// <summary>
        /// Passes the property name to the PropertyChanging subscribers, or does nothing when there
        /// are none.
        /// </summary>
        void OnPropertyChanging(string info)
        {
            if (propertyChangingHandler != null)
                propertyChangingHandler(this, new PropertyChangingEventArgs(info));
        }
        /// <summary>
        /// Behaves like RegisterOnPropertyChanged for the changing event: it is skipped during
        /// validation, removes delegates with the same method, then adds the handler once.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            
            if (propertyChangingHandler != null)
            {
                var dists = propertyChangingHandler.GetInvocationList();
                for (var i = 0; i < dists.Length; i++)
                {
                    Delegate del = dists[i];
                    if (del.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
            PropertyChanging += handler;
        }
    }


}
