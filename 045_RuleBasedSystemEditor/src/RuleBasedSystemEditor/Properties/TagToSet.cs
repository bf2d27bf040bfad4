/*
 * Holds one tag and its string value as a data-contract object and reports edits through both the
 * PropertyChanging and PropertyChanged interfaces. Each setter that accepts a new value raises
 * Changing before the field is written and Changed after, so Changing handlers still read the old
 * value. Subscriptions use lock-free compare-and-swap loops over private delegate fields. The
 * Register and Unregister helpers match handlers by their method alone, and both Register helpers
 * do nothing while the logical compiler is validating the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// Represents a tag and its value
    /// </summary>
    [DataContract(Name = "TagToSet")]
    public class TagToSet : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging
    {
        #region public

        #region [DataMember] Tag
        /// <summary>
        /// The actual tag itself
        /// </summary>
        [DataMember(Name = "Tag")]
        private string _Tag;
        /// <summary>
        /// The actual tag itself
        /// </summary>
        public string Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                // Ordinal string comparison, so assigning an equal string raises no events.
                if (_Tag != value)
                {
                    SetChanging("Tag");

                    _Tag = value;

                    NotifyPropertyChanged("Tag");
                }


            }
        }
        #endregion

        #region [DataMember] Value
        /// <summary>
        /// The actual value of the tag
        /// </summary>
        [DataMember(Name = "Value")]
        private string _Value;
        /// <summary>
        /// The actual value of the tag
        /// </summary>
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Besides skipping an unchanged value, this refuses any value equal to the current
                // Tag. For example, with Tag "speed", setting Value to "speed" is silently ignored
                // and no events fire.
                if (_Value != value && value != Tag)
                {
                    SetChanging("Value");

                    _Value = value;

                    NotifyPropertyChanged("Value");
                }

            }
        }
        #endregion

        #region Clone()
        /// <summary>
        /// This method is used to clone the Property.
        /// That is, it creates another Property that is like this one
        /// without being this one.
        /// </summary>
        /// <returns>Another instance of this property</returns>
        public TagToSet Clone()
        {
            // Tag is assigned before Value, so Value's check against Tag runs on the copied tag.
            // The copy starts with no subscribers, because the handler fields belong to the new
            // instance.
            return new TagToSet()
            {
                Tag = this.Tag,
                Value = this.Value
            };
        }
        #endregion

        #region Equals(Property other)
        /// <summary>
        /// Handy method for checking if two properties are the same
        /// </summary>
        /// <param name="other">The object to compare to this instance</param>
        public Boolean Equals(TagToSet other)
        {
            // A null argument gives false rather than throwing. This overload is chosen only when
            // the argument's static type is TagToSet.
            if (other == null)
                return false;
            // Both strings must match ordinally; for example "a"/"1" and "a"/"2" are not equal.
            if (Tag == other.Tag)
                if (Value == other.Value)
                    return true;

            return false;
        }
        #endregion

        #region Events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {

                System.ComponentModel.PropertyChangedEventHandler handler;
                System.ComponentModel.PropertyChangedEventHandler newhandler;

                // Combine works on a snapshot, and CompareExchange publishes it only if the field
                // still holds that snapshot. Otherwise another thread changed the list, and the
                // loop retries with the fresh value.
                do
                {
                    handler = cs;
                    newhandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref cs,
                    newhandler, handler));

            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler;
                System.ComponentModel.PropertyChangedEventHandler newhandler;

                do
                {
                    handler = cs;
                    newhandler = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(handler, value);
                }
                while (handler != System.Threading.Interlocked.CompareExchange(ref cs,
                    newhandler, handler));
            }
        }
        private void NotifyPropertyChanged(global::System.String propertyName)
        {
            // Nothing is raised when there are no subscribers.
            if ((this.cs != null))
            {
                this.cs(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // While the application is being validated, registration is skipped entirely.
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (cs == null)
                {
                    PropertyChanged += handler;
                }
                else
                {
                    // Every existing entry whose Method equals the new handler's Method is
                    // removed, whatever its target. For example, with [A.OnChange, B.OnChange,
                    // C.Other], registering D.OnChange leaves [C.Other, D.OnChange]. Each method
                    // is therefore subscribed once.
                    Delegate[] invocationList = cs.GetInvocationList();

                    for (int i = 0; i < invocationList.Length; i++)
                    {
                        Delegate d = invocationList[i];

                        if (d.Method == handler.Method)
                        {
                            PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)d;
                        }
                    }

                    PropertyChanged += handler;
                }
            }
            return;
        }
        /// <summary>
        /// Unlike registration, this runs even during validation.
        /// </summary>
        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (cs == null)
            {
                return;
            }

            // The invocation list is a snapshot, so removing entries inside the loop does not
            // disturb the iteration.
            Delegate[] invocationList = cs.GetInvocationList();

            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate d = invocationList[i];

                // Matching is by method only, so handlers on other instances that use the same
                // method are removed too.
                if (d.Method == handler.Method)
                {
                    PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)d;
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler lastHandler;
                PropertyChangingEventHandler newhandler;
                PropertyChangingEventHandler read;
                do
                {
                    lastHandler = _propertyChanging;
                    newhandler = (PropertyChangingEventHandler)System.Delegate.Combine(lastHandler, value);
                    // Keeping the value returned by CompareExchange lets the loop compare it
                    // directly. A mismatch means another thread won the race.
                    read = System.Threading.Interlocked.CompareExchange(ref _propertyChanging,
                        newhandler, lastHandler);
                }
                while (lastHandler != read);
            }
            remove
            {
                PropertyChangingEventHandler lastHandler;
                PropertyChangingEventHandler newhandler;
                PropertyChangingEventHandler read;
                do
                {
                    lastHandler = _propertyChanging;
                    newhandler = (PropertyChangingEventHandler)System.Delegate.Remove(lastHandler, value);
                    read = System.Threading.Interlocked.CompareExchange(ref _propertyChanging,
                        newhandler, lastHandler);
                }
                while (lastHandler != (object)read);
            }
        }
        /// <summary>
        /// Called by setters before the field is written, so Changing handlers see the previous
        /// value through the getters.
        /// </summary>
        protected void SetChanging(string prop)
        {

            {
                if (_propertyChanging != null)
                {
                    _propertyChanging(this, new PropertyChangingEventArgs(prop));
                }

            }
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Registration is a no-op during validation.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            // With no subscribers there is nothing to deduplicate, so the handler is added
            // directly.
            if (_propertyChanging == null)
            {
                PropertyChanging += handler;
                return;
            }

            Delegate[] invocationList = _propertyChanging.GetInvocationList();

            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate d = invocationList[i];

                // This removes every existing subscription that uses the same method, whatever its
                // target, before the new handler is added.
                if (d.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)d;
                }
            }

            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Returns at once when nothing is subscribed.
            if (_propertyChanging == null)
            {
                return;
            }


            Delegate[] invocationList = _propertyChanging.GetInvocationList();

            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate d = invocationList[i];

                if (d.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)d;
                }
            }
        }
        #endregion

        #region method [public] Dispose(bool disposing)
        public void Dispose(bool disposing)
        {
            // Runs at most once, and not while the instance is flagged as in use. A later call
            // finds _disposed set and does nothing.
            if (!_disposed && !_isInUse)
            {
                if (disposing)
                {
                    // The fields are written directly, so clearing them raises no change events.
                    _Tag = null;
                    _Value = null;
                }
                _disposed = true;
                _isInUse = false;
            }
        }
        #endregion

        #region method [public] TagToSet()
        public TagToSet()
        {
            // Both strings start empty rather than null, so a fresh instance equals another fresh
            // instance under Equals.
            _Tag = "";
            _Value = "";
        }
        #endregion

        #endregion

        #region private
        #region fields
        /// <summary>
        /// Handlers registered to the PropertyChanged event
        /// </summary>
        private PropertyChangedEventHandler cs;

        /// <summary>
        /// Handlers registered to the PropertyChanging event
        /// </summary>
        private PropertyChangingEventHandler _propertyChanging;

        /// <summary>
        /// has the object been disposed yet
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// While true, Dispose leaves the object untouched.
        /// </summary>
        private bool _isInUse;
        #endregion
        #endregion
    }
}
