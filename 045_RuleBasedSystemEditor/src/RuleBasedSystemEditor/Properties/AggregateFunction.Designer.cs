#pragma warning disable 1591

namespace RuleBasedSystemEditor.Properties {
    using System;
    using System.Runtime.Serialization;
    
    
    [DataContract(Name="AggregateFunction", Namespace="RuleBasedSystemEditor.Properties")]
    public class AggregateFunction : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged {
        
        [DataMember(Name="Id")]
        private System.Guid _Id;
        
        [DataMember(Name="Description")]
        private string _Description;
        
        [DataMember(Name="ConnectionItem")]
        private string _ConnectionItem;
        
        [DataMember(Name="Query")]
        private string _Query;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public AggregateFunction() {
            this._Description = "";
            this._ConnectionItem = "";
            this._Query = "";
            this._Id = System.Guid.NewGuid();
        }
        
        /// <summary>
        /// unique identifier
        ///                    The unique identifier of the object
        ///                </summary>
        public System.Guid Id {
            get {
                return this._Id;
            }
        }
        
        /// <summary>
        /// Description
        ///                    Description of the object
        ///                </summary>
        public string Description {
            get {
                return this._Description;
            }
            set {
                if ((this._Description != value)) {
                    this.SetChanging("AggregateFunction");
                    this._Description = value;
                    this.SetChanged("Description");
                }
            }
        }
        
        /// <summary>
        /// Connection item
        ///                    The connection item to make use of
        ///                </summary>
        public string ConnectionItem {
            get {
                return this._ConnectionItem;
            }
            set {
                if ((this._ConnectionItem != value)) {
                    this.SetChanging("AggregateFunction");
                    this._ConnectionItem = value;
                    this.SetChanged("ConnectionItem");
                }
            }
        }
        
        /// <summary>
        /// Query
        ///                    The SQL query
        ///                </summary>
        public string Query {
            get {
                return this._Query;
            }
            set {
                if ((this._Query != value)) {
                    this.SetChanging("AggregateFunction");
                    this._Query = value;
                    this.SetChanged("Query");
                }
            }
        }
        
        private System.Collections.Generic.List<object> listAssertions = null;
        
        /// <summary>
        /// Sets the current assertions.
        /// </summary>
        /// <param name="listAssertions">The list assertions.</param>
        public void SetCurrentAssertions(System.Collections.Generic.List<object> listAssertions) {
            this.listAssertions = listAssertions;
        }
        
