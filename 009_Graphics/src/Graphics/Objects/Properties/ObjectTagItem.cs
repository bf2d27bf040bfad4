/*
 * Holds one serializable tag entry: a name, a value, a type string, the previous value and a
 * change script. Setting Name or Value raises PropertyChanging before the field changes and
 * PropertyChanged after it. Setting Value also runs script validation first when the value
 * differs. While InUndoRedo is true, both setters return without changing anything. The Register
 * methods keep at most one subscription per handler method, and PropertyChanging or
 * PropertyChanged registration is skipped while the application is being validated.
 */
using Kernel.DataMapping.Object;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Editors.Controls.Validation;
using Kernel.ItemsEditors.TagEditor;
using Kernel.Data;
using static Graphics.Objects.Items;
using Kernel.ItemsEditors.TagEditor.TagUtils;
using Editors.Controls.Objects;
using static Graphics.Objects.Properties.ObjectLogicProperty;
using System.ComponentModel.DataAnnotations;
using Kernel.Logic;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The DataMember names below are the names written to and read from serialized data, so
    /// renaming a field is harmless but changing a Name string alters the stored format.
    /// </summary>
    [DataContract(Name = "ObjectTagItem")]
    public class ObjectTagItem : ICloneable, IDataErrorInfo, INotifyPropertyChanged, INotifyPropertyChanging
    {
        public delegate void UpdateItems();
        public event UpdateItems? UpdateItemsEvent;
        [DataMember(Name = "Name")]
        private string name = "";
        [DataMember(Name = "Value")]
        private string? value = "";
        [DataMember(Name = "Type")]
        private string type = "";
        [DataMember(Name = "OldValue")]
        private string? oldValue = "";
        [DataMember(Name = "OnChangeScript")]
        private GLogic onChangeScript = new GLogic();

        public ObjectTagItem()
        {

        }

        public ObjectTagItem(string name, string? value) : this(name, value, "")
        {
        }

        /// <summary>
        /// oldValue starts equal to value, so before any set OldValue reports the initial value
        /// rather than an empty string.
        /// </summary>
        public ObjectTagItem(string name, string? value, string type)
        {
            this.name = name;
            this.value = value;
            this.type = type;
            this.oldValue = value;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // During undo/redo the assignment is dropped silently: no events fire and the name
                // stays as it was.
                if (InUndoRedo) return;
                SetChanging("Name");
                name = value;
                SetChanged("Name");
            }
        }
        public string? Value
        {
            get
            {
                return value;
            }
            set
            {
                // Validation runs only when the new value differs from the stored one, and it runs
                // before the InUndoRedo check, so it still happens during undo/redo even though
                // the set is then dropped.
                if(this.value != value)
                {
                    TagsValidationRules.ValScript(value, true, true, true);
                }

                if (InUndoRedo) return;
                SetChanging("Value");
                // Nulls become empty strings on both sides. For example, with value "A", setting
                // "B" gives oldValue "A" and value "B", and setting null afterwards gives oldValue
                // "B" and value "". A null passed to a constructor stays null until the first set.
                this.oldValue = this.value ?? String.Empty;
                this.value = value ?? String.Empty;
                SetChanged("Value");
            }
        }

        /// <summary>
        /// Type has no setter, so only the constructors and Clone can assign it.
        /// </summary>
        public string Type
        {
            get
            {
                return type;
            }
        }

        public string? OldValue
        {
            get
            {
                return oldValue;
            }
            // Unlike Name and Value, this setter raises no change events and ignores InUndoRedo.
            set
            {
                oldValue = value;
            }
        }
        private bool iur;
        /// <summary>
        /// Set by callers around undo/redo so that replayed assignments to Name and Value are
        /// ignored.
        /// </summary>
        public bool InUndoRedo
        {
            get { return iur; }
            set { iur = value; }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Called after the field is written, so handlers see the new value.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public event PropertyChangingEventHandler? PropertyChanging;

        /// <summary>
        /// Called before the field is written, so handlers can still read the current value.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        public object Clone()
        {
            // This is a shallow copy: onChangeScript is the same GLogic instance in both objects.
            // Subscribers, InUndoRedo and Error are not copied and start at their defaults.
            return new ObjectTagItem() { name = this.name, value = this.value, type = this.type, oldValue = this.oldValue, onChangeScript= this.onChangeScript };
        }
        private string? error;
        public string? Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
            }
        }
        /// <summary>
        /// Only the "Value" column reports the stored Error. Every other column returns an empty
        /// string, so a bound editor shows the error on the value field alone.
        /// </summary>
        public string? this[string columnName]
        {
            get
            {
                string? m = error;
                switch (columnName)
                {
                    case "Value":
                        break;
                    default:
                        m = "";
                        break;
                }
                return m;
            }
        }
        /// <summary>
        /// Any existing subscriber whose Method equals the handler's Method is removed before the
        /// handler is added. Targets are not compared, so a handler from another instance that uses
        /// the same method replaces the earlier one instead of being added beside it.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent == null)
            {
                UpdateItemsEvent += handler;
            }
            else
            {
                if (UpdateItemsEvent.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if (invokationList[i] is var invoker)
                        {
                            if (invoker.Method == handler.Method)
                            {
                                UpdateItemsEvent -= (UpdateItems)invoker;
                            }
                        }
                    }
                    UpdateItemsEvent += handler;
                }
            }
        }

        /// <summary>
        /// Removes every subscriber that shares the handler's Method, whatever its target instance,
        /// including subscribers added by other objects.
        /// </summary>
        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                if (UpdateItemsEvent.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if (invokationList[i] is var invoker)
                        {
                            if (invoker.Method == handler.Method)
                            {
                                UpdateItemsEvent -= (UpdateItems)invoker;
                            }
                        }
                    }
                }
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true the call attaches nothing, so
            // changes made during validation reach no PropertyChanging listener registered through
            // this method.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanging == null)
            {
                PropertyChanging += handler;
            }
            else
            {
                if (PropertyChanging.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if (invokationList[i] is var invoker)
                        {
                            if (invoker.Method == handler.Method)
                            {
                                PropertyChanging -= (PropertyChangingEventHandler)invoker;
                            }
                        }
                    }
                    PropertyChanging += handler;
                }
            }
        }

        /// <summary>
        /// Unregistering is not gated on ValidatingApplication, so handlers can still be removed
        /// during validation.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                if (PropertyChanging.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if (invokationList[i] is var invoker)
                        {
                            if (invoker.Method == handler.Method)
                            {
                                PropertyChanging -= (PropertyChangingEventHandler)invoker;
                            }
                        }
                    }
                }
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Same validation gate as RegisterOnPropertyChanging. A handler passed in during
            // validation is never attached, and nothing re-registers it afterwards.
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
            }
            else
            {
                // Deduplicates by Method as in RegisterUpdateItemsEvent, then adds the handler
                // once.
                if(PropertyChanged.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if(invokationList[i] is var invoker)
                        {
                            if(invoker.Method == handler.Method)
                            {
                                PropertyChanged -= (PropertyChangedEventHandler)invoker;
                            }
                        }
                    }
                    PropertyChanged += handler;
                }
            }
        }

        /// <summary>
        /// Matches subscribers by Method alone, the same way the other Unregister methods do.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                if (PropertyChanged.GetInvocationList() is var invokationList)
                {
                    for (int i = 0; i < invokationList.Length; i++)
                    {
                        if (invokationList[i] is var invoker)
                        {
                            if (invoker.Method == handler.Method)
                            {
                                PropertyChanged -= (PropertyChangedEventHandler)invoker;
                            }
                        }
                    }
                }
            }
        }
    }
}
