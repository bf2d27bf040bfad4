/*
 * Holds a logical-operator block of a rule diagram, which DataContract serialization can save and
 * load. The block keeps an id, a position, a size, the operator text and its outgoing connectors.
 * Setting Position, Size or Operator to a different value raises a changing event named
 * "LogicalOperator" before the store, then a changed event named after the property. Runtime state
 * such as LastResult, AlreadyExecuted and AssertionVariables is not serialized, and
 * ExecuteAssertionsExpressions flattens AssertionVariables into the AssertionsResult list. Copy
 * and Clone duplicate the stored data and clone each connector, while Dispose releases that data
 * once.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace RuleBasedSystemEditor.Properties
{
    [DataContract(Name = "LogicalOperator", Namespace = "RuleBasedSystemEditor.Properties")]
    public class LogicalOperator : INotifyPropertyChanging, INotifyPropertyChanged, RuleBasedSystemEditor.Objects.IDiagramItem
    {
        /// <summary>
        /// Only the five DataMember fields are written out, so selection, execution results and
        /// assertion data go back to their defaults after a save and load.
        /// </summary>
        [DataMember(Name = "Id")]
        private Guid _id;
        [DataMember(Name = "ConnectorsTo")]
        private Kernel.Collections.PHIObservableCollection<SvConnectorInfo> _connectorsTo;
        [DataMember(Name = "Position")]
        private Nullable<Point> _position;
        [DataMember(Name = "Size")]
        private Nullable<Size> _size;
        [DataMember(Name = "Operator")]
        private string _operator;

        private bool _isSelected;
        private bool _lastResult;
        private Dictionary<string, List<object>> _assertionVariables;


        private bool _alreadyExecuted;

        private List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> _assertionsResult;
        private List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> _assertionParams;

        /// <summary>
        /// A new instance gets a fresh Guid, an empty operator string and no position or size.
        /// Clone overwrites the Guid afterwards.
        /// </summary>
        public LogicalOperator()
        {
            _connectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
            _operator = "";
            _id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        public Nullable<Point> Position
        {
            get { return _position; }
            set
            {
                // The events fire whenever the old or the new value is null, so setting null over
                // null still raises them. A point equal in both X and Y to the stored one is
                // skipped.
                if (!value.HasValue || !_position.HasValue || (_position.Value.X != value.Value.X || _position.Value.Y != value.Value.Y))
                {
                    SetChanging("LogicalOperator");
                    _position = value;
                    SetChanged("Position");
                }
            }
        }

        public Nullable<Size> Size
        {
            get { return _size; }
            set
            {
                // Uses the same rule as Position, comparing Width and Height.
                if (!value.HasValue || !_size.HasValue || (_size.Value.Width != value.Value.Width || _size.Value.Height != value.Value.Height))
                {
                    SetChanging("LogicalOperator");
                    _size = value;
                    SetChanged("Size");
                }
            }
        }

        public Kernel.Collections.PHIObservableCollection<SvConnectorInfo> ConnectorsTo
        {
            get
            {
                // Recreates an empty collection when the field is null. DataContract
                // deserialization does not run the constructor, so this covers data read without a
                // ConnectorsTo member, and it also covers reads after Dispose.
                if (_connectorsTo == null)
                    _connectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
                return _connectorsTo;
            }
            set
            {
                _connectorsTo = value;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
            }
        }

        /// <summary>
        /// Unlike Position, Size and Operator, this and AlreadyExecuted raise no events. The
        /// equality check only avoids a redundant store.
        /// </summary>
        public bool LastResult
        {
            get { return _lastResult; }

            set
            {
                if (_lastResult != value)
                    _lastResult = value;
            }
        }

        public bool AlreadyExecuted
        {
            get { return _alreadyExecuted; }
            set
            {
                if (_alreadyExecuted != value)
                    _alreadyExecuted = value;
            }
        }

        public Dictionary<string, List<object>> AssertionVariables
        {
            get { return _assertionVariables; }
            set
            {
                _assertionVariables = value;
            }
        }

        public List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> AssertionsResult
        {
            get
            {
                // Created on first read, so callers always get a list and never null.
                if (_assertionsResult == null)
                    _assertionsResult = new List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam>();
                return _assertionsResult;
            }
        }

        public List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> AssertionParams
        {
            get
            {
                if (_assertionParams == null)
                {
                    _assertionParams = new List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam>();
                }

                return _assertionParams;
            }
        }

        /// <summary>
        /// Works only when oParam is null and AssertionVariables is set; otherwise it returns and
        /// leaves AssertionsResult as it was. Each call that proceeds clears AssertionsResult first
        /// and rebuilds it.
        /// </summary>
        public void ExecuteAssertionsExpressions(object oParam)
        {
            if (oParam != null || AssertionVariables == null)
                return;

            AssertionsResult.Clear();

            // Holds one group id per list index, shared across keys, so plain values at the same
            // position under different keys form one group. For example, keys A=[1,2] and B=[3]
            // give A/1 and B/3 the same id, and A/2 gets a second id.
            List<Guid> groupsNames = new List<Guid>();
            foreach (KeyValuePair<string, List<object>> pair in AssertionVariables)
            {
                for (int v = 0; v < pair.Value.Count; v++)
                {
                    object obj = pair.Value[v];
                    // Null entries are skipped, but they still occupy an index and do not shift
                    // later values into another group.
                    if (obj == null)
                        continue;

                    if (!(obj is AssertionValue assertionValue))
                    {
                        // An index reached for the first time gets a new id, as does every index
                        // before it that has none yet; later keys with a value at that index reuse it.
                        while (groupsNames.Count <= v)
                            groupsNames.Add(Guid.NewGuid());
                        Guid groupId = groupsNames[v];

                        // Plain values are stored as text through ToString, with no duplicate
                        // check.
                        AssertionsResult.Add(new RuleBasedSystemAdvancedEngine.Classes.AssertionParam(groupId, pair.Key, obj.ToString(), true));
                        continue;
                    }

                    // An AssertionValue adds each name/value pair of its Variables, each under a
                    // fresh id rather than a shared group id. A pair is skipped when its name and
                    // value already appear in AssertionsResult, including pairs added earlier from
                    // plain values.
                    foreach (KeyValuePair<string, string> variable in assertionValue.Variables)
                    {
                        if (AssertionsResult.FirstOrDefault(item => item.Name == variable.Key && item.Value == variable.Value) == null)
                        {
                            RuleBasedSystemAdvancedEngine.Classes.AssertionParam param = new RuleBasedSystemAdvancedEngine.Classes.AssertionParam(Guid.NewGuid(), variable.Key, variable.Value, true);
                            AssertionsResult.Add(param);
                        }
                    }
                }
            }
        }


        public string ItemType
        {
            // A fixed type tag that is the same for every instance.
            get { return "Operator"; }
        }

        public string GetBlockLabel()
        {
            return Operator;
        }
        public string Operator
        {
            get { return _operator; }
            set
            {
                // The events fire only when the text actually changes. Dispose sets the field to
                // null, so a later label read returns null.
                if (_operator != value)
                {
                    SetChanging("LogicalOperator");
                    _operator = value;
                    SetChanged("Operator");
                }
            }
        }
        /// <summary>
        /// Overwrites this operator's content with lo's but keeps this Id. Operator, Position and
        /// Size go through their setters, so any changed value raises events. A null lo leaves
        /// everything as it is.
        /// </summary>
        public void Copy(LogicalOperator lo)
        {
            if (lo == null)
                return;

            if (ConnectorsTo == null)
                ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
            else
            {
                if (ConnectorsTo.Count > 0)
                    ConnectorsTo.Clear();
            }

            this.Operator = lo.Operator;
            this.Position = lo.Position.HasValue ? new Point?(new Point(lo.Position.Value.X, lo.Position.Value.Y)) : new Point?();
            this.Size = lo.Size.HasValue ? new Size?(new Size(lo.Size.Value.Width, lo.Size.Value.Height)) : new Size?();

            // Each connector is added as its own clone, so the two operators share no
            // SvConnectorInfo instances.
            foreach (SvConnectorInfo pConnectorInfo in (Collection<SvConnectorInfo>)lo.ConnectorsTo)
                ConnectorsTo.Add(pConnectorInfo.Clone());
        }

        /// <summary>
        /// Returns an independent copy that keeps the same Id, unlike Copy. The initializer runs
        /// the setters on a fresh object with no subscribers, so no events reach anyone.
        /// </summary>
        public LogicalOperator Clone()
        {
            LogicalOperator pClone = new LogicalOperator()
            {
                _id = this._id,
                ConnectorsTo = new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>(),
                Position = this.Position.HasValue ? new Point?(new Point(this.Position.Value.X, this.Position.Value.Y)) : new Point?(),
                Size = this.Size.HasValue ? new Size?(new Size(this.Size.Value.Width, this.Size.Value.Height)) : new Size?(),
                Operator = this._operator
            };
            foreach (SvConnectorInfo pConnectorInfo in (Collection<SvConnectorInfo>)this.ConnectorsTo) pClone.ConnectorsTo.Add(pConnectorInfo.Clone());
            return pClone;
        }

        #region Property changed events
        public event PropertyChangedEventHandler PropertyChanged;


        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }


        /// <summary>
        /// Does nothing while Kernel.Logic.LogicalCompiler.ValidatingApplication is true. Otherwise
        /// it first removes any subscriptions with the same method, so registering the same handler
        /// twice leaves a single subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
                return;
            // Matches on Method only, not on the target, so subscriptions of that method from
            // other object instances are removed too. The loop walks the array returned by
            // GetInvocationList, so removing handlers inside it does not disturb the iteration.
            foreach (Delegate invocation in this.PropertyChanged.GetInvocationList())
            {
                if (invocation.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)invocation;
            }
        }
        #endregion


        #region Property changing events
        public event PropertyChangingEventHandler PropertyChanging;
        protected void SetChanging(String name)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Passes the collection-changing args object to PropertyChanging subscribers as the event
        /// argument itself, instead of wrapping a property name.
        /// </summary>
        protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, args);
        }

        /// <summary>
        /// Follows the same rules as RegisterOnPropertyChanged: it is skipped during validation,
        /// and an earlier subscription of the same method is removed before adding.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;

            if (this.PropertyChanging != null)
                UnregisterOnPropertyChanging(handler);

            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging == null)
                return;
            foreach (Delegate invocation in this.PropertyChanging.GetInvocationList())
            {
                if (invocation.Method == handler.Method)
                    this.PropertyChanging -= (PropertyChangingEventHandler)invocation;
            }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Runs only once; later calls return at the _disposed check. With disposing true it clears
        /// and drops the connectors and nulls position, size and operator. With disposing false
        /// only the flag is set.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (_connectorsTo != null)
                {
                    _connectorsTo.Clear();
                    _connectorsTo = null;
                }
                _position = null;
                _size = null;
                _operator = null;
            }

            _disposed = true;
        }

        private bool _disposed;
        #endregion
    }
}