        /// <summary>
        /// Executes this function.
        /// </summary>
        public string Execute(object[] oParam, global::Kernel.Messages.RuntimeSource runtimeSource) {
            string strResult = "";
            if (((this._ConnectionItem != null) 
                        && (this._ConnectionItem != ""))) {
                if (((this._Query != null) 
                            && (this._Query != ""))) {
                    string strQuery = this._Query;
                    if (strQuery.Contains('@')) {
                        strQuery = global::Kernel.Tag.TagManager.ChangeTagsNameToValue(strQuery);
                    }
                    if ((strQuery.Contains('#') 
                                && (oParam != null))) {
                        object oFacts;
                        if ((this.listAssertions != null)) {
                            oFacts = this.listAssertions;
                        }
                        else {
                            oFacts = oParam;
                        }
                        strQuery = global::Kernel.Tag.TagManager.ThreatRbsFact(oFacts, strQuery);
                    }
                    global::Kernel.DataBaseHelper.DatabaseManager databaseManager = new global::Kernel.DataBaseHelper.DatabaseManager(this._ConnectionItem);
                    strResult = databaseManager.ExecuteQuery(strQuery, runtimeSource);
                    databaseManager.Close();
                }
            }
            return strResult;
        }
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;
        
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                global::System.ComponentModel.PropertyChangedEventHandler a = this.PropertyChangedEvent;
                do {
                    handler2 = a;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(handler2, value)));
                    a = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while ((a != handler2));
            }
            remove {
                global::System.ComponentModel.PropertyChangedEventHandler handler2;
                global::System.ComponentModel.PropertyChangedEventHandler a = this.PropertyChangedEvent;
                do {
                    handler2 = a;
                    global::System.ComponentModel.PropertyChangedEventHandler handler3 = ((global::System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    a = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangedEventHandler>(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while ((a != handler2));
            }
        }
        
        protected void SetChanged(string prop) {
            if ((this.PropertyChangedEvent != null)) {
                this.PropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
        
        /// <summary>
        /// RegisterOnPropertyChanged
        /// </summary>
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler) {
            if ((global::Kernel.Logic.LogicalCompiler.ValidatingApplication == true)) {
                return;
            }
            if ((this.PropertyChangedEvent != null)) {
                this.UnregisterOnPropertyChanged(handler);
            }
            this.PropertyChanged += handler;
        }

        /// <summary>
        /// UnregisterOnPropertyChanged
        /// </summary>
        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler) {
            if ((this.PropertyChangedEvent != null)) {
                global::System.Delegate[] list = PropertyChangedEvent.GetInvocationList();
                for (int i = 0; (i < list.Length); i = (i + 1)) {
                    System.Delegate currentMethod = list[i];
                    if (((currentMethod.Method == handler.Method) 
                                && (currentMethod.Target == handler.Target))) {
                        this.PropertyChanged -= ((System.ComponentModel.PropertyChangedEventHandler)(currentMethod));
                    }
                }
            }
        }
        
        private System.ComponentModel.PropertyChangingEventHandler PropertyChangingEvent;
        
        /// <summary>
        /// Occurs when a property value is changing.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging {
            add {
                global::System.ComponentModel.PropertyChangingEventHandler handler2;
                global::System.ComponentModel.PropertyChangingEventHandler a = this.PropertyChangingEvent;
                do {
                    handler2 = a;
                    global::System.ComponentModel.PropertyChangingEventHandler handler3 = ((global::System.ComponentModel.PropertyChangingEventHandler)(global::System.Delegate.Combine(handler2, value)));
                    a = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangingEventHandler>(ref this.PropertyChangingEvent, handler3, handler2);
                }
                while ((a != handler2));
            }
            remove {
                global::System.ComponentModel.PropertyChangingEventHandler handler2;
                global::System.ComponentModel.PropertyChangingEventHandler a = this.PropertyChangingEvent;
                do {
                    handler2 = a;
                    global::System.ComponentModel.PropertyChangingEventHandler handler3 = ((global::System.ComponentModel.PropertyChangingEventHandler)(global::System.Delegate.Remove(handler2, value)));
                    a = global::System.Threading.Interlocked.CompareExchange<global::System.ComponentModel.PropertyChangingEventHandler>(ref this.PropertyChangingEvent, handler3, handler2);
                }
                while ((a != handler2));
            }
        }
        
        protected void SetChanging(string name) {
            if ((this.PropertyChangingEvent != null)) {
                System.ComponentModel.PropertyChangingEventArgs e = new System.ComponentModel.PropertyChangingEventArgs(name);
                this.PropertyChangingEvent(this, e);
            }
        }
        
        /// <summary>
        /// Set changing
        /// </summary>
        protected void SetChanging(global::Kernel.Collections.PHINotifyCollectionChangingEventArgs args) {
            if ((this.PropertyChangingEvent != null)) {
                this.PropertyChangingEvent(this, args);
            }
        }
        
        /// <summary>
        /// RegisterOnPropertyChanging
        /// </summary>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler) {
            if ((global::Kernel.Logic.LogicalCompiler.ValidatingApplication == true)) {
                return;
            }
            if ((this.PropertyChangingEvent != null)) {
                this.UnregisterOnPropertyChanging(handler);
            }
            this.PropertyChanging += handler;
        }

        /// <summary>
        /// UnregisterOnPropertyChanging
        /// </summary>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler) {
            if ((this.PropertyChangingEvent != null)) {
                global::System.Delegate[] list = this.PropertyChangingEvent.GetInvocationList();
                for (int i = 0; (i < list.Length); i = (i + 1)) {
                    System.Delegate currentMethod = list[i];
                    if (((currentMethod.Method == handler.Method) 
                                && (currentMethod.Target == handler.Target))) {
                        this.PropertyChanging -= ((System.ComponentModel.PropertyChangingEventHandler)(currentMethod));
                    }
                }
            }
        }
        
        public void Dispose(bool disposing) {
            if (((this.disposedValue == false) 
                        && (this.disposed == false))) {
                if (disposing) {
                    this._Description = null;
                    this._ConnectionItem = null;
                    this._Query = null;
                    if ((this.listAssertions != null)) {
                        this.listAssertions.Clear();
                        this.listAssertions = null;
                    }
                }
                this.disposedValue = true;
                this.disposed = false;
            }
        }
        
        private bool disposedValue = false;
        
        private bool disposed = false;
    }
}

#pragma warning restore 1591
