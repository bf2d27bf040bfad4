using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Kernel.Logic;
using Kernel.Alarm;
using Kernel.Helpers;
#nullable enable
namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
#if false // repeat of GAlarmItem.3.cs
        /// <summary>
        /// True when any alarm flag relevant to the tag type is set; flags with no value count as
        /// off, so an unconfigured item reports false.
        /// </summary>
        public bool HasAlarmSet
        {
            get
            {
                if (this.IsNumeric)
                {
                    if (this.Lo.HasValue && this.Lo.Value)
                        return true;
                    if (this.LoLo.HasValue && this.LoLo.Value)
                        return true;
                    if (this.Hi.HasValue && this.Hi.Value)
                        return true;
                    if (this.HiHi.HasValue && this.HiHi.Value)
                        return true;
                    if (this.Deviation.HasValue && this.Deviation.Value)
                        return true;
                    if (this.Freeze.HasValue && this.Freeze.Value)
                        return true;
                    if (this.WatchDog.HasValue && this.WatchDog.Value)
                        return true;
                    // The enumeration flag is the last numeric check, so its value is returned as
                    // is; a null flag falls through to false.
                    if (this.Enumeration.HasValue)
                        return this.Enumeration.Value;
                    return false;
                }
                // Tags that are neither numeric nor boolean never report an alarm.
                if (!this.IsBool)
                    return false;
                if (this.True.HasValue && this.True.Value)
                    return true;
                // For boolean tags the true-state alarm wins; a false-state flag is only consulted
                // when the true flag is unset or off.
                if (this.False.HasValue)
                    return this.False.Value;
                return false;
            }
        }

        public AlarmFields Fields
        {
            get
            {
                return this.alarmFields;
            }
            set
            {
                this.alarmFields = value;
            }
        }

        public Dictionary<int, List<GAlarmTagProperty>>? AlarmProperties
        {
            get
            {
                return this.alarmProperties;
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                // Lock-free add: the combined list is published only if no other thread swapped
                // the field meanwhile; otherwise the loop retries with the value it found.
                PropertyChangedEventHandler? current = this.propertyChangedHandler;
                PropertyChangedEventHandler? previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangedEventHandler?)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                // Same compare-and-swap retry as add; removing a handler that is not in the list
                // leaves the field unchanged and the loop ends after one pass.
                PropertyChangedEventHandler? current = this.propertyChangedHandler;
                PropertyChangedEventHandler? previous;
                do
                {
                    previous = current;
                    var reduced = (PropertyChangedEventHandler?)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
#endif

        private void RaisePropertyChanged(string info)
        {
            // The field is read once into a local so a concurrent unsubscribe cannot null it
            // between the check and the call.
            var handler = this.propertyChangedHandler;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(info));
        }

#if false // repeat of GAlarmItem.3.cs
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated no handler is attached at all, so nothing
            // fires during validation.
            if (LogicalCompiler.ValidatingApplication)
                return;
            // only one per object and handler is allowed (should be enough for checks)
            var list = this.propertyChangedHandler?.GetInvocationList();
            if (list != null)
            {
                // The array is a snapshot, so removing entries inside the loop does not disturb
                // the iteration.
                for (int i = 0; i < list.Length; i++)
                {
                    var method = list[i];
                    // Duplicates are matched by target method only, not by target instance, so
                    // registering a handler from a second object removes the first object's
                    // subscription of the same method.
                    if (method.Method == handler.Method)
                        PropertyChanged -= (PropertyChangedEventHandler)method;
                }
            }

            // After the loop at most this one entry for the method remains.
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            var list = this.propertyChangedHandler?.GetInvocationList();
            if (list == null)
                return;
            foreach (var method in list)
            {
                // Every entry with the same method is removed, whichever object it is bound to.
                if (method.Method != handler.Method)
                    continue;
                PropertyChanged -= (PropertyChangedEventHandler)method;
            }
        }

        public bool InUndoRedo
        {
            get
            {
                return this.inUndoRedo;
            }
            set
            {
                this.inUndoRedo = value;
            }
        }

        public event PropertyChangingEventHandler? PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler? current = this.propertyChangingHandler;
                PropertyChangingEventHandler? previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangingEventHandler?)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.propertyChangingHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                PropertyChangingEventHandler? current = this.propertyChangingHandler;
                PropertyChangingEventHandler? previous;
                do
                {
                    previous = current;
                    var reduced = (PropertyChangingEventHandler?)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.propertyChangingHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
#endif

        private void RaisePropertyChanging(string info)
        {
            var handler = this.propertyChangingHandler;
            if (handler == null)
                return;
            handler(this, new PropertyChangingEventArgs(info));
        }

#if false // repeat of GAlarmItem.3.cs
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;
            // only one per object and handler is allowed (should be enough for checks)
            var list = this.propertyChangingHandler?.GetInvocationList();
            if (list != null)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    var method = list[i];
                    // As with PropertyChanged, matching is by method only, so one entry per method
                    // stays registered across all subscribers.
                    if (method.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)method;
                }
            }

            PropertyChanging += handler;
        }
#endif
    }
}
