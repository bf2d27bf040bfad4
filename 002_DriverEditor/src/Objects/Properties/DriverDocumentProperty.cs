/*
 * Holds one driver property (value, name, type and two connection flags) as a data-contract record
 * that other code can watch for changes. Only the Value setter raises notifications:
 * PropertyChanging first, then PropertyChanged, and only when the new string differs. Handlers are
 * kept in delegate fields that are updated with a lock-free compare-and-swap loop. The Register
 * methods first drop any handler with the same target method, so a method ends up subscribed once,
 * and they do nothing while LogicalCompiler.ValidatingApplication is true. Equals compares the
 * same five members that Clone and Copy transfer.
 */
using Kernel.Logic;
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.Serialization;
using WPFHelpers.Properties;

namespace DriverEditor.Objects.Properties
{
    /// <summary>
    /// Class used to represent a property of a driver
    /// </summary>
    [DataContract(Name = "DriverDocumentProperty", Namespace = "DriverEditor.Objects.Properties")]
    public partial class DriverDocumentProperty : INotifyPropertyChanged, INotifyPropertyChanging
    {
        #region Notify overload
        /// <summary>
        /// The DataMember names are the serialized keys, so renaming them breaks reading previously
        /// stored documents, while renaming the field itself does not.
        /// </summary>
        [DataMember(Name = "Value")]
        private string _value;

        public string Value
        {
            // A null backing value reads as an empty string, so callers and Equals never see null
            // here.
            get 
            { 
                if (_value != null) 
                    return _value; 
                return "";  
            }
            set
            {
                // The comparison is against the raw field, so assigning "" while the field is null
                // still raises both events even though the getter returned "" before and after.
                if (_value != value)
                {
                    SetChanging(nameof(Value));
                    _value = value;
                    SetChanged(nameof(Value));
                }
            }
        }


        /// <summary>
        /// Name, Type and the two flags below store silently and raise no change events.
        /// </summary>
        [DataMember(Name = "Name")]
        private string _name;
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        [DataMember(Name = "Type")]
        private string _type;
        public string Type
        {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// The serialized key starts in lower case ("isConnection"), unlike the property name.
        /// </summary>
        [DataMember(Name = "isConnection")]
        private bool _isConnection;
        public bool IsConnection
        {
            get => _isConnection;
            set
            {
                _isConnection = value;
            }
        }

        [DataMember(Name = "connectionEnabled")]
        private bool _connectionEnabled;
        public bool ConnectionEnabled
        {
            get => _connectionEnabled;
            set
            {
                _connectionEnabled = value;
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanged; the custom accessors below update it atomically.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    // The swap succeeds only if the field still holds the snapshot taken before
                    // combining; if another thread changed it in between, the returned value
                    // differs and the loop retries with that newer list.
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // present leaves the list unchanged and the loop ends after one pass.
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }

        public void SetChanged(string name)
        {
            while (true)
            {
                // With no subscribers nothing is raised; otherwise the loop body runs exactly
                // once.
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(name));
                    break;
                }
                return;
            }
        }

        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, registration is skipped entirely, so no
            // handler is attached.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            // An existing handler for the same method is removed before adding, so repeated
            // registration of one method does not make it fire twice.
            if (_propertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
            {
                PropertyChanged += handler;
            }
        }

        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (_propertyChanged != null)
            {
                Delegate[] invocationList = _propertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];
                    // Matching is by method alone, not by target, so delegates to the same method
                    // bound to different objects are all removed.
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)(object)@delegate;
                    }
                }
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanging, maintained the same way as _propertyChanged.
        /// </summary>
        private PropertyChangingEventHandler _propertyChanging;

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler propertyChangingEventHandler = _propertyChanging;
                PropertyChangingEventHandler propertyChangingEventHandler2;
                do
                {
                    propertyChangingEventHandler2 = propertyChangingEventHandler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
                    propertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler2);
                }
                while (propertyChangingEventHandler != propertyChangingEventHandler2);
            }
            remove
            {
                PropertyChangingEventHandler propertyChangingEventHandler = _propertyChanging;
                PropertyChangingEventHandler propertyChangingEventHandler2;
                do
                {
                    propertyChangingEventHandler2 = propertyChangingEventHandler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
                    propertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler2);
                }
                while (propertyChangingEventHandler != propertyChangingEventHandler2);
            }
        }

        /// <summary>
        /// Raised by the Value setter before the field is written, so handlers still read the old
        /// value.
        /// </summary>
        public void SetChanging(string name)
        {
            if (_propertyChanging != null)
            {
                _propertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (_propertyChanging != null)
                {
                    Delegate[] invocationList = _propertyChanging.GetInvocationList();
                    foreach (Delegate @delegate in invocationList)
                    {
                        // Removes every delegate whose method matches before adding, inlining the
                        // same matching-by-method rule used by UnregisterOnPropertyChanging.
                        if (@delegate.Method == handler.Method)
                        {
                            PropertyChanging -= (PropertyChangingEventHandler)(object)@delegate;
                        }
                    }
                    PropertyChanging += handler;
                }
                else
                {
                    PropertyChanging += handler;
                }
            }
        }

        /// <summary>
        /// Unlike the Register methods, unregistering is not skipped during validation.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                Delegate[] invocationList = _propertyChanging.GetInvocationList();
                foreach (Delegate @delegate in invocationList)
                {
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)(object)@delegate;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Two properties are equal only when Value, Name, Type, IsConnection and ConnectionEnabled
        /// all match; any object that is not a DriverDocumentProperty, including null, gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            DriverDocumentProperty ddp = obj as DriverDocumentProperty;
            if (ddp != null)
            {
                // Value goes through the getter, so a null value and "" compare equal, and the
                // call cannot fail on null.
                if (!ddp.Value.Equals(Value))
                {
                    return false;
                }
                if (!string.Equals(ddp.Name, Name))
                {
                    return false;
                }
                if (!string.Equals(ddp.Type, Type))
                {
                    return false;
                }
                // The same local is reused for both flag comparisons.
                bool IsConn = ddp.IsConnection;
                if (!IsConn.Equals(IsConnection))
                {
                    return false;
                }
                IsConn = ddp.ConnectionEnabled;
                if (!IsConn.Equals(ConnectionEnabled))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new instance with the five data members only; subscribers are not carried over.
        /// </summary>
        public DriverDocumentProperty Clone()
        {
            // Value is copied through the getter, so a null value becomes "" in the clone.
            return new DriverDocumentProperty
            {
                Value = Value,
                Name = Name,
                Type = Type,
                IsConnection = IsConnection,
                ConnectionEnabled = ConnectionEnabled
            };
        }

        /// <summary>
        /// A null argument leaves this instance unchanged.
        /// </summary>
        public void Copy(DriverDocumentProperty ddp)
        {
            if(ddp != null)
            {
                // Only this assignment can raise change events on this instance, and only when the
                // value actually differs.
                Value = ddp.Value;
                Name = ddp.Name;
                Type = ddp.Type;
                IsConnection = ddp.IsConnection;
                ConnectionEnabled = ddp.ConnectionEnabled;
            }
        }
    }
}
