/*
 * Holds one row that pairs an image key with a text value, and raises change notifications so
 * bindings and undo logic can follow edits. Edits usually arrive through WriteValue, which asks
 * any registered can-add handler for approval. A rejection leaves Value unchanged and sets a flag
 * that the IDataErrorInfo indexer reports for WriteValue. The Image and Value setters raise
 * PropertyChanging before the assignment, unless InUndoRedo is set, and raise PropertyChanged
 * after it. Handler lists live in delegate fields that are updated with compare-and-swap loops,
 * and the Register methods drop earlier handlers that share the new handler's method before adding
 * it.
 */
using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Threading;
using System.Runtime.Serialization;
using Kernel.Logic;

namespace WPFHelpers.Controls
{
    [DataContract(Name = "DynamicImagesColumns", Namespace = "Graphics.Dialogs")]
    public partial class DynamicImagesColumns : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDataErrorInfo, IDisposable
    {
        public const string DefaultImageValue = "_default_";

        /// <summary>
        /// Only image, value and Index are serialized; the other fields are not part of the
        /// contract.
        /// </summary>
        [DataMember(Name = "Image")]
        private string image;
        [DataMember(Name = "Value")]
        private string value;
        /// <summary>
        /// Holds the last text offered through WriteValue, even when the can-add check refused it.
        /// </summary>
        private string writeValue;
        /// <summary>
        /// True when the last WriteValue was refused by the can-add handler. It is recomputed only
        /// while such a handler is registered, and the indexer reads it to report the error.
        /// </summary>
        private bool throwValid;
        /// <summary>
        /// Suppresses only PropertyChanging in the Image and Value setters; PropertyChanged still
        /// fires.
        /// </summary>
        private bool inUndoRedo;
        private int index;

        private PropertyChangedEventHandler propertyChanged;
        private PropertyChangingEventHandler propertyChanging;
        private CanAddValueHandler addValueEvent;

        // -------------------
        // CONSTRUCTOR
        // ------------------- 
        public DynamicImagesColumns()
        {
            image = "";
            value = "";
            writeValue = "";
            // Strings start empty rather than null, so IsEmpty and CompareTo work on a fresh
            // instance; an index of -1 means none has been assigned yet.
            index = -1;
        }

        // -------------------
        // PROPERTIES
        // ------------------- 
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set 
            {
                inUndoRedo = value;
            }
        }

        public string Image
        {
            get { return image; }
            set
            {
                // Assigning the current value again raises no events.
                if (image != value)
                {
                    // During undo/redo only the changing notification is skipped, so listeners
                    // bound to PropertyChanged still refresh.
                    if (!InUndoRedo)
                    {
                        SetChanging("Image");
                    }
                    image = value;
                    PropertyChangedHelper("Image");
                }
            }
        }

