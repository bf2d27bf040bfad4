/*
 * Holds one goal node of the rule-system diagram: its persisted settings, its canvas placement and
 * the connectors leaving it, plus runtime-only state such as LastResult and assertion lists.
 * Fields marked DataMember are what a data-contract serializer writes and reads, while runtime
 * fields without the attribute are not stored. Most setters compare the old and new value and,
 * when they differ, raise PropertyChanging and then PropertyChanged through SetChanging and
 * SetChanged. Copy and Clone duplicate a goal through those same setters, cloning each connector
 * by its own Clone. The Register and Unregister helpers keep a single handler per method while the
 * application is validating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;


using System.Xml.Serialization;

using System.Windows;

using RuleBasedSystemAdvancedEngine.Classes;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// The contract name and namespace fix the element names in serialized output, so renaming the
    /// class or its namespace changes the stored format.
    /// </summary>
    [DataContract(Name = nameof(Goal), Namespace = $@"{nameof(RuleBasedSystemEditor)}.{nameof(Properties)}")]
    public class Goal : INotifyPropertyChanging, INotifyPropertyChanged,
        RuleBasedSystemEditor.Objects.IDiagramItem
    {
	#region "Constructors"
        /// <summary>
        /// Each new goal gets an empty connector collection and a fresh random Id, so two goals
        /// built with this constructor never share an Id.
        /// </summary>
        public Goal()
        {
            this.ConnectorsTo =
                new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
            this.Id = Guid.NewGuid();
        }

	#endregion

	#region "Properties"
        /// <summary>
        /// Serialized as a field, so a deserialized goal keeps its stored Id rather than the one a
        /// constructor would create.
        /// </summary>
        [DataMember(Name = "Id")]
        private Guid id;

        /// <summary>
        /// The setter raises no notification, so changing the Id does not mark the goal as changed
        /// for listeners.
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set
            {
                this.id = value;
            }
        }

        [DataMember(Name = "Name")]
        private string name;

        [DataMember(Name = "Purpose")]
        private string purpose;

        [DataMember(Name = "SaveHistory")]
        private bool saveHistory;

        [DataMember(Name = "ConnectionItem")]
        private string connectionItem;

        [DataMember(Name = "NeverDelete")]
        private bool neverDelete;

        [DataMember(Name = "DaysToKeep")]
        private int daysToKeep;

        [DataMember(Name = "ContinueWhenReached")]
        private bool continueWhenReached;

        [DataMember(Name = "ResetAssertions")]
        private bool resetAssertions;

        /// <summary>
        /// Data-contract deserialization does not run the constructor, so this field can come back
        /// null; the ConnectorsTo getter covers that case.
        /// </summary>
        [DataMember(Name = "ConnectorsTo")]
        private Kernel.Collections.PHIObservableCollection<SvConnectorInfo> connectorsTo;

        /// <summary>
        /// Nullable so a goal can exist before it has been placed on the canvas.
        /// </summary>
        [DataMember(Name = "Position")]
        private Point? position;

        /// <summary>
        /// Gets or sets the Position.
        /// </summary>
        public Point? Position
        {
            get
            {
                return this.position;
            }
            
            set
            {
                // The value is stored only when it differs by X or Y; assigning null always passes
                // the test and raises both notifications, even if the position was already null.
                if ((!value.HasValue) || (!this.position.HasValue) ||
                    (this.position.Value.X != value.Value.X) ||
                    (this.position.Value.Y != value.Value.Y))
                {
                    // The changing notification carries the name Goal, while the changed
                    // notification carries the property name.
                    this.SetChanging(@"Goal");
                    this.position = value;
                    this.SetChanged("Position");
                }
            }
        }

        [DataMember(Name = "Size")]
        private Size? size;

        /// <summary>
        /// Gets or sets the Size.
        /// </summary>
        public Size? Size
        {
            get
            {
                return this.size;
            }
            
            set
            {
                // Same test as Position but on Width and Height; for example, assigning a Size of
                // 100 by 40 over an existing 100 by 40 raises nothing.
                if ((!value.HasValue) || (!this.size.HasValue) ||
                    (this.size.Value.Width != value.Value.Width) ||
                    (this.size.Value.Height != value.Value.Height))
                {
                    this.SetChanging(@"Goal");
                    this.size = value;
                    this.SetChanged("Size");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ConnectorsTo.
        /// </summary>
        public Kernel.Collections.PHIObservableCollection<SvConnectorInfo> ConnectorsTo
        {
            get
            {
                // Lazily creates an empty collection, so callers such as Copy, Clone and the
                // serializer path never see a null from this getter.
                if ((null == this.connectorsTo))
                {
                    this.connectorsTo =
                        new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
                }
                return 
                this.connectorsTo;
            }
            // Assigning replaces the collection without raising any notification.
            set { this.connectorsTo = value; }
        }

        /// <summary>
        /// Gets or sets the IsSelected.
        /// </summary>
        private bool isSelected = false;

        /// <summary>
        /// Gets or sets the IsSelected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            // Selection is stored silently; no PropertyChanging or PropertyChanged is raised.
            set
            {
                this.isSelected = value;
            }
        }

        /// <summary>
        /// Gets or sets the LastResult.
        /// </summary>
        private bool lastResult = false;

        /// <summary>
        /// Gets or sets the LastResult.
        /// </summary>
        public bool LastResult
        {
            get
            {
                return this.lastResult;
            }
            set
            {
                // An unchanged value returns early; otherwise the field is updated first and both
                // notifications use the name Goal.
                if (((this.lastResult == value)))
                {
                    return;
                }
                this.lastResult = value;
                this.SetChanging(@"Goal");
                this.SetChanged("Goal");
            }
        }

        private bool alreadyExecuted;

        /// <summary>
        /// Gets or sets a value indicating whether the goal is already executed  
        /// </summary>
        public bool AlreadyExecuted
        {
            get
            {
                return alreadyExecuted;
            }
            set
            {
                // An unchanged value returns early; PropertyChanged for AlreadyExecuted is raised
                // before PropertyChanging with the name Goal.
                if ((alreadyExecuted == value))
                {
                    return;
                }

                alreadyExecuted = value;
                this.SetChanged(@"AlreadyExecuted");
                this.SetChanging(@"Goal");
            }
        }

        /// <summary>
        /// Not a data member and not created by any shown code, so this property returns null until
        /// a caller assigns it.
        /// </summary>
        private Dictionary<string, List<object>> assertionVariables;

        /// <summary>
        /// Gets or sets the AssertionVariables.
        /// </summary>
        public Dictionary<string, List<object>> AssertionVariables
        {
            get
            {
                return assertionVariables;
            }
            set
            {
                assertionVariables = value;
            }
        }

        private List<AssertionParam> assertionsResult;

        /// <summary>
        /// Gets or sets the AssertionsResult.
        /// </summary>
        public List<AssertionParam> AssertionsResult
        {
            get
            {
                // Created on first access and has no setter, so callers fill or clear the returned
                // list in place.
                if ((null == this.assertionsResult))
                {
                    this.assertionsResult =
                        new List<AssertionParam>();
                }
                return this.assertionsResult;
            }
        }

        private List<AssertionParam> assertionParams;

        /// <summary>
        /// Gets or sets the AssertionParams.
        /// </summary>
        public List<AssertionParam> AssertionParams
        {
            get
            {
                if ((null == this.assertionParams))
                {
                    this.assertionParams =
                        new List<AssertionParam>();
                }
                return this.assertionParams;
            }
        }

        public void ExecuteAssertionsExpressions(object oParam)
        {
        }

        #endregion

        /// <summary>
        /// Gets or sets the ItemType.
        /// </summary>
        public string ItemType
        {
            // A constant tag, which stays Goal for every instance regardless of its data.
            get
            {
                return @"Goal";
            }
        }

        /// <summary>
        /// Returns the raw name field, the same value the Name getter gives, including null.
        /// </summary>
        public string GetBlockLabel()
        {
            return name;
        }

        /// <summary>
        /// Get or set the Name property
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                // String comparison by value; null and an empty string count as different, so
                // switching between them raises both notifications.
                if ((this.name != value))
                {
                    this.SetChanging(@"Goal");
                    this.name = value;
                    this.SetChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Purpose.
        /// </summary>
        public string Purpose
        {
            get
            {
                return this.purpose;
            }
            set
            {
                if ((this.purpose != value))
                {
                    this.SetChanging(@"Goal");
                    this.purpose = value;
                    this.SetChanged("Purpose");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SaveHistory.
        /// </summary>
        public bool SaveHistory
        {
            get
            {
                return this.saveHistory;
            }
            
            set
            {
                // Unlike Name, this setter stores the new value before raising PropertyChanging,
                // so changing listeners already see the new value.
                if ((this.saveHistory == value))
                {
                    return;
                }
                this.saveHistory = value;
                this.SetChanging(@"Goal");
                this.SetChanged("SaveHistory");
            }
        }

        /// <summary>
        /// Get or set the ConnectionItem property
        /// </summary>
        public string ConnectionItem
        {
            get
            {
                return this.connectionItem;
            }
            
            set
            {
                if ((this.connectionItem != value))
                {
                    this.SetChanging(@"Goal");
                    this.connectionItem = value;
                    this.SetChanged("ConnectionItem");
                }
            }
        }

        /// <summary>
        /// Gets or sets the NeverDelete.
        /// </summary>
        public bool NeverDelete
        {
            get
            {
                return this.neverDelete;
            }
            set
            {
                if ((this.neverDelete == value))
                {
                    return;
                }

                this.SetChanging(@"Goal");
                this.neverDelete = value;
                this.SetChanged("NeverDelete");
            }
        }

        /// <summary>
        /// Gets or sets the DaysToKeep.
        /// </summary>
        public int DaysToKeep
        {
            get
            {
                return this.daysToKeep;
            }
            
            set
            {
                if ((this.daysToKeep != value))
                {
                    this.SetChanging(@"Goal");
                    this.daysToKeep = value;
                    this.SetChanged("DaysToKeep");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ContinueWhenReached.
        /// </summary>
        public bool ContinueWhenReached
        {
            get
            {
                return this.continueWhenReached;
            }
            set
            {
                if ((this.continueWhenReached == value))
                {
                    return;
                }

                this.SetChanging(@"Goal");
                this.continueWhenReached = value;
                this.SetChanged("ContinueWhenReached");
            }
        }

        /// <summary>
        /// Gets or sets the ResetAssertions.
        /// </summary>
        public bool ResetAssertions
        {
            get
            {
                return this.resetAssertions;
            }
            
            set
            {
                if ((this.resetAssertions == value))
                {
                    return;
                }
                this.SetChanging(@"Goal");
                this.resetAssertions = value;
                this.SetChanged("ResetAssertions");
            }
        }

        /// <summary>
        /// A null source leaves this goal untouched. Id is not copied, so the target keeps its own
        /// identity while taking all other settings.
        /// </summary>
        public void Copy(Goal goal)
        {
            if ((null != goal))
            {
                // Each assignment goes through its setter, so listeners get a notification for
                // every property whose value really changes.
                this.Name = goal.Name;
                this.Purpose = goal.Purpose;
                this.SaveHistory = goal.SaveHistory;
                this.ConnectionItem = goal.ConnectionItem;
                this.NeverDelete = goal.NeverDelete;
                this.DaysToKeep = goal.DaysToKeep;
                this.ContinueWhenReached = goal.ContinueWhenReached;
                this.ResetAssertions = goal.ResetAssertions;

                // The ConnectorsTo getter never yields null, so existing connectors are cleared
                // before the source's connectors are added.
                if ((null == this.ConnectorsTo))
                {
                    this.ConnectorsTo =
                        new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>();
                }
                else
                {
                    if ((this.ConnectorsTo.Count > 0))
                    {
                        this.ConnectorsTo.Clear();
                    }
                }
                // Each connector is added as its own Clone result, so the two goals do not share
                // the source's collection.
                foreach (var item in goal.ConnectorsTo)
                {
                    this.ConnectorsTo.Add(item.Clone());
                }

                // Null stays null; otherwise a new Point with the same X and Y is built and passed
                // through the Position setter.
                var position_25 = goal.Position;
                this.Position = ((position_25 == null) ?
                                null :
                                new System.Windows.Point(position_25.Value.X, position_25.Value.Y));
                
                var size = goal.Size;
                this.Size = ((size == null) ?
                                null :
                                new System.Windows.Size(size.Value.Width, size.Value.Height));
            }
        }

        /// <summary>
        /// Unlike Copy, the clone takes the same Id, so a clone and its source compare equal by Id.
        /// </summary>
        public Goal Clone()
        {
            // The initializer runs after the constructor, so the fresh Guid and the empty
            // collection it creates are replaced by these values.
            Goal result =
                new()
                {
                    Id = this.Id,
                    Name = this.name,
                    Purpose = this.purpose,
                    SaveHistory = this.saveHistory,
                    ConnectionItem = this.connectionItem,
                    NeverDelete = this.neverDelete,
                    DaysToKeep = this.daysToKeep,
                    ContinueWhenReached = this.continueWhenReached,
                    ResetAssertions = this.resetAssertions,
                    ConnectorsTo =
                        new Kernel.Collections.PHIObservableCollection<SvConnectorInfo>()
                };

                // Position and Size go through their setters, which for a new goal always store
                // the value since the old one is null.
                var position_36 = this.Position;
                result.Position = ((position_36 == null) ?
                                null :
                                new System.Windows.Point(position_36.Value.X, position_36.Value.Y));

                var size = this.Size;
                result.Size = ((size == null) ?
                                null :
                                new System.Windows.Size(size.Value.Width, size.Value.Height));

                // Connectors are cloned one by one into the clone's own new collection.
                foreach (var item in this.ConnectorsTo)
                {
                    result.ConnectorsTo.Add(item.Clone());
                }
                return result;
        }

        /// <summary>
        /// Handles the event PropertyChanged
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// Handles the event PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: the combined delegate is swapped in only if the field still holds the
            // value read; if another thread changed it meanwhile, the loop reads again and
            // retries.
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                do
                {
                    handler2 = handler;
                    // CompareExchange returns what the field held, and the loop exits once that
                    // equals the value the combine was based on.
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, (PropertyChangedEventHandler) System.Delegate.Combine(handler2, value), handler);
                }
                while (handler != (object) handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                do
                {
                    handler2 = handler;
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref propertyChangedHandler, (PropertyChangedEventHandler) System.Delegate.Remove(handler2, value), handler);
                }
                while (handler != (object) handler2);
            }
        }

        /// <summary>
        ///     Notifies subscribers that the property has changed
        /// </summary>
        protected void SetChanged(String prop)
        {
            // A snapshot of the field is not taken, so the null test and the call both read the
            // field directly.
            if ((this.propertyChangedHandler != null))
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        ///     RegisterOnPropertyChanged()
        /// </summary>
        public void RegisterOnPropertyChanged(
            PropertyChangedEventHandler handler)
        {
            // While validating, a handler is added only once per method: with no handlers it is
            // added directly, otherwise any handlers with the same method are removed before
            // adding it again.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if ((this.propertyChangedHandler == null))
                {
                    this.PropertyChanged += handler;
                    return;
                }
                // Outside validation this step is skipped and the handler is simply added, so
                // repeated calls stack duplicate handlers.
                UnregisterOnPropertyChanged(handler);
            }
            this.PropertyChanged += handler;
        }

        /// <summary>
        ///     UnregisterOnPropertyChanged()
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Handlers match on method alone, not on target object, so a handler with the same
            // method bound to another instance is removed as well.
            if ((this.propertyChangedHandler != null))
            {
                foreach (Delegate del in this.propertyChangedHandler.GetInvocationList())
                {
                    // Every delegate in the invocation list with a matching method is removed, so
                    // duplicates go in one call.
                    if ((del.Method.Equals(handler.Method)))
                    {
                        this.PropertyChanged -= ((PropertyChangedEventHandler)(del));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the event PropertyChanging
        /// </summary>
        private PropertyChangingEventHandler propertyChangingHandler;

        /// <summary>
        /// Handles the event PropertyChanging
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler handler = this.propertyChangingHandler;
                do
                {
                    handler2 = handler;
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref propertyChangingHandler, (PropertyChangingEventHandler) System.Delegate.Combine(handler2, value), handler);
                }
                while (handler != (object) handler2);
            }
            remove
            {
                PropertyChangingEventHandler handler2;
                PropertyChangingEventHandler handler = this.propertyChangingHandler;
                do
                {
                    handler2 = handler;
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangingEventHandler>(ref propertyChangingHandler, (PropertyChangingEventHandler) System.Delegate.Remove(handler2, value), handler);
                }
                while (handler != (object) handler2);
            }
        }

        /// <summary>
        ///     Notifies subscribers that the property is about to change
        /// </summary>
        /// <param name="name">Name of the Property</param>
        protected void SetChanging(String name)
        {
            // Raises PropertyChanging with the given name; nothing happens if no handler is
            // attached.
            if ((null != this.propertyChangingHandler))
            {
                PropertyChangingEventArgs args =
                    new PropertyChangingEventArgs(name);
                this.propertyChangingHandler(this, args);
            }
        }

        /// <summary>
        ///     Notifies subscribers that the property is about to change
        /// </summary>
        /// <param name="args">Parameter args</param>
        protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
        {
            // Passes the collection-changing args straight to PropertyChanging handlers, which
            // works because the args are a PropertyChangingEventArgs.
            if ((null != this.propertyChangingHandler))
            {
                this.propertyChangingHandler(this, args);
            }
        }

        /// <summary>
        ///     RegisterOnPropertyChanging()
        /// </summary>
        public void RegisterOnPropertyChanging(
            PropertyChangingEventHandler handler)
        {
            // Mirrors RegisterOnPropertyChanged for the changing event, with the same method-based
            // duplicate removal while validating.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if ((this.propertyChangingHandler == null))
                {
                    this.PropertyChanging += handler;
                    return;
                }
                UnregisterOnPropertyChanging(handler);
            }
            this.PropertyChanging += handler;
        }

        /// <summary>
        ///     UnregisterOnPropertyChanging()
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same matching by method as UnregisterOnPropertyChanged, applied to the changing
            // handlers.
            if ((this.propertyChangingHandler != null))
            {
                foreach (Delegate del in this.propertyChangingHandler.GetInvocationList())
                {
                    if ((del.Method.Equals(handler.Method)))
                    {
                        this.PropertyChanging -= ((PropertyChangingEventHandler)(del));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this.Disposed
        /// </summary>
        private bool disposed = false;

        private bool isDisposing = false;

        /// <summary>
        /// Releases the data held by the goal.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // A second call after disposal does nothing, because disposed stays true.
            if ((!(disposed || this.isDisposing)))
            {
                // Connectors are cleared and dropped only when disposing is true; afterwards the
                // ConnectorsTo getter hands out a new empty collection.
                if ((disposing && !(this.connectorsTo == null)))
                {
                    connectorsTo.Clear();
                    connectorsTo = null;
                }
                // Fields are cleared directly, so no change notifications are raised while the
                // goal is disposed.
                this.name = null;
                this.purpose = null;
                this.connectionItem = null;
                position = null;
                size = null;
                this.disposed = true;
            }
        }
    }
}
