/*
 * Holds a nullable integer, serialized under the data-contract name "Value", that subscribers to
 * AcceptNumberOfValuesEvent can accept or reject whenever it is assigned. A rejected value is
 * still stored, and the message the handler returned through its ref argument is reported through
 * the IDataErrorInfo indexer for the column "Value". Assignments raise PropertyChanging and
 * PropertyChanged. PropertyChanging is skipped when the value was rejected or InUndoRedo is set.
 * All three events keep their delegates in private fields that are updated with a compare-exchange
 * retry loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Kernel.Helpers
{
    [DataContract (Name = "HDANumberOfValuesValidation", Namespace = "Kernel.Helpers")]
    public partial class HDANumberOfValuesValidation : System.ComponentModel.IDataErrorInfo
    {
        
        /// <summary>
        /// Starts false, so the first assignment to Value always runs the handler, even when it
        /// assigns the current value (null on a new instance).
        /// </summary>
        private bool acceptValue;
        /// <summary>
        /// Filled only by the handler through its ref parameter. It keeps its old text until a
        /// later handler call overwrites it.
        /// </summary>
        private string validationError;
        [DataMember (Name = "Value")]
        private int? numberOfValues;
        /// <summary>
        /// While true, changes to Value still raise PropertyChanged but never PropertyChanging.
        /// </summary>
        private bool inUndoRedo;
        private string tagName;
        private AcceptNumberOfValuesHandler acceptNumberOfValuesHandler;
        private PropertyChangedEventHandler propertyChangedHandler;
        private PropertyChangingEventHandler propertyChangingHandler;
        /// <summary>
        /// Each accessor reads the current delegate and builds the combined delegate. It then swaps
        /// that delegate in only if the field still holds what was read, and retries otherwise. A
        /// concurrent subscribe or unsubscribe therefore cannot be lost. Delegate.Combine and
        /// Delegate.Remove treat a null field as an empty list.
        /// </summary>
        public event AcceptNumberOfValuesHandler AcceptNumberOfValuesEvent {
			add {			
				AcceptNumberOfValuesHandler handler = 
				    acceptNumberOfValuesHandler;
				AcceptNumberOfValuesHandler newValue;
				AcceptNumberOfValuesHandler oldValue;
				do {
				    oldValue = handler;
				    newValue = (AcceptNumberOfValuesHandler) Delegate.Combine(oldValue, value);
				    handler = 
				        System.Threading.Interlocked.CompareExchange<AcceptNumberOfValuesHandler>(
				            ref acceptNumberOfValuesHandler, newValue, oldValue);
                } while (handler != (object)oldValue);
            }
            remove {			
				AcceptNumberOfValuesHandler handler = 
				    acceptNumberOfValuesHandler;
				AcceptNumberOfValuesHandler newValue;
				AcceptNumberOfValuesHandler oldValue;
				do {
				    oldValue = handler;
				    newValue = (AcceptNumberOfValuesHandler) Delegate.Remove(oldValue, value);
				    handler = 
				        System.Threading.Interlocked.CompareExchange<AcceptNumberOfValuesHandler>(
				            ref acceptNumberOfValuesHandler, newValue, oldValue);
                } while (handler != (object)oldValue);
            }
        }
        public HDANumberOfValuesValidation()
        {
        }
        
        public  string TagName {
            get {
                return this.tagName;
            }
            set {
                this.tagName = value;
            }
        }
        
        public virtual int? Value {
            get {
                return this.numberOfValues;
            }
            set {
                // Validation reruns for a new value, and also for an unchanged value after a
                // rejection. For example, after 5 is rejected, assigning 5 again calls the handler
                // once more, although nothing further below happens.
                if ((!this.numberOfValues.Equals(value))
                            || (acceptValue == false)) {
                    // Set before the call so a throwing handler, whose exception is swallowed,
                    // leaves the value accepted. With several subscribers, only the last handler's
                    // return value decides; they all share the same validationError reference.
                    this.acceptValue = true;
                    if ((acceptNumberOfValuesHandler != null)) {
                        try {
                            this.acceptValue = 
                                acceptNumberOfValuesHandler(this, value, ref validationError, tagName);
                        }
                        catch (System.Exception ) {
                        }
                    }
                }
                // Nullable Equals treats two nulls as equal, so assigning null over null changes
                // nothing and raises no event.
                if ((!this.numberOfValues.Equals(value))) {
                    if (((this.acceptValue == true) 
                                && (inUndoRedo == false))) {
                        // Only PropertyChanging depends on acceptance and undo/redo. The value is
                        // stored and PropertyChanged is raised even when the handler rejected it.
                        this.SetChanging("Value");
                    }
                    this.numberOfValues = value;
                    this.SetChanged("Value");
                }
            }
        }
        
        public  bool InUndoRedo {
            get {
                return this.inUndoRedo;
            }
            set {
                this.inUndoRedo = value;
            }
        }        

        /// <summary>
        /// Read-only result of the last validation. Before any assignment it reads false.
        /// </summary>
        public bool AcceptValue
        {
            get
            {
                return acceptValue;
            }
        }

        public string Error
        {
            // Object-level errors are never reported; only the per-column indexer carries
            // messages.
            get { return null; }
        }

        /// <summary>
        /// Returns "" for every column other than "Value" and whenever no handler is subscribed.
        /// After a rejection it returns the handler's message, or "" if that message is null.
        /// </summary>
        public  string this[string columnName] {
            get {
                string columnError = null; 
				if ((columnName == "Value") && (acceptNumberOfValuesHandler != null)) {
                    try {
                        if((acceptValue == false)) {
                            columnError = this.validationError;
                        }
                        else {
                            columnError = "";
                        }
                    } catch ( Exception err) {
                        columnError = err.Message;
                    }
                    if ((columnError != null)) {
                        return columnError;
                    }
                }
                return "";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged {
            add {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler newValue;
                PropertyChangedEventHandler oldValue;
                do {
                    oldValue = handler;
                    newValue = (PropertyChangedEventHandler) Delegate.Combine(oldValue, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newValue, oldValue);
                }
                while (handler != (object)oldValue);
            }
            remove {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler oldValue;
                PropertyChangedEventHandler newValue;
                do {
                    oldValue = handler;
                    newValue = (PropertyChangedEventHandler) Delegate.Remove(oldValue, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newValue, oldValue);
                }
                while (handler != (object)oldValue);
            }
        }
        
        /// <summary>
        /// Public so callers can raise PropertyChanged for any property name. Nothing is raised
        /// when there are no subscribers.
        /// </summary>
        public void SetChanged(string name)
        {
            if ((this.propertyChangedHandler != null))
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(name));
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging {
            add {
                PropertyChangingEventHandler handler = propertyChangingHandler;
                PropertyChangingEventHandler newValue;
                PropertyChangingEventHandler oldValue;
                do {
                    oldValue = handler;
                    newValue = (PropertyChangingEventHandler) Delegate.Combine(oldValue, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChangingHandler, newValue, oldValue);
                }
                while (handler != (object)oldValue);
            }
            remove {
                PropertyChangingEventHandler handler = this.propertyChangingHandler;
                PropertyChangingEventHandler oldValue;
                PropertyChangingEventHandler newValue;
                do {
                    oldValue = handler;
                    newValue = (PropertyChangingEventHandler) Delegate.Remove(oldValue, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChangingHandler, newValue, oldValue);
                }
                while (handler != (object)oldValue);
            }
        }

        /// <summary>
        /// Raised by Value before the field changes, so subscribers can still read the old number.
        /// </summary>
        protected void SetChanging(string name)
        {
            if ((this.propertyChangingHandler != null))
            {
                propertyChangingHandler(this, new PropertyChangingEventArgs(name));
            }
        }
    }
}