        public string Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Value");
                    }
                    this.value = value;
                    PropertyChangedHelper("Value");
                }
            }
        }

        public string WriteValue
        {
            get { return writeValue; }
            set
            {
                // Stored before validation, so a refused text can still be read back from
                // WriteValue.
                writeValue = value;
                if (addValueEvent != null)
                {
                    // With several handlers attached, a multicast delegate call returns only the
                    // last handler's result. For example, handlers returning true then false set
                    // throwValid to true.
                    throwValid = !addValueEvent(this);
                }
                if (!throwValid)
                {
                    // Goes through the Value setter, so the equality check and both notifications
                    // apply.
                    Value = writeValue;
                }
            }
        }

        [DataMember(Name = "Index")]
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
            }
        }
        // -------------------
        // METHODS
        // ------------------- 
        public bool IsEmpty()
        {
            // True only when both Value and Image are null or empty; one non-empty field makes the
            // row non-empty.
            return string.IsNullOrEmpty(Value) && string.IsNullOrEmpty(Image);
        }
        public void SetChangingHelper()
        {
            // Announces a change to the whole object, using the class name as the property name.
            SetChanging("DynamicImagesColumns");
        }
        private void PropertyChangedHelper(string propertyName)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            if (propertyChanged != null)
            {
                propertyChanged(this, args);
            }
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While ValidatingApplication is set, registration does nothing, so no handler is
            // attached.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if(propertyChanged != null)
            {
                // Removes every handler that shares the new handler's method before adding it, so
                // repeated registration replaces instead of stacking. The match is by method only,
                // so a handler bound to another target object with the same method is removed as
                // well.
                UnregisterOnPropertyChanged(handler);
                PropertyChanged += handler;
                return;
            }
            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                // GetInvocationList returns a snapshot array, so removing handlers inside the loop
                // does not disturb the iteration.
                var del = propertyChanged.GetInvocationList();
                for (var i = 0; i < del.Length; i++)
                {
                    var del2 = del[i];
                    if (del2.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)del2;
                    }
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The combined list is published only if the field still holds the list it was
                // built from. Otherwise CompareExchange returns the newer list and the loop
                // retries with it.
                var newHandler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = newHandler;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(current, value);
                    newHandler = Interlocked.CompareExchange(ref propertyChanged, combined, current);
                } while (newHandler != current);
            }
            remove
            {
                var newHandler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = newHandler;
                    // Delegate.Remove drops the last matching occurrence, and returns the list
                    // unchanged if the handler is absent.
                    var combined = (PropertyChangedEventHandler)Delegate.Remove(current, value);
                    newHandler = Interlocked.CompareExchange(ref propertyChanged, combined, current);
                } while (newHandler != current);
            }
        }
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                var newHandler = propertyChanging;
                PropertyChangingEventHandler current;
                do
                {
                    current = newHandler;
                    var combined = (PropertyChangingEventHandler)Delegate.Combine(current, value);
                    newHandler = Interlocked.CompareExchange(ref propertyChanging, combined, current);
                } while (newHandler != current);
            }
            remove
            {
                var newHandler = propertyChanging;
                PropertyChangingEventHandler current;
                do
                {
                    current = newHandler;
                    var combined = (PropertyChangingEventHandler)Delegate.Remove(current, value);
                    newHandler = Interlocked.CompareExchange(ref propertyChanging, combined, current);
                } while (newHandler != current);
            }
        }
        public void SetChanging(string propertyName)
        {
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            // Same replace-by-method step as RegisterOnPropertyChanged, written inline here.
            if (propertyChanging != null)
            {
                var del = propertyChanging.GetInvocationList();
                for (var i = 0; i < del.Length; i++)
                {
                    var del2 = del[i];
                    if (del2.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)del2;
                    }
                }
                PropertyChanging += handler;
                return;
            }
            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging != null)
            {
                var del = propertyChanging.GetInvocationList();
                for (var i = 0; i < del.Length; i++)
                {
                    var del2 = del[i];
                    if (del2.Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)del2;
                    }
                }
            }
        }
        public object Clone()
        {
            // The copy has no subscribers and no can-add handler, so these setters raise nothing
            // and WriteValue passes straight through to Value. Handlers are not copied.
            var c = new DynamicImagesColumns
            {
                Image = Image,
                Value = Value,
                WriteValue = Value,
                Index = Index
            };
            return c;
        }
        public int CompareTo(object obj)
        {
            var toComp = obj as DynamicImagesColumns;
            // Returns 0 only when Index, Value and Image all match, and 1 otherwise, including for
            // null or another type. It never returns a negative number, so it acts as an equality
            // test rather than an ordering.
            if (toComp == null) return 1;
            return toComp.Index == Index && toComp.Value.Equals(Value) && toComp.Image.Equals(Image) ? 0 : 1;
        }
        public event CanAddValueHandler CanAddValueEvent
        {
            add
            {
                var newHandler = addValueEvent;
                CanAddValueHandler current;
                do
                {
                    current = newHandler;
                    var combined = (CanAddValueHandler)Delegate.Combine(current, value);
                    newHandler = Interlocked.CompareExchange(ref addValueEvent, combined, current);
                } while (newHandler != current);
            }
            remove
            {
                CanAddValueHandler current;
                var newHandler = addValueEvent;
                do
                {
                    current = newHandler;
                    var combined = (CanAddValueHandler)Delegate.Remove(current, value);
                    newHandler = Interlocked.CompareExchange(ref addValueEvent, combined, current);
                } while (newHandler != current);
            }
        }
        /// <summary>
        /// Unlike the PropertyChanged and PropertyChanging registration methods, this one does not
        /// check ValidatingApplication.
        /// </summary>
        public void RegisterCanAddValue(CanAddValueHandler handler)
        {
            if (addValueEvent != null)
            {
                UnregisterCanAddValue(handler);
                CanAddValueEvent += handler;
                return;
            }
            if (addValueEvent == null) CanAddValueEvent += handler;
        }
        public void UnregisterCanAddValue(CanAddValueHandler handler)
        {
            if (addValueEvent != null)
            {
                var del = addValueEvent.GetInvocationList();
                for (var i = 0; i < del.Length; i++)
                {
                    var del2 = del[i];
                    if (del2.Method != handler.Method) continue;
                    CanAddValueEvent -= (CanAddValueHandler)del2;
                }
            }
        }
        /// <summary>
        /// Always null, so there is no object-level error; validation is reported per property
        /// through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }
        public string this[string columnName]
        {
            get
            {
                // Only WriteValue can carry an error, and only after a refused write. An empty
                // string tells the binding the field is valid.
                if (columnName == "WriteValue" && throwValid)
                {
                    return StringTable.DynamicColError;
                }
                return "";
            }
        }
        public void Dispose()
        {
            // Clears the strings only; Index and all attached handlers remain, and IsEmpty returns
            // true afterwards.
            image = null;
            value = null;
            writeValue = null;
        }
    }
}
