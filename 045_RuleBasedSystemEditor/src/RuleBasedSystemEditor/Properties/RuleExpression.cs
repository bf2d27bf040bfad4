/*
 * Holds one condition block of a rule as an editable, serializable diagram item. Its text parts
 * (property, operator, value, next operator, condition) and an optional typed condition expression
 * are persisted through data contract members, while selection, last result and assertion data
 * live only at run time. Every persisted setter raises a PropertyChanging notification under the
 * name "RuleExpression" before the change and a PropertyChanged notification with the member name
 * after it, so undo or refresh listeners see both sides. Validation, status and the block label
 * are all derived from the same fields, and validation pulls facts and the document name through
 * handler events that callers register beforehand.
 */
namespace RuleBasedSystemEditor.Properties {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using RuleBasedSystemEditor.Helper;

    using Kernel.Collections;
    using Kernel.Tag;
    using ConfigSuite.Internationalization;
    using RuleBasedSystemEditor.Properties.ConditionExpression;
    using RuleBasedSystemEditor.Helpers;
    using Kernel.Messages;
    using Kernel.Helpers;


    /// <summary>
    /// Represents a rule expression, a logical part of a rule.
    /// </summary>
    [DataContract(Name = "RuleExpression", Namespace = "RuleBasedSystemEditor.Properties")]
    [KnownType(typeof(AssertionConditionalExpression))]
    [KnownType(typeof(DateOneConditionExpression))]
    [KnownType(typeof(DateTwoConditionExpression))]
    [KnownType(typeof(NumericBetweenConditionExpression))]
    [KnownType(typeof(TagAlarmedConditionExpression))]
    public class RuleExpression : System.ComponentModel.INotifyPropertyChanging, 
                                  System.ComponentModel.INotifyPropertyChanged, 
                                  Objects.IDiagramItem {

        /// <summary>
        /// Signature of the callback that supplies the current rule facts keyed by name; Validate
        /// passes its result to the fact checker when the property contains '#'.
        /// </summary>
        public delegate System.Collections.Generic.Dictionary<string, Kernel.Helpers.IFact> GetRuleFactsHandler();
        /// <summary>
        /// Per-instance fact source. If several handlers were attached, invoking the event returns
        /// only the last handler's dictionary, which is why RegisterGetRuleFacts removes a
        /// same-method handler before adding.
        /// </summary>
        public event GetRuleFactsHandler GetRuleFactsEvent;

        /// <summary>
        /// Signature of the callback that supplies the document name attached to logged validation
        /// messages.
        /// </summary>
        public delegate string GetDocNameHandler();
        /// <summary>
        /// Static, so one handler list is shared by every RuleExpression; registering or
        /// unregistering through any instance affects all of them.
        /// </summary>
        public static event GetDocNameHandler GetDocNameEvent;

        /// <summary>
        /// Identity of the item in the diagram; Clone keeps it, Copy does not touch it, and
        /// deserialization replaces an empty value with a new one.
        /// </summary>
        [DataMember(Name = "Id")]
        private Guid id;

        /// <summary>
        /// Left-hand side of the condition; Validate inspects it for '@' tag references and '#'
        /// fact references.
        /// </summary>
        [DataMember(Name = "Property")]
        private string property;

        /// <summary>
        /// Comparison operator text shown between Property and Value in the plain block label.
        /// </summary>
        [DataMember(Name = "Operator")]
        private string op;

        [DataMember(Name = "Value")]
        private string value;

        /// <summary>
        /// Joins this expression to the next one; the value ")" marks a closing item that always
        /// validates, reports status 5 and hides its controls.
        /// </summary>
        [DataMember(Name = "NextOperator")]
        private string nextOperator;

        /// <summary>
        /// Condition kind; "Tag Quality" and "Tag Alarmed" are rejected by Validate when the
        /// property refers to a fact with '#'.
        /// </summary>
        [DataMember(Name = "Condition")]
        private string condition;

        /// <summary>
        /// Negation flag; when set, block labels are wrapped as "!(...)".
        /// </summary>
        [DataMember(Name = "Not")]
        private bool not;

        /// <summary>
        /// Optional typed condition; when present it takes part in validation, status and
        /// labelling, and it drives the three visibility properties.
        /// </summary>
        [DataMember(Name = "ConditionExpression")]
        private IConditionExpression conditionExpression;

        /// <summary>
        /// Nullable so a block can exist without a stored location or size.
        /// </summary>
        [DataMember(Name = "Position")]
        private Point? position;

        [DataMember(Name = "Size")]
        private Size? size;

        /// <summary>
        /// Outgoing connectors; it can be null after deserialization, so it is read through
        /// ConnectorsTo, which creates it on demand.
        /// </summary>
        [DataMember(Name = "ConnectorsTo")]
        private PHIObservableCollection<SvConnectorInfo> connectors;

        /// <summary>
        /// Set to Guid.Empty by the constructor; copied by Copy and Clone.
        /// </summary>
        [DataMember(Name = "AggregateFunctionId")]
        private Guid aggregateFunctionId;

        /// <summary>
        /// Fields without DataMember are not persisted, so after loading they hold their default
        /// values until set at run time.
        /// </summary>
        private bool isSelected;
        private bool lastResult;
        private bool alreadyExecuted;
        /// <summary>
        /// Variable name mapped to one value per assertion row; the item at index i of each list
        /// belongs to row i.
        /// </summary>
        private Dictionary<string, List<object>> assertionVariables;
        /// <summary>
        /// Flat list of parameters built by ExecuteAssertionsExpressions, created lazily by its
        /// property.
        /// </summary>
        private List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> assertionsResult;
        private List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> assertionParams;

        /// <summary>
        /// Backing delegates for the custom event accessors below; they are read directly by
        /// SetChanged and SetChanging.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged = null;
        private System.ComponentModel.PropertyChangingEventHandler propertyChanging = null;
        /// <summary>
        /// Guards Dispose so that a second call returns without doing anything.
        /// </summary>
        private Boolean _isDisposed = false;
        private Boolean _disposing = false;


        /// <summary>
        /// Initializes a new instance of the <see cref="RuleExpression"/> class.
        /// </summary>
        public RuleExpression() {
            // Strings start empty rather than null so the comparisons in setters, Validate and
            // GetBlockLabel work on a new instance.
            this.property = "";
            this.op = "";
            this.value = "";
            this.nextOperator = "";
            // Fallback label returned by GetBlockLabel when no property, operator or value text is
            // set.
            this.condition = "Default Condition";
            this.aggregateFunctionId = Guid.Empty;
            // A fresh identity for each new instance; deserialized instances get theirs through
            // the OnDeserialized hook instead.
            id = Guid.NewGuid();
        }

        /// <summary>
        /// Registers the handler that provides the rule facts.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterGetRuleFacts(GetRuleFactsHandler handler) {
            // Removes any existing handler with the same method first, so registering twice leaves
            // one copy rather than two.
            if(GetRuleFactsEvent != null) {
                this.UnregisterGetRuleFacts(handler);
            }
            GetRuleFactsEvent += handler;
        }

