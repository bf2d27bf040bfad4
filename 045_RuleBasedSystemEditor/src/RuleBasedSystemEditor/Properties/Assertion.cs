/*
 * Holds one serializable assertion, a statement string and a type string, and reports edits to
 * listeners. The Statement and Type setters raise PropertyChanging, write the field, then raise
 * PropertyChanged, but only when the new value differs. Listeners live in two delegate fields that
 * are updated by compare-and-swap loops. Registering the same handler method again replaces the
 * earlier subscription instead of adding another. Clone copies the fields without raising events,
 * while Copy goes through the setters and so raises them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Kernel.Collections;
using Kernel.Logic;
using RuleBasedSystemEditor.Dialogs;

namespace RuleBasedSystemEditor.Properties
{
/// --------------------------------------------------------------------------------
    /// <summary>
    /// Represents a single assertion.
    /// </summary>
    /// --------------------------------------------------------------------------------
    [DataContract(Name = "Fact", Namespace = "RuleBasedSystemEditor.Properties")]
    public class Assertion : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region [  Variables  ]

        /// <summary>Update notification for <see cref="PropertyChanged"/>.</summary>
        private PropertyChangedEventHandler _onPropertyChanged = null;
        /// <summary>Update notification for <see cref="PropertyChanging"/>.</summary>
        private PropertyChangingEventHandler _onPropertyChanging = null;

        /// <summary>The assertion's statement.</summary>
        [DataMember(Name = "Statement")]
        private string _DataErrorInfoValue;
        /// <summary>
        /// Serialized as "Type"; the constructor starts it at "Text".
        /// </summary>
        [DataMember(Name = "Type")]
        private string _Type;

        #endregion  //  Variables

        #region [  Properties  ]

        /// <summary>
        /// Backed by _DataErrorInfoValue. Assigning an equal string raises nothing; otherwise
        /// PropertyChanging is raised with the name "Assertion" before the write and
        /// PropertyChanged with "Statement" after it.
        /// </summary>
        public string Statement {
            get { return _DataErrorInfoValue; }
            set { if ((_DataErrorInfoValue != value)) { SetChanging("Assertion"); _DataErrorInfoValue = value; SetChanged("Statement"); } }
        }

        public string Type
        {
            get { return _Type; }
            // Same pattern as Statement: the changing event is raised with "Assertion" and the
            // changed event with "Type".
            set { if ((_Type != value)) { SetChanging("Assertion"); _Type = value; SetChanged("Type"); } }
        }

        #endregion  //  Properties
        /// <summary>
        /// Writes the fields directly, so no events fire, and the new object starts with no
        /// subscribers.
        /// </summary>
        public Assertion Clone()
        {
            return new Assertion()
            {
                _DataErrorInfoValue = _DataErrorInfoValue,
                _Type = _Type
            };
        }

        /// <summary>
        /// Goes through the setters, so listeners on this object get a changing/changed pair for
        /// each value that differs. A null source leaves this object untouched.
        /// </summary>
        public void Copy(Assertion assertion)
        {
            if (assertion != null)
            {
                Statement = assertion.Statement;
                Type = assertion.Type;
            }
        }
        #region [  Events  ]

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Supports INotifyPropertyChanged.
        /// </summary>
        /// --------------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler handler = this._onPropertyChanged;
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // snapshot. If another thread changed the field meanwhile, CompareExchange returns
                // the newer value and the loop retries with it.
                do {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._onPropertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler handler = this._onPropertyChanged;
                // Same retry loop as add, but with Delegate.Remove; removing a handler that is not
                // subscribed leaves the list as it was.
                do {
                    handler2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._onPropertyChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Fires the on prop change event.
        /// </summary>
        /// <param name="prop">The property.</param>
        protected void SetChanged(string prop)
        {
            // With no subscribers the field is null, so nothing is raised.
            if (this._onPropertyChanged != null) {
                this._onPropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is true. When subscribers
        /// exist, every delegate with the same method as handler is removed before the handler is
        /// added, so a method ends up subscribed once.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (!(LogicalCompiler.ValidatingApplication))
            {
                if (_onPropertyChanged == null)
                    PropertyChanged += handler;
                else
                {
                    UnregisterOnPropertyChanged(handler);
                    PropertyChanged += handler;
                }
            }
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_onPropertyChanged != null)
            {
                // The loop walks a copy of the invocation list, so removing entries inside it does
                // not disturb the iteration.
                Delegate[] event_handlers = _onPropertyChanged.GetInvocationList();
                for (int i = 0; i < event_handlers.Length; i++)
                {
                    Delegate d = event_handlers[i];
                    // Matches on the method alone, not the target. For example, the same instance
                    // method registered from two objects leaves only the later object's delegate.
                    if (d.Method == handler.Method)
                    {
                        PropertyChanged -= d as PropertyChangedEventHandler;
                    }
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging {
            // Uses the same compare-and-swap add and remove as PropertyChanged.
            add {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler handler = this._onPropertyChanging;
                do {
                    handler2 = handler;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this._onPropertyChanging, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler handler = this._onPropertyChanging;
                do {
                    handler2 = handler;
                    PropertyChangingEventHandler handler3 = (PropertyChangingEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this._onPropertyChanging, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Called by the setters before a field is written, so listeners still see the old value.
        /// </summary>
        protected void SetChanging(string name)
        {
            if (this._onPropertyChanging != null) {
                PropertyChangingEventArgs e = new PropertyChangingEventArgs(name);
                this._onPropertyChanging(this, e);
            }
        }

        /// <summary>
        /// The collection-changing arguments are themselves PropertyChangingEventArgs, so they are
        /// forwarded unchanged to the same handlers.
        /// </summary>
        protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
        {
            if (this._onPropertyChanging != null)
                this._onPropertyChanging(this, args);
        }

        /// <summary>
        /// Mirrors RegisterOnPropertyChanged for the changing event: it is skipped during
        /// validation, and earlier delegates for the same method are removed before adding.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (_onPropertyChanging == null)
                    PropertyChanging += handler;
                else
                {
                    UnregisterOnPropertyChanging(handler);
                    PropertyChanging += handler;
                }
            }
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_onPropertyChanging != null)
            {
                Delegate[] event_handlers = _onPropertyChanging.GetInvocationList();
                for (int i = 0; i < event_handlers.Length; i++)
                {
                    Delegate d = event_handlers[i];
                    if (d.Method == handler.Method)
                    {
                        PropertyChanging -= d as PropertyChangingEventHandler;
                    }
                }
            }
        }
        #endregion  //  Events

        #region [  Construction  ]

        /// --------------------------------------------------------------------------------
        /// <summary>
        /// Simple constructor.
        /// </summary>
        /// --------------------------------------------------------------------------------
        public Assertion()
        {
            // New assertions start with type "Text". Data contract deserialization does not run
            // this constructor, so loaded objects take Type from the stored data.
            _Type = "Text";
        }

        #endregion  //  Construction

        #region [  IDisposable Members  ]

        /// <summary>
        /// Only the first call does any work. With disposing true it clears both values directly,
        /// without raising events. In either case it then marks the object disposed, so later calls
        /// return at once.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (!_isDisposing)
                {
                    if (disposing)
                    {
                        _DataErrorInfoValue = null;
                        _Type = null;
                    }
                    _isDisposed = true;
                    _isDisposing = false;
                }
            }
        }

        /// --------------------------------------------------------------------------------
        /// <summary>Indicates that the object has been disposed.</summary>
        /// --------------------------------------------------------------------------------
        private bool _isDisposed = false;

        /// <summary>
        /// While this is true, Dispose returns without doing anything.
        /// </summary>
        private bool _isDisposing = false;

        #endregion  //  IDisposable Members
    }
}
