/*
 * Holds one rule block of the rule editor's flowchart: its identity, name, description, position,
 * size and outgoing connectors, plus runtime state used while rules run, such as the last result,
 * the execution flag and the assertion lists and variables. Only the fields marked DataMember are
 * persisted, and the rest live only in memory. Several setters raise PropertyChanging before they
 * store a value and PropertyChanged after it. Listeners attach through the Register and Unregister
 * methods, which keep one handler per method. Copy and Clone duplicate the name, layout and
 * connectors, and Dispose empties the connector list.
 */
using Kernel.Collections;
using RuleBasedSystemAdvancedEngine.Classes;
using RuleBasedSystemEditor.Helper;
using RuleBasedSystemEditor.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;


namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// The contract name and namespace are fixed here, so renaming the class or its namespace does
    /// not change the persisted format.
    /// </summary>
    [DataContract(Namespace = "RuleBasedSystemEditor.Properties", Name = "FlowchartRule")]
    public class FlowchartRule : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged, IDiagramItem
    {
        [DataMember(Name = "Id")]
        private System.Guid _id;

        [DataMember(Name = "RuleName")]
        private string _ruleName;

        [DataMember(Name = "ConnectorsTo")]
        private Kernel.Collections.PHIObservableCollection<SvConnectorInfo> _ConnectorsTo;


        [DataMember(Name = "Position")]
        private System.Nullable<System.Windows.Point> _Position;

        [DataMember(Name = "Size")]
        private System.Nullable<System.Windows.Size> _Size;

        /// <summary>
        /// DataContract deserialization does not run this constructor, so a loaded rule keeps the
        /// Id that was stored rather than getting a new Guid.
        /// </summary>
        public FlowchartRule()
        {
            _ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
            _id = Guid.NewGuid();
        }
        

        /// <summary>
        /// Summary for the RuleName property
        /// </summary>
        public string RuleName
        {
            get
            {
                return _ruleName;
            }
            set
            {
                if (_ruleName != value)
                {
                    // PropertyChanging listeners receive the name FlowchartRule here, as they do
                    // in Position and Size, while PropertyChanged carries the property's own name.
                    SetChanging("FlowchartRule");
                    _ruleName = value;
                    SetChanged("RuleName");
                }
            }
        }

        private string _ruleDescription;
        public string RuleDescription
        {
            get
            {
                return _ruleDescription;
            }
            set
            {
                // Unlike RuleName, a change here raises only PropertyChanged. The field is not a
                // DataMember, so the description is not persisted with the rule.
                if (_ruleDescription != value)
                {
                    _ruleDescription = value;
                    SetChanged("RuleDescription");
                }
            }
        }

        /// <summary>
        /// Summary for the Id property
        /// </summary>
        public System.Guid Id
        {
            get
            {
                return _id;
            }
            // Setting the Id raises no notification; Clone uses this setter to give the copy an Id
            // equal to this rule's.
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Summary for the Position property
        /// </summary>
        public System.Nullable<System.Windows.Point> Position
        {
            get
            {
                return _Position;
            }
            set
            {
                // Assigning null always raises both events, even when the position is already
                // null, while a non-null value raises them only when X or Y differs. For example,
                // if the position is (10, 20), setting (10, 20) does nothing, but setting (10, 25)
                // notifies.
                if (!value.HasValue
                    || !_Position.HasValue
                    || _Position.Value.X != value.Value.X
                    || _Position.Value.Y != value.Value.Y)
                {
                    SetChanging("FlowchartRule");
                    this._Position = value;
                    SetChanged("Position");
                }
            }
        }

        /// <summary>
        /// Summary for the Size property
        /// </summary>
        public System.Nullable<System.Windows.Size> Size
        {
            get
            {
                return _Size;
            }
            set
            {
                // Follows the same rule as Position: null always notifies, and otherwise only a
                // change in Width or Height does.
                if (!value.HasValue
                    || !_Size.HasValue
                    || _Size.Value.Width != value.Value.Width
                    || _Size.Value.Height != value.Value.Height)
                {
                    SetChanging("FlowchartRule");
                    this._Size = value;
                    SetChanged("Size");
                }
            }
        }

        /// <summary>
        /// Summary for the ConnectorsTo property
        /// </summary>
        public Kernel.Collections.PHIObservableCollection<SvConnectorInfo> ConnectorsTo
        {
            get
            {
                // Recreates the list when it is null, for instance after Dispose, so the getter
                // never returns null even though the setter accepts null.
                if (this._ConnectorsTo == null) this._ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
                return this._ConnectorsTo;
            }
            set
            {
                this._ConnectorsTo = value;
            }
        }

        private bool _isSelected;
        /// <summary>
        /// Summary for the IsSelected property
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                // Selection, LastResult and AlreadyExecuted change silently, without raising
                // either event, and none of them is persisted.
                this._isSelected = value;
            }
        }

        /// <summary>
        /// Summary for the LastResult property
        /// </summary>
        private bool _LastResult;
        public bool LastResult
        {
            get
            {
                return this._LastResult;
            }
            set
            {
                if (_LastResult == value)
                    return;
                this._LastResult = value;
            }
        }

        /// <summary>
        /// Summary for the AlreadyExecuted property
        /// </summary>
        private bool _alreadyExecuted;
        public bool AlreadyExecuted
        {
            get
            {
                return this._alreadyExecuted;
            }
            set
            {
                if (_alreadyExecuted != value)
                {
                    this._alreadyExecuted = value;
                }
            }
        }

        /// <summary>
        /// This field is not created lazily, so it stays null until a caller assigns a dictionary.
        /// </summary>
        private Dictionary<string, List<object>> _AssertionVariables;
        public Dictionary<string, List<object>> AssertionVariables
        {
            get
            {
                return this._AssertionVariables;
            }
            set
            {
                _AssertionVariables = value;
            }
        }

        /// <summary>
        /// Summary for the AssertionsResult property
        /// </summary>
        private List<AssertionParam> _AssertionsResult;
        public List<AssertionParam> AssertionsResult
        {
            get
            {
                // The property is getter-only with lazy creation, so callers fill or empty this
                // list in place rather than replacing it; AssertionParams below works the same
                // way.
                if (this._AssertionsResult == null) this._AssertionsResult = new List<AssertionParam>();
                return this._AssertionsResult;
            }
        }

        /// <summary>
        /// Summary for the Assertions property
        /// </summary>
        private List<AssertionParam> _assertions;
        public List<AssertionParam> AssertionParams
        {
            get
            {
                if (this._assertions == null) this._assertions = new List<AssertionParam>();
                return this._assertions;
            }
        }

        public void ExecuteAssertionsExpressions(object oParam)
        {
            // The work is done by RuntimeHelper; this method only forwards the rule itself
            // together with oParam.
            RuntimeHelper.ExecuteAssertionsExpressions(this, oParam);
        }

        /// <summary>
        /// Tipo dell'elemento del diagramma
        /// </summary>
        public string ItemType
        {
            get
            {
                return "Rule";
            }
        }
        /// <summary>
        /// Label per nome del Flowchart
        /// </summary>
        public string GetBlockLabel()
        {
            // The description is preferred as the block's caption. An empty or null description
            // falls back to RuleName, which may itself be null.
            if (!string.IsNullOrEmpty(RuleDescription))
                return RuleDescription;

            return RuleName;
        }

        /// <summary>
        /// Summary for the Copy method
        /// </summary>
        public void Copy(FlowchartRule flowchartRule)
        {
            // Overwrites this rule's name, layout and connectors from the source but keeps this
            // rule's own Id, description and runtime state. A null source leaves everything
            // untouched.
            if (flowchartRule == null) return;
            // Existing connectors are dropped before the source's connectors are added, so the
            // list is replaced, not merged.
            if (this.ConnectorsTo == null) this.ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
            else
                this.ConnectorsTo.Clear();

            // These assignments go through the setters, so any listeners on this rule are notified
            // of each change.
            this.RuleName = flowchartRule.RuleName;
            if (flowchartRule.Position == null) this.Position = null;
            else this.Position = new System.Windows.Point(flowchartRule.Position.Value.X, flowchartRule.Position.Value.Y);
            if (flowchartRule.Size == null) this.Size = null;
            else this.Size = new System.Windows.Size(flowchartRule.Size.Value.Width, flowchartRule.Size.Value.Height);
            foreach (SvConnectorInfo conTo in flowchartRule.ConnectorsTo)
            {
                ConnectorsTo.Add(conTo.Clone());
            }
        }
        /// <summary>
        /// Summary for the Clone method
        /// </summary>
        public FlowchartRule Clone()
        {
            // The string round trip yields a Guid equal to this rule's Id. Description, selection
            // and runtime state are not copied.
            FlowchartRule flowchartRule = new FlowchartRule()
            {
                Id = new Guid(this._id.ToString()),
                RuleName = this._ruleName,
                ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>()
            };
            // The new object has no listeners yet, so these setter calls notify nobody.
            flowchartRule.Position = this.Position == null ? null : new System.Windows.Point(this.Position.Value.X, this.Position.Value.Y);
            flowchartRule.Size = this.Size == null ? null : new System.Windows.Size(this.Size.Value.Width, this.Size.Value.Height);
            foreach (SvConnectorInfo conTo in this.ConnectorsTo)
            {
                flowchartRule.ConnectorsTo.Add(conTo.Clone());
            }


            return flowchartRule;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {

                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }

        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            // While ValidatingApplication is set, no handler is attached at all.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (PropertyChanged != null)
            {
                // Removing any handler with the same method first stops repeated registration from
                // stacking duplicates, so the handler fires once per change.
                UnregisterOnPropertyChanged(handler);
            }
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;
            // GetInvocationList returns a snapshot, so removing entries inside the loop does not
            // disturb the iteration. Matching compares only the method and not the target object,
            // so a handler with the same method bound to another instance is removed too.
            System.Delegate[] targets = PropertyChanged.GetInvocationList();
            for (int i = 0; (i < targets.Length); i++)
            {
                System.Delegate target = targets[i];
                if ((target.Method == handler.Method))
                {
                    PropertyChanged -= ((System.ComponentModel.PropertyChangedEventHandler)(target));
                }
            }
        }
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        protected void SetChanging(string name)
        {
            if ((PropertyChanging != null))
                PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(name));
        }

        protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
        {
            if (PropertyChanging == null) return;
            // Lets collection-change arguments travel through the same PropertyChanging event;
            // this compiles only because that argument type derives from
            // PropertyChangingEventArgs.
            PropertyChanging(this, args);
        }

        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;

        }
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;
            // Uses the same method-only matching as UnregisterOnPropertyChanged.
            System.Delegate[] targets = PropertyChanging.GetInvocationList();
            for (int i = 0; (i < targets.Length); i++)
            {
                System.Delegate target = targets[i];
                if ((target.Method == handler.Method))
                {
                    PropertyChanging -= ((System.ComponentModel.PropertyChangingEventHandler)(target));
                }

            }

        }
        #region IDisposable

        private bool m_isDisposed = false;
        private bool m_isDisposing = false;
        /// <summary>
        /// Please remember to change the order of disposition of your managed object,
        /// it is preferable that the disposition follow the inverse order of 
        /// the constructor.
        /// </summary>
        /// <param name="disposing">This means that you are inside Dispose().</param>
        public void Dispose(bool disposing)
        {
            // Both flags make repeated calls return at once.
            if (m_isDisposed) return;
            if (m_isDisposing) return;
            // With disposing false, only the flag is set, and the early return above then stops
            // any later call with true from clearing the fields.
            if (disposing)
            {
                // If the rule is used after this, the ConnectorsTo getter hands out a new, empty
                // list.
                if (_ConnectorsTo != null) this._ConnectorsTo.Clear();
                _ConnectorsTo = null;
                this._Position = null;
                this._Size = null;
            }


            // Set the flag that the object has been disposed
            this.m_isDisposed = true;
            this.m_isDisposing = false;

        } // Dispose()

        #endregion
    }
}