        /// <summary>
        /// Unregisters the handler that provides the rule facts.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterGetRuleFacts(GetRuleFactsHandler handler) {
            // Nothing is attached, so there is nothing to remove.
            if(GetRuleFactsEvent == null) {
                return;
            }
            // The invocation list is copied into an array first so delegates can be removed from
            // the event while this loop walks it.
            Delegate[] delegates = GetRuleFactsEvent.GetInvocationList();
            for(int i = 0; i < delegates.Length; i++) {
                Delegate @event = delegates[i];
                // Matching is by method only, so a delegate with the same method but bound to a
                // different target object is removed as well.
                if(@event.Method == handler.Method) {
                    GetRuleFactsEvent -= (GetRuleFactsHandler)@event;
                }
            }
        }

        /// <summary>
        /// Registers the handler that provides the document name.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterGetDocName(GetDocNameHandler handler) {
            // Same replace-then-add rule as RegisterGetRuleFacts, applied to the static list that
            // every instance shares.
            if(GetDocNameEvent != null) {
                this.UnregisterGetDocName(handler);
            }
            GetDocNameEvent += handler;
        }

        /// <summary>
        /// Unregisters the handler that provides the document name.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterGetDocName(GetDocNameHandler handler) {
            if(GetDocNameEvent == null) {
                return;
            }
            // Walks a snapshot of the shared list and removes every delegate whose method matches,
            // whichever instance registered it.
            Delegate[] delegates = GetDocNameEvent.GetInvocationList();
            for(int i = 0; i < delegates.Length; i++) {
                Delegate @event = delegates[i];
                if(@event.Method == handler.Method) {
                    GetDocNameEvent -= (GetDocNameHandler)@event;
                }
            }
        }


        #region *** IDiagramItem Members ***

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public Guid Id {
            // The setter raises no notifications, so a change of id is not seen by change
            // listeners.
            get { return this.id; }
            set { id = value;}
        }


        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public Point? Position {
            get { return position; }
            set {
                // Skips the notifications only when both old and new values are set and equal; any
                // null on either side, even null to null, still counts as a change.
                if(value.HasValue == false || position.HasValue == false || (position.Value.X != value.Value.X) || (position.Value.Y != value.Value.Y)) 
                {
                    // The changing notification is always named "RuleExpression" for the whole
                    // object, while the changed notification names the specific property.
                    this.SetChanging("RuleExpression");
                    position = value;
                    this.SetChanged("Position");
                }
            }
        }


        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public Size? Size {
            get { return size; }
            set {
                // Same rule as Position: notifications are skipped only for two non-null sizes
                // with equal width and height.
                if(value.HasValue == false || size.HasValue == false || (size.Value.Width != value.Value.Width) || (size.Value.Height != value.Value.Height))
                {
                    this.SetChanging("RuleExpression");
                    size = value;
                    this.SetChanged("Size");
                }
            }
        }

        /// <summary>
        /// Gets or sets the connectors this rule expression has to other items.
        /// </summary>
        /// <value>The connectors this rule expression has to other items.</value>
        public PHIObservableCollection<SvConnectorInfo> ConnectorsTo {
            get {
                // Lazily creates the collection, because a deserialized instance can leave the
                // field null; callers reading this property never get null.
                if(connectors == null) {
                    connectors = new PHIObservableCollection<SvConnectorInfo>();
                }
                return connectors; 
            }
            // Assigning replaces the collection without notifications and may store null, which
            // the next read turns back into an empty collection.
            set { connectors = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected {
            get { return this.isSelected; }
            set {
                // Stores the flag without raising PropertyChanged, so bindings are not told about
                // selection changes through this class.
                if(this.isSelected == value) {
                    return;
                }
                this.isSelected = value;
            }
        }
        #endregion


        /// <summary>
        /// Gets or sets the last result.
        /// </summary>
        /// <value>The last result.</value>
        public bool LastResult {
            get { return lastResult; }
            set {
                // Runtime-only result holder; like IsSelected it raises no notifications and is
                // not persisted.
                if(this.lastResult == value) {
                    return;
                }
                this.lastResult = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is already executed
        /// </summary>
        /// <value><c>true</c> if [already executed]; otherwise, <c>false</c>.</value>
        public bool AlreadyExecuted {
            get { return alreadyExecuted; }
            set {
                // Runtime-only flag, not persisted and not announced to listeners.
                if(this.alreadyExecuted == value) {
                    return;
                }
                this.alreadyExecuted = value;
            }
        }

        /// <summary>
        /// Gets or sets the assertion variables id used in expression.
        /// </summary>
        /// <value>The assertion variables.</value>
        public Dictionary<string, List<object>> AssertionVariables {
            // May be null; ExecuteAssertionsExpressions treats null as nothing to do and leaves
            // AssertionsResult unchanged.
            get { return this.assertionVariables; }
            set { this.assertionVariables = value; }
        }

        /// <summary>
        /// Gets the execute assertions result.
        /// </summary>
        /// <value>The execute assertions result.</value>
        public List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> AssertionsResult {
            get {
                // Created on first read, so callers can add to or clear it without a null check.
                if(assertionsResult == null) {
                    assertionsResult = new List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam>();
                }
                return assertionsResult;
            }
        }

        /// <summary>
        /// Gets the assertion params.
        /// </summary>
        /// <value>The assertion params.</value>
        public List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> AssertionParams {
            get {
                if(assertionParams == null) {
                    assertionParams = new List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam>();
                }
                return assertionParams;
            }
        }
        
        /// <summary>
        /// Exectutes the assertions expressions.
        /// </summary>
        /// <param name="oParam">The o param.</param>
        public void ExecuteAssertionsExpressions(object oParam) {
            // A non-null argument hands the whole job to RuntimeHelper, and the local row-building
            // below is skipped entirely.
            if(oParam != null) {
                RuntimeHelper.ExecuteAssertionsExpressions(this, oParam);
                return;
            }
            // Without variables the previous AssertionsResult is kept as it is rather than
            // cleared.
            if(AssertionVariables == null) {
                return;
            }
            // Results are rebuilt from scratch on each call, so earlier parameters never carry
            // over.
            AssertionsResult.Clear();
            // One Guid per row index, shared across all variables, so values at the same position
            // in different lists end up tagged with the same row id.
            List<Guid> lGuids = new List<Guid>();
            foreach(KeyValuePair<string, List<object>> assertionVariable in AssertionVariables) {
                Guid g;
                for(int i = 0; i < assertionVariable.Value.Count; i++) {
                    object obj = assertionVariable.Value[i];
                    if(obj == null) {
                        continue;
                    }
                    // Grows the Guid list up to index i; for example, with lists A = [x, null, y]
                    // and B = [z], A[0] and B[0] share the first Guid, index 1 is skipped because
                    // it is null, and y at index 2 gets the third Guid.
                    while(lGuids.Count <= i) {
                        lGuids.Add(Guid.NewGuid());
                    }
                    g = lGuids[i];
                    List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam> assertionParams = new List<RuleBasedSystemAdvancedEngine.Classes.AssertionParam>();
                    // An AssertionValue expands into one parameter per name/value pair it carries,
                    // all tagged with the row Guid.
                    AssertionValue assertionValue = obj as AssertionValue;
                    if(assertionValue != null) {
                        foreach(KeyValuePair<string, string> value in assertionValue.Variables) {
                            assertionParams.Add(new RuleBasedSystemAdvancedEngine.Classes.AssertionParam(g, value.Key, value.Value, true));
                        }
                    } else {
                        // Any other non-null value becomes a single parameter named after the
                        // dictionary key, using its ToString text.
                        assertionParams.Add(new RuleBasedSystemAdvancedEngine.Classes.AssertionParam(g, assertionVariable.Key, obj.ToString(), true));
                    }
                    // Parameters are appended in dictionary order and then by row index inside
                    // each list.
                    this.AssertionsResult.AddRange(assertionParams);
                }
            }
        }

        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        public string ItemType {
            // Constant kind tag for the diagram; every instance reports "Condition".
            get { return "Condition"; }
        }

        /// <summary>
        /// Gets the block label.
        /// </summary>
        /// <returns></returns>
        public string GetBlockLabel() {
            // Assertion expressions are checked first and label themselves; Not wraps their text
            // as "!(...)".
            AssertionConditionalExpression assertionConditionalExpression = this.ConditionExpression as AssertionConditionalExpression;
            if(assertionConditionalExpression != null) {
                if(this.Not) {
                    return string.Format("!({0})", assertionConditionalExpression.GetBlockLabel());
                }
                return assertionConditionalExpression.GetBlockLabel();
            }

            // Between-style expressions build the label from Property; an empty result falls back
            // to Condition, and in that case Not is not applied.
            IConditionBetween conditionBetween = this.ConditionExpression as IConditionBetween;
            if(conditionBetween != null) {
                string str = conditionBetween.GetBlockLabel(this.Property);
                if(string.IsNullOrEmpty(str)) {
                    return this.Condition;
                }
                if(this.Not) {
                    return string.Format("!({0})", str);
                }
                return str;
            }

            // Used when there is no typed expression and any one of the three parts is set; for
            // example Property "T1", Operator ">", Value "5" with Not set gives "!(T1 > 5)".
            if(string.IsNullOrEmpty(this.Property) == false || string.IsNullOrEmpty(this.Operator) == false || string.IsNullOrEmpty(this.Value) == false) {
                if(this.Not) {
                    return string.Format("!({0} {1} {2})", this.Property, this.Operator, this.Value);
                } else {
                    return string.Format("{0} {1} {2}", this.Property, this.Operator, this.Value);
                }
            }
            // Reached when all three parts are empty or null, so a new instance shows "Default
            // Condition".
            return this.Condition;

        }

        #region *** Setters/Getters ***

        /// <summary>
        /// Gets or sets the property.
        /// </summary>
        /// <value>The property.</value>
        public string Property {
            get {
                return this.property;
            }
            set {
                // Equal strings raise no notifications; every other change raises changing then
                // changed, the same pattern used by the following setters.
                if(this.property != value) {
                    this.SetChanging("RuleExpression");
                    this.property = value;
                    this.SetChanged("Property");
                }
            }
        }

        /// <summary>
        /// Gets or sets the op.
        /// </summary>
        /// <value>The op.</value>
        public string Operator {
            get {
                return this.op;
            }
            set {
                if(this.op != value) {
                    this.SetChanging("RuleExpression");
                    this.op = value;
                    this.SetChanged("Operator");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value {
            get {
                return this.value;
            }
            set {
                if(this.value != value) {
                    // Notifies before storing so PropertyChanging listeners can still read the old
                    // value.
                    this.SetChanging("RuleExpression");	
                    this.value = value;
                    this.SetChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the next operator.
        /// </summary>
        /// <value>The next operator.</value>
        public string NextOperator {
            get { 
                return this.nextOperator; 
            }
            set {
                if (this.nextOperator != value) {
                    this.SetChanging("RuleExpression");
                    this.nextOperator = value;
                    SetChanged("NextOperator");
                    // ControlVisibility is derived from nextOperator, so bindings are told to
                    // re-read it whenever the operator changes.
                    SetChanged("ControlVisibility");
                }
            }
        }

        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public string Condition {
            get { return this.condition; }
            set {
                // Ordinal string comparison; a change only in letter case still counts as a
                // change.
                if(this.condition != value) {
                    this.SetChanging("RuleExpression");
                    condition = value;
                    SetChanged("Condition");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Not"/> is not.
        /// </summary>
        /// <value><c>true</c> if not; otherwise, <c>false</c>.</value>
        public bool Not {
            get {
                return not;
            }
            set {
                if(this.not != value) {
                    this.SetChanging("RuleExpression");
                    this.not = value;
                    SetChanged("Not");
                }
            }
        }

        /// <summary>
        /// Gets or sets the aggregate function id. Only used with deviation/rate fuctions
        /// </summary>
        /// <value>The aggregate function id.</value>
        public Guid AggregateFunctionId {
            get {
                return aggregateFunctionId;
            }
            set {
                // Guid value comparison; assigning the same id raises nothing.
                if(this.aggregateFunctionId != value) {
                    this.SetChanging("RuleExpression");
                    aggregateFunctionId = value;
                    SetChanged("AggregateFunctionId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the rule conditional expression.
        /// </summary>
        /// <value>The rule conditional expression.</value>
        public IConditionExpression ConditionExpression {
            get {
                return this.conditionExpression;
            }
            set {
                // Null to null is not a change.
                if(this.conditionExpression == null && value == null) {
                    return;
                }
                // Equality is decided by the current expression's Equals; a distinct but equal
                // instance is not stored, so the old object stays in place.
                if(this.conditionExpression != null && value != null && this.conditionExpression.Equals(value)) {
                    return;
                }
                // Replacing or clearing the expression always raises the notification pair.
                SetChanging("RuleExpression");
                this.conditionExpression = value;
                SetChanged("ConditionExpression");
                // All three visibility properties depend on the runtime type of the expression, so
                // each is re-announced after any replacement.
                SetChanged("ExtraColumnsVisibility");
                SetChanged("TagAlarmedVisibility");
                SetChanged("AssertionsVisibility");
            }
        }

        /// <summary>
        /// Gets the conn visualibilty.
        /// </summary>
        /// <value>The control visibility.</value>
        public Visibility ControlVisibility {
            get {
                // The ")" closing item hides its editing controls; every other value, including an
                // empty one, keeps them visible.
                if(this.nextOperator == ")") {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Gets the extra columns visilibity.
        /// </summary>
        /// <value>The extra columns visibility.</value>
        public Visibility ExtraColumnsVisibility {
            get {
                // Extra columns appear for any expression implementing IConditionBetween, and are
                // hidden when the expression is null.
                if(this.conditionExpression is  IConditionBetween) {
                    return Visibility.Visible;
                } else {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Visible only when the expression is a TagAlarmedConditionExpression; re-announced by the
        /// ConditionExpression setter.
        /// </summary>
        public Visibility TagAlarmedVisibility {
            get {
                if(this.conditionExpression is TagAlarmedConditionExpression) {
                    return Visibility.Visible;
                } else {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets the assertions visibility.
        /// </summary>
        /// <value>The assertions visibility.</value>
        public Visibility AssertionsVisibility {
            get {
                // Visible only when the expression is an AssertionConditionalExpression.
                if(this.conditionExpression is AssertionConditionalExpression) {
                    return Visibility.Visible;
                } else {
                    return Visibility.Collapsed;
                }
            }
        }

        #endregion

        #region *** Methods: GetExpressionStatus/Validate ***
        /// <summary>
        /// Gets the status of the expression.
        /// </summary>
        /// <returns></returns>
        public int GetExpressionStatus() {
            // Validation failures win over everything else; Validate also logs the reason, so
            // asking for status can write warnings to the log.
            if(Validate() == false) {
                return 3;
            }
            // A typed expression that fails its own Validate also yields 3.
            if(conditionExpression != null && conditionExpression.Validate() == false) {
                return 3;
            }
            // A closing ")" item counts as 5 without looking at any other field.
            if(nextOperator == ")") {
                return 5;
            }
            // With property, operator and condition all filled, a typed expression decides through
            // its own GetStatus, and without one a non-empty Value is enough.
            if(string.IsNullOrEmpty(property) == false && string.IsNullOrEmpty(op) == false && string.IsNullOrEmpty(condition) == false) {
                if(conditionExpression != null) {
                    if(conditionExpression.GetStatus() == 5) {
                        return 5;
                    }
                } else if(string.IsNullOrEmpty(value) == false) {
                    return 5;
                }
            }

            // Assertion expressions can still reach 5 here even when property or operator is
            // empty, since the previous block needs both.
            AssertionConditionalExpression assertion = this.ConditionExpression as AssertionConditionalExpression;
            if(assertion != null) {
                if(assertion.GetStatus() == 5) {
                    return 5;
                }
            }

            // Any other valid but incomplete state returns 4.
            return 4;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        public bool Validate() {
            // Closing items carry no condition of their own, so there is nothing to check.
            if(this.nextOperator == ")") {
                return true;
            }

            // An empty property is accepted; completeness is judged by GetExpressionStatus, not
            // here.
            if(string.IsNullOrEmpty(this.Property)) {
                return true;
            }

            // '@' marks tag references; the count of '@' characters is compared with the number of
            // items the tag enumerator yields.
            if(Property.Contains('@')) {
                // Each item yielded below lowers this count by one, and the check after the loop
                // fails when it stays above zero; for example three '@' with two items yielded
                // leaves 1 and reports a syntax error.
                int indexOfTags = this.Property.Count(f => f == '@');

                // Parses the property text without a context object; null items are skipped but
                // still counted.
                TagEnumerator tags = new TagEnumerator(this.Property, null);
                while(tags.MoveNext()) {
                    indexOfTags--;
                    ITagItem current = tags.Current;
                    // The first invalid tag stops validation, and its error code key and value are
                    // written into the warning.
                    if(current != null) {
                        if(current.IsValid == false) {
                            string error = String.Format(StringTable.RBS_Rule_Error_Tag,
                                Property,
                                current.ErrorCode.Key,
                                current.ErrorCode.Value);
                            // Failures are logged as warnings tagged with the document name, and
                            // the method also returns false.
                            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, CreateMessageData(error));
                            return false;
                        }
                    }
                }

                // A negative count is accepted; only leftover positive counts fail.
                if(indexOfTags > 0) {
                    string error = String.Format(StringTable.RBS_Rule_Error_Tag_Syntax, Property);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, CreateMessageData(error));
                    return false;
                }
            }

            // '#' marks fact references, which are checked independently of the '@' tag check
            // above.
            if(Property.Contains('#')) {
                // Tag-only condition kinds cannot be applied to a property that refers to a fact.
                if(this.Condition == "Tag Quality" || this.Condition == "Tag Alarmed") {
                    string error = String.Format(StringTable.RBS_Rule_Error_OnlyTags, this.Property, this.Condition);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, CreateMessageData(error));
                    return false;
                }

                // Without a registered fact source the fact check is skipped and the property
                // passes.
                if(GetRuleFactsEvent != null) {
                    // The helper returns an empty string when the property fits the facts, and
                    // error text otherwise.
                    string validated = RuleBasedSystemEditor.Helpers.RbsHelper.Validate(GetRuleFactsEvent(), Property);
                    if(string.IsNullOrEmpty(validated) == false) {
                        string error = String.Format(StringTable.RBS_Rule_Error_Fact, Property);
                        // The helper's text is appended to the localized message so the log shows
                        // the specific reason.
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, CreateMessageData(error + validated));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a log entry from the error text, the current document name and an editor
        /// reference.
        /// </summary>
        private MessageData CreateMessageData(string error) {
            
            string str1 = "";
            // Falls back to an empty document name when no handler is registered on the shared
            // static event.
            if(GetDocNameEvent != null)
                str1 = GetDocNameEvent();
            // The third argument marks the message as coming from the rule editor.
            return new MessageData(error, str1, new RuleBasedSystemEditorReference());
        }
        #endregion

        /// <summary>
        /// Copies the specified rule expression.
        /// </summary>
        /// <param name="ruleExpression">The rule expression.</param>
        public void Copy(RuleExpression ruleExpression) {
            // A null source leaves this instance unchanged.
            if(ruleExpression != null) {

                // Goes through the public setters, so every field that differs raises its
                // notification pair; Id is not copied and stays this instance's own.
                this.Property = ruleExpression.Property;
                this.Operator = ruleExpression.Operator;
                this.Value = ruleExpression.Value;
                this.NextOperator = ruleExpression.NextOperator;
                this.Condition = ruleExpression.Condition;
                this.Not = ruleExpression.Not;
                // The typed expression is cloned, so later edits to either object do not affect
                // the other.
                this.ConditionExpression = ruleExpression.ConditionExpression != null ? ruleExpression.ConditionExpression.Clone() : null;
                this.Position = ruleExpression.Position;
                this.Size = ruleExpression.Size;

                // ConnectorsTo never returns null, so in practice this branch clears existing
                // connectors before the source's connectors are copied in.
                if(this.ConnectorsTo == null) {
                    ConnectorsTo = new PHIObservableCollection<SvConnectorInfo>();
                } else if(this.ConnectorsTo.Count > 0) {
                    ConnectorsTo.Clear();
                }
                // Set before connectors are rebuilt; like the fields above, it notifies only when
                // the value differs.
                this.AggregateFunctionId = ruleExpression.AggregateFunctionId;
                // Each connector is cloned rather than shared, so the two items' connector lists
                // stay independent.
                foreach(SvConnectorInfo connector in ruleExpression.ConnectorsTo) {
                    ConnectorsTo.Add(connector.Clone());
                }

            }
        }
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A new rule condition</returns>
        public RuleExpression Clone() {
            // A new instance has no listeners yet, so the setters in this initializer raise
            // nothing; the id field is set directly so the clone keeps the same Id as the source.
            RuleExpression n = new RuleExpression {
                id = this.id,
                Property = this.Property,
                Operator = this.Operator,
                Value = this.Value,
                NextOperator = this.NextOperator,
                Condition = this.Condition,
                Not = this.Not,
                ConditionExpression = this.ConditionExpression != null ? this.ConditionExpression.Clone() : null,
                Position = this.Position.HasValue ? new Point(this.Position.Value.X, this.Position.Value.Y) : null,
                Size = this.Size.HasValue ? new Size(this.Size.Value.Width, this.Size.Value.Height) : null,
                AggregateFunctionId = this.AggregateFunctionId,
                ConnectorsTo = new PHIObservableCollection<SvConnectorInfo>()
            };

            // Reading ConnectorsTo on the source creates an empty list if needed, so cloning never
            // fails on a null collection.
            foreach(SvConnectorInfo connector in ConnectorsTo) {
                n.ConnectorsTo.Add(connector.Clone());
            }

            // The clone is a deep copy except for the shared Id.
            return n;
        }


        /// <summary>
        /// Data contract deserialization does not run the constructor, so this hook is where a
        /// missing or empty Id is replaced with a fresh Guid.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void setValuesOnDeserialization(System.Runtime.Serialization.StreamingContext context) {
            // Other fields keep whatever the data held, which may include null strings.
            if(this.id == Guid.Empty) {
                this.id = Guid.NewGuid();
            }
        }

        #region *** Notifications ***

        /// <summary>
        /// Notifies that a property that belongs to an object has changed. 
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            // Lock-free add: reads the current delegate, combines it with the new handler and
            // retries until no other thread replaced the field in between.
            add {
                System.ComponentModel.PropertyChangedEventHandler handler;
                System.ComponentModel.PropertyChangedEventHandler comparand;
                do {
                    handler = this.propertyChanged;
                    comparand = handler;
                    // CompareExchange stores the combined delegate only if the field still equals
                    // the snapshot, and returns the value it found.
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, comparand + value, comparand);
                }
                while(handler != (object)comparand);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler;
                System.ComponentModel.PropertyChangedEventHandler comparand;
                do {
                    handler = this.propertyChanged;
                    comparand = handler;
                    handler = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, comparand - value, comparand);
                }
                while(handler != (object)comparand);
            }
        }

        /// <summary>
        /// Notifies that a property that belongs to an object has changed. 
        /// </summary>
        /// <param name="prop">Name of param to notify .</param>
        protected void SetChanged(String prop) {
            // Raises PropertyChanged with the given name; with no subscribers it does nothing.
            if(this.propertyChanged != null) {
                this.propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Registers the on property changed.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler) {
            // While the application is being validated, no handler is attached at all.
            if(Kernel.Logic.LogicalCompiler.ValidatingApplication) {
                return;
            }
            // Removes a handler with the same method first, so repeated registration leaves a
            // single subscription.
            if(propertyChanged != null) {
                this.UnregisterOnPropertyChanged(handler);
            }
            // Goes through the lock-free accessor above.
            PropertyChanged += handler;
        }

        /// <summary>
        /// Unregisters the on property changed.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler) {
            // Nothing to remove when no handler is attached.
            if(propertyChanged == null) {
                return;
            }
            Delegate[] delegates = propertyChanged.GetInvocationList();
            for(int i = 0; i < delegates.Length; i++) {
                Delegate @event = delegates[i];
                // Matches by method only, so every same-method delegate is removed regardless of
                // its target object.
                if(@event.Method == handler.Method) {
                    this.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)@event;
                }
            }
        }

        /// <summary>
        /// Occurs when [property changing].
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging {
            add {
                System.ComponentModel.PropertyChangingEventHandler comparand;
                System.ComponentModel.PropertyChangingEventHandler handler;
                // Same compare-and-swap retry as PropertyChanged, written with the snapshot
                // carried from one iteration to the next.
                comparand = this.propertyChanging;
                do {
                    handler = comparand;
                    // When another thread changed the field, the returned value becomes the new
                    // snapshot and the combine is retried.
                    comparand = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangingEventHandler>(ref this.propertyChanging, handler + value, comparand);
                }
                while(comparand != handler);
            }
            remove {
                System.ComponentModel.PropertyChangingEventHandler comparand;
                System.ComponentModel.PropertyChangingEventHandler handler;
                comparand = this.propertyChanging;
                do {
                    handler = comparand;
                    comparand = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangingEventHandler>(ref this.propertyChanging, handler - value, comparand);
                }
                while(comparand != handler);
            }
        }

        /// <summary>
        /// Notifies that the changed property is about to change. 
        /// </summary>
        /// <param name="name">Name of param to notify .</param>
        protected void SetChanging(String name) {
            // No subscribers means nothing to raise.
            if(propertyChanging == null) {
                return;
            }
            propertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(name));
        }

        /// <summary>
        /// Notifies that a changed property is about to change. 
        /// </summary>
        /// <param name="args">The args.</param>
        protected void SetChanging(PHINotifyCollectionChangingEventArgs args) {
            // Passes the collection-change arguments straight to PropertyChanging listeners, so
            // they receive the richer argument object.
            if(propertyChanging == null) {
                return;
            }
            propertyChanging(this, args);
        }

        /// <summary>
        /// Registers the on property changing.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler) {
            // Same validation-mode guard as RegisterOnPropertyChanged.
            if(Kernel.Logic.LogicalCompiler.ValidatingApplication) {
                return;
            }
            // Replace-then-add, so one method is subscribed at most once.
            if(propertyChanging != null) {
                this.UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregisters the on property changing.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler) {
            if(propertyChanging == null) {
                return;
            }
            // Removal works over a snapshot of the invocation list so the event can change during
            // the loop.
            Delegate[] delegates = propertyChanging.GetInvocationList();
            for(int i = 0; i < delegates.Length; i++) {
                Delegate @event = delegates[i];
                if(@event.Method == handler.Method) {
                    this.PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)@event;
                }
            }
        }
        #endregion

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">if true performs safe dispose</param>
        public void Dispose(Boolean disposing) {
            // Later calls return immediately once disposal has run.
            if(_isDisposed) {
                return;
            }
            if(_disposing) {
                return;
            }

            // Clears the text fields and the layout values; the condition expression, connectors
            // and Id are kept.
            if(disposing) {
                this.property = null;
                this.op = null;
                this.value = null;
                this.nextOperator = null;
                this.position = null;
                this.size = null;
            }
            // Marks the instance disposed whether or not disposing was true, so a later call with
            // true cannot clear the fields.
            _isDisposed = true;
            _disposing = false;
        }



    }


}
