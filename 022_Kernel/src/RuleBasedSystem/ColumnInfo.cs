/*
 * Describes one rule-system column as a name plus a type string, serialized by DataContract and
 * observable through PropertyChanged. Setting TypeIndex picks the type from a fixed list of basic
 * type names, and IsBasicType checks the current type against that list. Subscribers live in a
 * private delegate field changed by lock-free add and remove, and RegisterOnPropertyChanged
 * replaces earlier subscriptions of the same method rather than stacking them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Kernel.RuleBasedSystem
{
    [DataContract(Name = "ColumnInfo", Namespace = "RuleBasedSystemEditor.Properties")]
    public class ColumnInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Only these three fields are serialized. DataContract deserialization skips constructors
        /// and field initializers, so the type list and the subscriber field can be null on a
        /// deserialized instance.
        /// </summary>
        [DataMember(Name = "Name")] private string _name;
        [DataMember(Name = "Type")] private string _type;
        [DataMember(Name = "TypeIndex")] private int _typeIndex;

        private List<string> _types = new List<string>
        {
            "int",
            "string",
            "float",
            "bool",
            "DateTime"
        };


        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                SetChanged(nameof(Name));
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                SetChanged(nameof(Type));
            }
        }

        public int TypeIndex
        {
            get => _typeIndex;
            set
            {
                _typeIndex = value;
                // An out-of-range index such as -1 keeps the previous Type. Index 2 sets Type to
                // "float" and raises the Type change before the TypeIndex change.
                if (value >= 0 && Types.Count > value)
                    Type = Types[value];

                SetChanged(nameof(TypeIndex));
            }
        }

        public List<string> Types
        {
            get
            {
                _types ??= new List<string>
                {
                    "int",
                    "string",
                    "float",
                    "bool",
                    "DateTime"
                };

                return _types;
            }
            set => _types = value;
        }

        public ColumnInfo(string name, string type) : base()
        {
            Name = name;
            Type = type;
            // IndexOf is case-sensitive, so "Int" gives a TypeIndex of -1 while Type keeps "Int".
            // IsBasicType ignores case and still returns true for it.
            TypeIndex = _types.IndexOf(type);
        }

        public bool IsBasicType()
        {
            if (_types == null)
                _types = new List<string> { "int", "string","float","bool", "DateTime" };
           
            if (string.IsNullOrEmpty(_type))
                return false;

            return _types.Contains(_type, StringComparer.OrdinalIgnoreCase);
        }

        #region Events

        [field: NonSerializedAttribute()] private PropertyChangedEventHandler PropertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler oldHandler;
                do
                {
                    // Reads the current delegate, builds the combined one and stores it only if no
                    // other thread swapped the field in the meantime. Otherwise it retries with
                    // the fresh value.
                    oldHandler = this.PropertyChangedEvent;
                    handler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, handler, oldHandler) != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler handler;
                PropertyChangedEventHandler oldHandler;
                do
                {
                    oldHandler = this.PropertyChangedEvent;
                    handler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, handler, oldHandler) != oldHandler);
            }
        }

        protected void SetChanged(string prop)
        {
            // With no subscribers nothing is raised, which is also the state after deserialization
            // until someone registers.
            if (PropertyChangedEvent == null)
                return;

            PropertyChangedEvent(this, new PropertyChangedEventArgs(prop));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChangedEvent != null)
            {
                // Removing first stops a repeated registration from calling the handler several
                // times per change.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
            }
            else
            {
                PropertyChanged += handler;
            }
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChangedEvent == null)
                return;

            foreach (var d in PropertyChangedEvent.GetInvocationList())
            {
                // Matching is by Method only, so a subscription to the same method on a different
                // target object is removed too. The loop walks a copied invocation list, so
                // removing inside it is allowed.
                if (d.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)d;
            }
        }

        #endregion Events
    }
}
