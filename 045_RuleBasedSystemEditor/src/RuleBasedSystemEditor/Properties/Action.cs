/*
 * Holds one action block of a rule diagram: its serialized settings, its place and links on the
 * diagram, and the state the rule engine uses while it runs. Editable properties raise
 * PropertyChanging named "Action" before a change and PropertyChanged with the property name after
 * it. UpdateStatus turns the current settings into a Status number, which StatusColor shows as a
 * brush. At run time Execute, or ExecuteAsync on a pool thread, switches on Type to send an event,
 * write tags, edit an assertion file, run a compiled script unit or send mail. Copy and Clone move
 * settings between instances, taking only the fields that belong to the source's Type.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Collections;
using Kernel.Logic;
using Kernel.Tag;
using ZentaDex.Libs;
using RuleBasedSystemAdvancedEngine.Classes;
using RuleBasedSystemEditor.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Media;
using RuleBasedSystemEditor.Properties.ConditionExpression;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// Only fields marked DataMember are persisted. LastResult, AlreadyExecuted, selection, the
    /// assertion result lists and ScriptLogicalUnit are never saved, so after loading they are back
    /// at their defaults.
    /// </summary>
    [DataContract(Namespace = "RuleBasedSystemEditor.Properties", Name = "Action")]
    public class Action : INotifyPropertyChanging, INotifyPropertyChanged, Objects.IDiagramItem
    {
        #region Properties

        /// <summary>
        /// Identity of the block. OnDeserialized replaces it with a new Guid when a stored file
        /// gives back Guid.Empty.
        /// </summary>
        [DataMember(Name = "Id")]
        private Guid _id;
        [DataMember(Name = "Name")]
        private string _name;
        [DataMember(Name = "Description")]
        private string _description;
        [DataMember(Name = "Type")]
        private string _type;
        [DataMember(Name = "Async")]
        private bool _async;
        [DataMember(Name = "Status")]
        private int _status;
        /// <summary>
        /// Null means no geometry has been stored. The Position and Size setters treat any null on
        /// either side as a change.
        /// </summary>
        [DataMember(Name = "Position")]
        private System.Windows.Point? _position;
        [DataMember(Name = "Size")]
        private System.Windows.Size? _size;
        /// <summary>
        /// EmitDefaultValue is true, so the member is written even when the field is null.
        /// </summary>
        [DataMember(Name = "ConnectorsTo", EmitDefaultValue = true)]
        private PHIObservableCollection<SvConnectorInfo> _connectorsTo;

        /// <summary>
        /// The runtime-only fields below have no DataMember and are not written by serialization.
        /// </summary>
        private bool _lastResult;
        private bool _alreadyExecuted;
        public bool _isSelected;
        private Dictionary<string, List<object>> _assertionVariables;

        [DataMember(Name = "TagsToSet", EmitDefaultValue = true)]
        private PHIObservableCollection<TagToSet> _tagsToSet;
        [DataMember(Name = "Emails", EmitDefaultValue = true)]
        private List<string> _emails;
        [DataMember(Name = "Subject")]
        private string _subject;
        [DataMember(Name = "Body")]
        private string _body;
        [DataMember(Name = "Script")]
        private string _script;
        [DataMember(Name = "ScriptError")]
        private string _scriptError;
        private List<AssertionParam> _assertionsResult;
        private List<AssertionParam> _assertionParams;
        /// <summary>
        /// Compiled unit run by the Script branch of Execute. It is not serialized, so it must be
        /// assigned again after a load before scripts can run.
        /// </summary>
        private ILogicalUnit _scriptLogicalUnit;
        [DataMember(Name = "EventGroup")]
        private string _eventGroup;
        [DataMember(Name = "EventPriority")]
        private string _eventPriority;
        [DataMember(Name = "EventMessage")]
        private string _eventMessage;
        [DataMember(Name = "AssertionType")]
        private string _assertionType;
        [DataMember(Name = "InsertAssertions")]
        private List<AssertionConditional> _insertAssertions;
        [DataMember(Name = "DeleteAssertions")]
        private List<AssertionConditional> _deleteAssertions;

        /// <summary>
        /// Guards Dispose so that a second call returns at once.
        /// </summary>
        private bool _disposed;
        private bool _isDisposing;

        /// <summary>
        /// Text fields start as empty strings, so the Contains calls in Execute and the checks in
        /// UpdateStatus get non-null text on a new instance. Status starts at 2, which StatusColor
        /// shows as gray. Name, Type and Emails stay null. Setters raise events here, but no
        /// handler can be registered yet.
        /// </summary>
        public Action()
        {
            Description = "";
            Status = 2;
            TagsToSet = new PHIObservableCollection<TagToSet>();
            Subject = "";
            Body = "";
            Script = "";
            ScriptError = "";
            EventGroup = "";
            EventPriority = "";
            EventMessage = "";
            AssertionType = "Insert";

            // Assigned to the field directly, so no change event is raised for the identity.
            _id = Guid.NewGuid();
        }
        

        /// <summary>
        /// Unlike the editable properties, this setter raises no PropertyChanging or
        /// PropertyChanged.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;

                _id = value;
            }
        }

        public System.Windows.Point? Position
        {
            get { return _position; }
            set
            {
                // If either side is null, the assignment counts as a change, so setting null over
                // null still raises both events. Otherwise X or Y must differ. For example,
                // (10,20) to (10,21) notifies, and (10,20) to (10,20) does nothing.
                if (value == null || _position == null || (_position.Value.X != value.Value.X || _position.Value.Y != value.Value.Y))
                {
                    // The changing notice names "Action" rather than the property, as in every
                    // editing setter, so listeners see one name for any edit of this item.
                    SetChanging("Action");

                    _position = value;

                    SetChanged("Position");
                }
            }
        }

        public System.Windows.Size? Size
        {
            get { return _size; }
            set
            {
                // Same rule as Position: null on either side always notifies, and otherwise Width
                // or Height must differ.
                if (value == null || _size == null || (_size.Value.Width != value.Value.Width || _size.Value.Height != value.Value.Height))
                {
                    SetChanging("Action");

                    _size = value;

                    SetChanged("Size");
                }
            }
        }

        public PHIObservableCollection<SvConnectorInfo> ConnectorsTo
        {
            // Creates an empty collection on first read, so this getter never returns null, even
            // after Dispose has cleared the field.
            get { return _connectorsTo ?? (_connectorsTo = new PHIObservableCollection<SvConnectorInfo>()); }
            set { _connectorsTo = value; }
        }

        /// <summary>
        /// Selection is held without change notifications. Nothing in this class sets it.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                if (_isSelected == value) return;

                _isSelected = value;
            }
        }

        /// <summary>
        /// LastResult and AlreadyExecuted are runtime flags for the engine. They only store a value
        /// and raise no events.
        /// </summary>
        public bool LastResult
        {
            get
            {
                return _lastResult;
            }

            set
            {
                if (_lastResult == value) return;

                _lastResult = value;
            }
        }

        public bool AlreadyExecuted
        {
            get
            {
                return _alreadyExecuted;
            }

            set
            {
                if (_alreadyExecuted == value) return;

                _alreadyExecuted = value;
            }
        }

        public Dictionary<string, List<object>> AssertionVariables
        {
            get
            {
                return _assertionVariables;
            }

            set
            {
                _assertionVariables = value;
            }
        }

        /// <summary>
        /// Created on first read and has no setter. ExecuteAssertionsExpressions refills it in
        /// place.
        /// </summary>
        public List<AssertionParam> AssertionsResult
        {
            get
            {
                if (_assertionsResult == null) _assertionsResult = new List<AssertionParam>();

                return _assertionsResult;
            }
        }

        /// <summary>
        /// Created empty on first read. Callers fill the returned list directly.
        /// </summary>
        public List<AssertionParam> AssertionParams
        {
            get
            {
                if (_assertionParams == null) _assertionParams = new List<AssertionParam>();

                return _assertionParams;
            }
        }

        /// <summary>
        /// Any argument other than a List&lt;AssertionParam&gt;, null included, leaves
        /// AssertionsResult untouched. For a list, the old results are cleared, and each input is
        /// cloned with the clone's Result set to true. Three input params leave three results, all
        /// marked true.
        /// </summary>
        public void ExecuteAssertionsExpressions(object oParam)
        {
            var assertions = oParam as List<AssertionParam>;

            if (assertions != null)
            {
                this.AssertionsResult.Clear();

                foreach(var assertion in assertions)
                {
                    var newAssertion = assertion.Clone();

                    newAssertion.Result = true;

                    this.AssertionsResult.Add(newAssertion);
                }
            }
        }

        public string ItemType
        {
            get
            {
                return "Action";
            }
        }

        /// <summary>
        /// Falls back to Type when Name is null or empty. It returns null when both are absent.
        /// </summary>
        public string GetBlockLabel()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;
            else
                return Type;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                // ActionTooltip is built from Name, so its binding is notified as well.
                SetChanging("Action");

                _name = value;

                SetChanged("Name");
                SetChanged("ActionTooltip");
            }
        }

        /// <summary>
        /// Raises no PropertyChanging, unlike the other setters. It also notifies StatusColor,
        /// which is derived from this value.
        /// </summary>
        public int Status
        {
            get
            {
                return _status;
            }

            set
            {
                if (_status == value) return;

                _status = value;

                SetChanged("Status");
                SetChanged("StatusColor");
            }
        }

        /// <summary>
        /// Maps 2 to gray, 4 to yellow, 3 to red and 5 to green. Any other number gives a null
        /// brush. UpdateStatus only ever produces 3, 4 or 5.
        /// </summary>
        public Brush StatusColor
        {
            get
            {
                var status = this._status;

                switch (status)
                {
                    case 2:
                        return Brushes.Gray;
                    case 4:
                        return Brushes.Yellow;
                    case 3:
                        return Brushes.Red;
                    case 5:
                        return Brushes.Green;
                }

                return null;
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetChanging("Action");

                    _description = value;

                    SetChanged("Description");
                    SetChanged("ActionTooltip");
                }
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                if (_type != value)
                {
                    SetChanging("Action");

                    _type = value;

                    SetChanged("Type");
                    SetChanged("ActionTooltip");
                }
            }         
        }

        public bool Async
        {
            get
            {
                return _async;
            }

            set
            {
                if (_async == value) return;

                SetChanging("Action");

                _async = value;

                SetChanged("Async");
            }
        }

        /// <summary>
        /// Three lines, each a localized label followed by Type, Name and Description. A null part
        /// is concatenated as empty text.
        /// </summary>
        public string ActionTooltip
        {
            get
            {
                return StringTable.RBS_Action_Tooltip_Type + Type + "\n" +
                       StringTable.RBS_Action_Tooltip_Name + Name + "\n" +
                       StringTable.RBS_Action_Tooltip_Description + Description;
            }
        }

        /// <summary>
        /// An assignment whose items equal the current ones, in the same order, is ignored. The old
        /// collection instance is then kept and no events fire.
        /// </summary>
        public PHIObservableCollection<TagToSet> TagsToSet
        {
            get { return _tagsToSet; }
            set
            {
                if (!CompareTagsToSetOC(value))
                {
                    SetChanging("Action");

                    _tagsToSet = value;

                    SetChanged("TagsToSet");
                }
            }
        }

        /// <summary>
        /// Returns true when both are null, or when the counts match and each position is equal by
        /// TagToSet.Equals. Order matters: [a,b] against [b,a] counts as a change.
        /// </summary>
        private bool CompareTagsToSetOC(PHIObservableCollection<TagToSet> tagsToSet)
        {
            if (_tagsToSet == null && tagsToSet == null) return true;

            if (_tagsToSet == null && tagsToSet != null) return false;

            if (_tagsToSet != null && tagsToSet == null) return false;

            if (_tagsToSet.Count != tagsToSet.Count) return false;

            for (int index = 0; index < _tagsToSet.Count; index++)
            {
                if (!_tagsToSet[index].Equals(tagsToSet[index])) return false;
            }

            return true;
        }

        /// <summary>
        /// Compared by CompareEmails, so a new list with the same aliases in the same order changes
        /// nothing.
        /// </summary>
        public List<string> Emails
        {
            get { return _emails; }
            set
            {
                if (!CompareEmails(value))
                {
                    SetChanging("Action");

                    _emails = value;

                    SetChanged("Emails");
                }
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject != value)
                {
                    SetChanging("Action");

                    _subject = value;

                    SetChanged("Subject");
                }
            }
        }

        public string Body
        {
            get { return _body; }
            set
            {
                if (_body != value)
                {
                    SetChanging("Action");

                    _body = value;

                    SetChanged("Body");
                }
            }
        }

        /// <summary>
        /// Returns true when both are null or when SequenceEqual finds the same strings in the same
        /// order. One null and one non-null list are always different.
        /// </summary>
        private bool CompareEmails(List<string> emails2)
        {
            var emails1 = _emails;

            if (emails1 == null && emails2 == null) return true;

            if (emails1 == null && emails2 != null) return false;

            if (emails1 != null && emails2 == null) return false;

            return emails1.SequenceEqual(emails2);
        }

        public string Script
        {
            get
            {
                return this._script;
            }

            set
            {
                if (this._script != value)
                {
                    SetChanging("Action");

                    this._script = value;

                    SetChanged("Script");
                }
            }
        }

        public string ScriptError
        {
            get
            {
                return this._scriptError;
            }

            set
            {
                if (this._scriptError != value)
                {
                    SetChanging("Action");

                    this._scriptError = value;

                    SetChanged("ScriptError");
                }
            }
        }

        /// <summary>
        /// No events and not serialized. Execute reads this unit only for actions of Type "Script".
        /// </summary>
        public ILogicalUnit ScriptLogicalUnit
        {
            get { return _scriptLogicalUnit; }
            set
            {
                if (_scriptLogicalUnit != value)
                {
                    _scriptLogicalUnit = value;
                }
            }
        }

        public string EventGroup
        {
            get
            {
                return this._eventGroup;
            }

            set
            {
                if (this._eventGroup != value)
                {
                    SetChanging("Action");

                    this._eventGroup = value;

                    SetChanged("EventGroup");
                }
            }
        }

        public string EventPriority
        {
            get
            {
                return this._eventPriority;
            }

            set
            {
                if (this._eventPriority != value)
                {
                    SetChanging("Action");

                    this._eventPriority = value;

                    SetChanged("EventPriority");
                }
            }
        }

        public string EventMessage
        {
            get
            {
                return this._eventMessage;
            }

            set
            {
                if (this._eventMessage != value)
                {
                    SetChanging("Action");

                    this._eventMessage = value;

                    SetChanged("EventMessage");
                }
            }
        }

        /// <summary>
        /// A null or empty stored value reads as "Insert", and the getter writes that back into the
        /// field without raising events. UpdateStatus reads the field, not this getter, so an empty
        /// stored value counts as incomplete until something reads the property.
        /// </summary>
        public string AssertionType
        {
            get
            {
                if (string.IsNullOrEmpty(this._assertionType))
                    this._assertionType = "Insert";

                return this._assertionType;
            }

            set
            {
                if (this._assertionType != value)
                {
                    SetChanging("Action");

                    this._assertionType = value;

                    SetChanged("AssertionType");
                }
            }
        }

        /// <summary>
        /// Created empty on first read. The setter compares items position by position through
        /// CompareAssertionsOC.
        /// </summary>
        public List<AssertionConditional> InsertAssertions
        {
            get
            {
                if (_insertAssertions == null)
                    _insertAssertions = new List<AssertionConditional>();

                return this._insertAssertions;
            }

            set
            {
                // The comparison reads the field, which may still be null. So assigning an empty
                // list before any read counts as a change.
                if (!CompareAssertionsOC(value))
                {
                    SetChanging("Action");

                    this._insertAssertions = value;

                    SetChanged("InsertAssertions");
                }
            }
        }

        /// <summary>
        /// Same pattern as InsertAssertions, compared through CompareDeleteAssertionsOC.
        /// </summary>
        public List<AssertionConditional> DeleteAssertions
        {
            get
            {
                if (_deleteAssertions == null)
                    _deleteAssertions = new List<AssertionConditional>();

                return this._deleteAssertions;
            }

            set
            {
                if (!CompareDeleteAssertionsOC(value))
                {
                    SetChanging("Action");

                    this._deleteAssertions = value;

                    SetChanged("DeleteAssertions");
                }
            }
        }

        /// <summary>
        /// Checks the insert list: both null gives true, one null gives false, and otherwise counts
        /// and each pair must be equal by AssertionConditional.Equals in order.
        /// </summary>
        private bool CompareAssertionsOC(List<AssertionConditional> assertions)
        {
            if (_insertAssertions == null && assertions == null) return true;

            if (_insertAssertions == null && assertions != null) return false;

            if (_insertAssertions != null && assertions == null) return false;

            if (_insertAssertions.Count != assertions.Count) return false;

            for (int index = 0; index < _insertAssertions.Count; index++)
            {
                if (!_insertAssertions[index].Equals(assertions[index])) return false;
            }

            return true;
        }

        /// <summary>
        /// Same check as CompareAssertionsOC, but against the delete list.
        /// </summary>
        private bool CompareDeleteAssertionsOC(List<AssertionConditional> assertions)
        {
            if (_deleteAssertions == null && assertions == null) return true;

            if (_deleteAssertions == null && assertions != null) return false;

            if (_deleteAssertions != null && assertions == null) return false;

            if (_deleteAssertions.Count != assertions.Count) return false;

            for (int index = 0; index < _deleteAssertions.Count; index++)
            {
                if (!_deleteAssertions[index].Equals(assertions[index])) return false;
            }

            return true;
        }

        #endregion

        #region Actions Engine

        /// <summary>
        /// Runs Execute on a pool thread. Any exception it throws surfaces when the returned task
        /// is awaited.
        /// </summary>
        public async Task ExecuteAsync(object facts, string assertionFilePath = null)
        {
            await Task.Run(() =>
            {
                this.Execute(facts, assertionFilePath);
            });
        }

        /// <summary>
        /// Switches on Type. A null or unknown Type, or "None", does nothing. facts is passed
        /// through to the tag and fact helpers, so what it holds depends on the branch.
        /// </summary>
        public void Execute(object facts, string assertionFilePath = null)
        {
            switch (this.Type)
            {
                // Group, priority and message each go through UpdateTagsFromDataGridFilter when
                // they contain '@', then through ThreatRbsFact with the facts when they contain
                // '#'. The '@' pass runs first, so the '#' check sees its output.
                case "Event":
                    var severity = 0;
                    var groupName = EventGroup;
                    var priority = EventPriority;
                    var message = EventMessage;

                    if (groupName.Contains('@'))
                        groupName = TagManager.UpdateTagsFromDataGridFilter(groupName, false, false);
                    if (groupName.Contains('#'))
                        groupName = TagManager.ThreatRbsFact(facts, groupName);

                    if (priority.Contains('@'))
                        priority = TagManager.UpdateTagsFromDataGridFilter(priority, false, false);
                    if (priority.Contains('#'))
                        priority = TagManager.ThreatRbsFact(facts, priority);

                    if (message.Contains('@'))
                        message = TagManager.UpdateTagsFromDataGridFilter(message, false, false);
                    if (message.Contains('#'))
                        message = TagManager.ThreatRbsFact(facts, message);

                    // Severity stays 0 when the priority text does not parse. "high" gives 0, and
                    // " 3" gives 3, because the default integer style allows surrounding white
                    // space.
                    int.TryParse(priority, out severity);

                    SVEvent.Send(groupName, severity, message);
                    return;
                // Rows with an empty tag name, or a name that does not resolve to an ITag, are
                // skipped. Each value text always goes through UpdateTagsFromDataGridFilter, not
                // only when it contains '@'.
                case "Tag":
                    if (TagsToSet == null)
                    {
                        return;
                    }
                    foreach (var tag in TagsToSet)
                    {
                        if (string.IsNullOrEmpty(tag.Tag))
                        {
                            continue;
                        }
                        var tagObject = TagManager.GetRuntimeTagFromTagName(tag.Tag) as ITag;
                        if (tagObject == null)
                        {
                            continue;
                        }
                        var value = TagManager.UpdateTagsFromDataGridFilter(tag.Value, false, false);
                        tagObject.Value.Value = value;
                    }
                    return;
                // facts must be a List<object>; entries that are not AssertionValue are skipped.
                // "Insert" applies the insert templates. Any other AssertionType applies the
                // delete templates in delete mode, once per fact.
                case "Assertion":
                    var dicMultiValues = facts as List<object>;
                    if (dicMultiValues == null)
                    {
                        return;
                    }
                    foreach (var fact in dicMultiValues)
                    {
                        var assertion = fact as AssertionValue;
                        if (assertion == null)
                        {
                            continue;
                        }
                        if (AssertionType == "Insert")
                        {
                            ApplyAssertion(assertionFilePath, InsertAssertions, assertion, true);
                        }
                        else
                        {
                            ApplyAssertion(assertionFilePath, DeleteAssertions, assertion, false);
                        }
                    }

                    return;
                case "Script":
                    if (this.ScriptLogicalUnit != null)
                    {
                        // The unit receives a two-element array of the facts and the unit itself.
                        // It receives null when there are no facts.
                        var outParams = facts != null ? new object[] { facts, this.ScriptLogicalUnit } : null;
                        this.ScriptLogicalUnit.Execute(outParams);
                    }

                    return;
                // Emails holds aliases that must match the project's email entries. The first
                // project entry's alias becomes the sender. Nothing is sent when the project has
                // no entries or no alias resolves.
                case "Email":
                    if ((this.Emails != null) && (this.Emails.Count > 0))
                    {
                        var emailsFromProject = ProjectSettingsHandler.Emails;
                        if (emailsFromProject.Count <= 0)
                        {
                            return;
                        }
                        var sender = emailsFromProject[0].Alias;

                        var emailAdresses = "";

                        foreach (var email in this.Emails)
                        {
                            var emailFromProject = emailsFromProject.FirstOrDefault(e => e.Alias == email);
                            if (emailFromProject != null)
                            {
                                // Addresses are joined with commas and no spaces. With aliases [a,
                                // x], where only a is known, the list is just a's address. With
                                // both known it is "addrA,addrB".
                                emailAdresses += ((!string.IsNullOrEmpty(emailAdresses) ? "," : "") + emailFromProject.Email);
                            }
                        }
                        if (string.IsNullOrEmpty(emailAdresses))
                        {
                            return;
                        }

                        var subject = this.Subject;
                        // Unlike the Event branch, subject and body always go through both passes:
                        // tags first, then facts.
                        subject = TagManager.UpdateTagsFromDataGridFilter(subject);

                        var body = this.Body; 
                        body = TagManager.UpdateTagsFromDataGridFilter(body);

                        subject = TagManager.ThreatRbsFact(facts, subject);
                        body = TagManager.ThreatRbsFact(facts, body);

                        SVApplications.SendEmail(sender, emailAdresses, subject, body, null);
                    }
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Builds one assertion line from the templates. Text pieces are appended as they are. A
        /// Variable piece looks up its trimmed name and appends the value with a space before it
        /// (unless the text already ends in one) and a space after. For example, "parent(", X, ")"
        /// with X=tom gives "parent( tom )". Pieces of any other Type are ignored.
        /// </summary>
        private void ApplyAssertion(string assertionFilePath, List<AssertionConditional> assertions, AssertionValue dynVariables, bool insertElseDelete)
        {
            if (dynVariables is null || assertions is null)
            {
                return;
            }
            var value = "";
            var numberOfVariablesInAssertion = 0;
            var numberOfVariablesWithValueInAssertion = 0;
            foreach (var aD in assertions)
            {
                if (aD.Type == "Text")
                {
                    value += aD.Value;
                }
                else if (aD.Type == "Variable")
                {
                    numberOfVariablesInAssertion++;
                    if (dynVariables.Variables.TryGetValue(aD.Value.Trim(), out string ifValue))
                    {
                        value += (value.EndsWith(" ") ? "" : " ") + ifValue + " ";
                        numberOfVariablesWithValueInAssertion++;
                    }
                }
            }
            // The file is written only when every variable found a value. With X missing the
            // counts are 1 and 0, and nothing is written. With no variables the counts are 0 and
            // 0, so the text-only line is written as it stands.
            if (numberOfVariablesInAssertion == numberOfVariablesWithValueInAssertion)
            {
                if (insertElseDelete)
                {
                    RbsHelper.InsertInAssertionFile(assertionFilePath, value.Trim());
                }
                else
                {
                    RbsHelper.DeleteAssertionInFile(assertionFilePath, value.Trim());
                }
            }
        }

        /// <summary>
        /// Fill color per action type. "Tag" and any unknown or null type share light blue, and
        /// "None" is light gray.
        /// </summary>
        public Brush GetActionColor()
        {
            switch (this.Type)
            {
                case "Email":
                    return Brushes.Thistle;
                case "Script":
                    return Brushes.Beige;
                case "Event":
                    return Brushes.PaleGreen;
                case "Assertion":
                    return Brushes.LightSalmon;
                case "None":
                    return Brushes.LightGray;
                case "Tag":
                default:
                    return Brushes.LightBlue;
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// DataContract deserialization does not run the constructor, so only this hook runs after
        /// a load. It restores a missing id, and none of the other constructor defaults.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            if (_id == Guid.Empty)
                _id = Guid.NewGuid();
        }

        /// <summary>
        /// Common fields go through the setters, so events fire only where values differ. After
        /// that, only the fields for the source's Type are copied. Fields for other types keep
        /// their current values on this instance.
        /// </summary>
        public void Copy(Action action)
        {
            Name = action.Name;
            Description = action.Description;
            Async = action.Async;
            Type = action.Type;
            Status = action.Status;

            var compare = false;

            // Assigning only when one side has a value skips the null-to-null case, which the
            // setter would otherwise report as a change.
            if (Position != null || action.Position != null)
                Position = action.Position;

            if (Size != null || action.Size != null)
                Size = action.Size;

            if (ConnectorsTo == null)
            {
                ConnectorsTo = new PHIObservableCollection<SvConnectorInfo>(action.ConnectorsTo);
            }
            else
            {
                // The getter creates a list when none exists, so this comparison always has a list
                // to work with. A difference is applied at the end of the method.
                compare = !RbsHelper.AreConnectorsToEquals(ConnectorsTo, action.ConnectorsTo);
            }

            switch (action.Type)
            {
                case "Tag":
                    // A new collection holding the source's items. The setter ignores it when the
                    // items already match.
                    TagsToSet = action.TagsToSet != null ? new PHIObservableCollection<TagToSet>(action.TagsToSet) : new PHIObservableCollection<TagToSet>();
                    break;
                case "Email":
                    Emails = action.Emails == null ? new List<string>() : new List<string>(action.Emails);
                    Subject = action.Subject;
                    Body = action.Body;
                    break;
                case "Script":
                    Script = action.Script;
                    ScriptError = action.ScriptError;
                    break;
                case "Event":
                    EventGroup = action.EventGroup;
                    EventPriority = action.EventPriority;
                    EventMessage = action.EventMessage;
                    break;
                case "Assertion":
                    AssertionType = action.AssertionType;
                    // New lists holding the same AssertionConditional objects as the source, so
                    // both actions share those items.
                    InsertAssertions = new List<AssertionConditional>(action.InsertAssertions);
                    DeleteAssertions = new List<AssertionConditional>(action.DeleteAssertions);
                    break;
                default:
                    break;
            }

            // When the connectors already match, the current collection and its items are left
            // untouched.
            if (!compare) return;

            // The collection is refilled in place with clones of the source's connectors, so
            // listeners on this instance keep the same collection object.
            ConnectorsTo.Clear();

            foreach (var cInfo in action.ConnectorsTo)
            {
                ConnectorsTo.Add(cInfo.Clone());
            }
        }

        /// <summary>
        /// The clone keeps the same Id as the original. Fields for the original's Type are copied
        /// the same way as in Copy. TagsToSet rows are cloned one by one, while the assertion lists
        /// get new lists holding the same items.
        /// </summary>
        public Action Clone()
        {
            var action = new Action();

            action.Id = this.Id;
            action.Name = this.Name;
            action.Description = this.Description;
            action.Async = this.Async;
            action.Type = this.Type;
            action.Status = this.Status;
            // Point and Size are value types, so the clone gets its own copy. A null stays null.
            action.Position = this.Position != null ? new System.Windows.Point(this.Position.Value.X, this.Position.Value.Y) : Position;            
            action.Size = this.Size != null ? new System.Windows.Size(this.Size.Value.Width, this.Size.Value.Height) : Size;
            // Built from this instance's connectors through the collection constructor, unlike
            // Copy, which clones each connector.
            action.ConnectorsTo = new PHIObservableCollection<SvConnectorInfo>(this.ConnectorsTo);

            switch (this.Type)
            {
                case "Tag":
                    action.TagsToSet = new PHIObservableCollection<TagToSet>();
                    if (this.TagsToSet != null)
                    {
                        foreach (var action1 in this.TagsToSet)
                        {
                            action.TagsToSet.Add(action1.Clone());
                        }
                    }
                    break;
                case "Email":
                    action.Emails = this.Emails == null ? new List<string>() : new List<string>(this.Emails);
                    action.Subject = this.Subject;
                    action.Body = this.Body;
                    break;
                case "Script":
                    action.Script = this.Script;
                    action.ScriptError = this.ScriptError;
                    break;
                case "Event":
                    action.EventGroup = this.EventGroup;
                    action.EventPriority = this.EventPriority;
                    action.EventMessage = this.EventMessage;
                    break;
                case "Assertion":
                    action.AssertionType = this.AssertionType;
                    action.InsertAssertions = new List<AssertionConditional>(this.InsertAssertions);
                    action.DeleteAssertions = new List<AssertionConditional>(this.DeleteAssertions);
                    break;
                default:
                    break;
            }

            return action;
        }

        #endregion

        #region Diagram state

        /// <summary>
        /// Starts at 5, drops to 4 when Name is empty, then applies the checks for the Type. A Type
        /// check can overwrite the Name result: an unnamed Script with text and an error ends at 3,
        /// not 4. A null or unknown Type is judged by Name alone.
        /// </summary>
        public void UpdateStatus()
        {
            var status = 5;

            if (string.IsNullOrEmpty(this.Name))
                status = 4;

            switch (this.Type)
            {
                case "Tag":
                    // Needs at least one row that has both a tag name and a value. Rows with only
                    // one of them do not count.
                    if (this.TagsToSet.Count == 0 ||
                        this.TagsToSet.FirstOrDefault(t => !string.IsNullOrEmpty(t.Tag) && !string.IsNullOrEmpty(t.Value)) == null)
                    {
                        status = 4;
                    }
                    break;

                case "Email":
                    // Needs at least one alias and a body; Subject is not checked.
                    if (this.Emails == null || this.Emails.Count == 0 || string.IsNullOrEmpty(this.Body))
                    {
                        status = 4;
                    }
                    break;

                case "Script":
                    // An empty script gives 4. Script text with a recorded error gives 3, and this
                    // holds even when Name is empty.
                    if (string.IsNullOrEmpty(this.Script))
                    {
                        status = 4;
                    }
                    else if (!string.IsNullOrEmpty(this.ScriptError))
                    {
                        status = 3;
                    }
                    break;
                case "Event":
                    if (string.IsNullOrEmpty(this.EventMessage))
                    {
                        status = 4;
                    }
                    break;
                case "Assertion":
                    // Reads the field, so a stored empty type gives 4, although the AssertionType
                    // getter would report "Insert". With a type set, at least one insert or delete
                    // template is needed.
                    if (string.IsNullOrEmpty(this._assertionType))
                    {
                        status = 4;
                    }
                    else if (this.DeleteAssertions.Count == 0 && this.InsertAssertions.Count == 0)
                    {
                        status = 4;
                    }
                    break;
                default:
                    break;
            }

            // Assigned through the setter, so Status and StatusColor are notified only when the
            // value actually changes.
            this.Status = status;
        }

        #endregion

        #region INotifyPropertyChanged and INotifyPropertyChanging

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after each field change. The name passed is the property that changed, or a
        /// property derived from it.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is true. Otherwise any
        /// subscribed handler with the same method is removed first, so registering the same
        /// handler twice leaves one subscription.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (PropertyChanged == null)
                    this.PropertyChanged += handler;
                else
                {
                    UnregisterOnPropertyChanged(handler);
                    this.PropertyChanged += handler;
                }
            }
        }

        /// <summary>
        /// Handlers are matched by Method only, not by Target. A subscription using the same method
        /// on another object is removed as well.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                Delegate[] invkLst = this.PropertyChanged.GetInvocationList();

                for (int i = 0; i < invkLst.Length; i++)
                {
                    PropertyChangedEventHandler del = (PropertyChangedEventHandler)invkLst[i];
                    if (del.Method == handler.Method)
                        this.PropertyChanged -= del;
                }
            }

        }

        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Raised before each field change, with "Action" as the name.
        /// </summary>
        protected void SetChanging(string name)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(name));
            }
        }
        /// <summary>
        /// Lets collection-changing details be passed straight to the PropertyChanging handlers in
        /// place of a name.
        /// </summary>
        protected void SetChanging(PHINotifyCollectionChangingEventArgs args)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, args);
            }
        }
        /// <summary>
        /// Same rules as RegisterOnPropertyChanged: nothing happens during validation, and a repeat
        /// registration replaces earlier ones with the same method.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                if (this.PropertyChanging == null)
                {
                    this.PropertyChanging += handler;
                }
                else
                {
                    UnregisterOnPropertyChanging(handler);
                    this.PropertyChanging += handler;
                }
            }
        }
        /// <summary>
        /// Matches by Method only, as UnregisterOnPropertyChanged does.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                Delegate[] invkLst = this.PropertyChanging.GetInvocationList();

                for (int i = 0; i < invkLst.Length; i++)
                {
                    PropertyChangingEventHandler del = (PropertyChangingEventHandler)invkLst[i];
                    if (del.Method == handler.Method)
                        this.PropertyChanging -= del;
                }
            }
        }

        #endregion 

        #region Dispose
        /// <summary>
        /// Runs once; later calls return at once. With disposing true, tag and assertion items are
        /// disposed, while connectors are only cleared. Collections and text fields are nulled
        /// directly, so no change events fire. _disposed is set even when disposing is false.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (this._disposed || this._isDisposing)
                return;

            if (disposing)
            {
                if (this._connectorsTo != null)
                {
                    this._connectorsTo.Clear();
                    // The ConnectorsTo getter will create a new empty collection if the property
                    // is read after this point.
                    this._connectorsTo = null;
                }

                if (this._tagsToSet != null)
                {
                    foreach (var item in this._tagsToSet)
                    {
                        item.Dispose(disposing);
                    }

                    this._tagsToSet.Clear();
                    this._tagsToSet = null;
                }
                if (this._insertAssertions != null)
                {
                    foreach (var item in this._insertAssertions)
                    {
                        item.Dispose(disposing);
                    }

                    this._insertAssertions.Clear();
                    this._insertAssertions = null;
                }
                if (this._deleteAssertions != null)
                {
                    foreach (var item in this._deleteAssertions)
                    {
                        item.Dispose(disposing);
                    }

                    this._deleteAssertions.Clear();
                    this._deleteAssertions = null;
                }

                if (this._emails != null)
                {
                    this._emails.Clear();
                    this._emails = null;
                }

                _type = null;
                _name = null;
                _description = null;
                _position = default(System.Windows.Point?);
                _size = default(System.Windows.Size?);

                _subject = null;
                _body = null;
                _script = null;
                _assertionType = null;
            }

            this._disposed = true;
            this._isDisposing = false;
        }
        #endregion
    }
}
