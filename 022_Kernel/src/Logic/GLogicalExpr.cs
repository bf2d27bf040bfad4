/*
 * Turns an expression's source text into generated C# code, then runs it against live tags and
 * reports when the result changes. The SourceCode setter decides whether the text is a plain
 * string constant. ParsedCode wraps the text as a function and appends two methods that return the
 * event-tag and screen-tag property arrays. After the base has filled CompiledObject and Methods,
 * Subscribe(activate true) calls those methods by reflection and attaches _ev to the tags. Execute
 * then refreshes the subscriptions, passes the arrays to the compiled function and raises
 * PropertyChanged when the value differs from _lastResult. Write sends a value back to the first
 * subscribed tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;

using ConfigSuite;

using Kernel.Engine;
using Kernel.Tag;

namespace Kernel.Logic
{
    [System.Runtime.Serialization.DataContract(Name = "GLogicalExpr", Namespace = "Kernel.Logic")]
    public partial class GLogicalExpr : GLogicalUnit, ILogicalExpr, ILogicalUnit, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// When true, Execute returns SourceCode unchanged and, outside runtime, ParsedCode returns
        /// an empty string so nothing is generated. Of the fields declared here, only this one is
        /// marked as a DataMember.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "IsStringConstant")] protected bool _isStringConstant = true;
        protected bool _isNumericConstant = true;
        /// <summary>
        /// The last result that counted as a change in Execute. It stays null until the first
        /// change, and a null result from the compiled code does not reset it.
        /// </summary>
        private Object _lastResult = null;
        /// <summary>
        /// Gate for Write: while false, Write returns false and touches no tag.
        /// </summary>
        protected bool _assignValueToFirstTag = false;
        /// <summary>
        /// Cleared by the first Execute call that gets past the constant and compiled checks; every
        /// later call refreshes both subscription sets before running.
        /// </summary>
        private bool _firstExecution;

        #region Ctor

        /// <summary>
        /// The tag lists start empty, so both UpdateRegistered methods return at once until parsing
        /// has filled them.
        /// </summary>
        public GLogicalExpr(String parentObjectName)
            : base(parentObjectName)
        {
            _eventTags = new List<String>();
            _screenTags = new List<string>();
            _screenTagsPropCall = new List<string>();
            _firstExecution = true;
        }

        public GLogicalExpr(String parentObjectName, string serviceName, bool isGuid = true)
            : base(parentObjectName, serviceName, isGuid)
        {
            _eventTags = new List<String>();
            _screenTags = new List<string>();
            _screenTagsPropCall = new List<string>();
            _firstExecution = true;
        }

        #endregion

        #region Register Events

        /// <summary>
        /// Calls the generated RetrieveTagsName method on CompiledObject to get the current tag
        /// array, compares it with _subscribedProperties and re-points _ev at the new tags. The
        /// comparison is by reference at each index. For example, old [A,B] and new [A,C] count as
        /// changed, and any change of length also counts. On a change, every old non-null tag is
        /// unsubscribed and the whole new array is subscribed.
        /// </summary>
        public override void UpdateRegisteredEvents(Object[] lst, bool forceSendProperties)
        {
            int i;
            List<int> numsToDelete;
            bool subscribed = false;

            // No parsed event tags means there is no generated method worth calling, so
            // expressions without tags stop here.
            if (this._eventTags == null)
                return;

            if (this._eventTags.Count == 0)
                return;

            try
            {
                if (this.Methods == null)
                    return;

                if (!this.Methods.ContainsKey(this.RetrieveTagsName))
                    return;

                if (this.Methods[this.RetrieveTagsName] == null)
                    return;

                Kernel.Tag.ITagProperty[] tags;

                try
                {
                    // Invoked with no arguments because ParsedCode emits this method without
                    // parameters.
                    tags = (Kernel.Tag.ITagProperty[])this.Methods[this.RetrieveTagsName].Invoke(this.CompiledObject, null);
                }
                catch (Exception exe)
                {
                    // A failing call is only logged as a warning and becomes an empty array, which
                    // returns below and leaves the existing subscriptions as they were.
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.warning, Kernel.Messages.RuntimeSource.System, exe.Message);
                    tags = new Kernel.Tag.ITagProperty[0];
                }

                if (tags.Length == 0)
                    return;

                Kernel.Tag.ITagProperty actTag;
                int ev;

                subscribed = false;
                numsToDelete = new List<int>();

                // Subscriptions are only changed while Subscribe has activated this unit; the
                // generated method has still been invoked by this point.
                if (!this._isSubscribed)
                    return;

                if (tags == null)
                    return;

                // When nothing has been subscribed yet, the flag stays false, but the null check
                // further down still performs the first registration.
                if (this._subscribedProperties != null)
                {
                    if (this._subscribedProperties.Length == tags.Length)
                    {
                        for (i = 0; i < tags.Length; i++)
                            if (this._subscribedProperties[i] != tags[i])
                                subscribed = true;
                    }
                    else
                        subscribed = true;
                }

                if (subscribed)
                {
                    if (numsToDelete.Count > 0)
                    {
                        foreach (int num in numsToDelete)
                        {
                            if (this._subscribedProperties[num] != null)
                                this._subscribedProperties[num].Subscribe(this._ev, false, false);
                        }
                    }
                    else
                    {
                        for (i = 0; i < this._subscribedProperties.Length; i++)
                        {
                            actTag = this._subscribedProperties[i];

                            if (actTag != null)
                                actTag.Subscribe(this._ev, false, false);
                        }
                    }
                }

                // Stores the new array first, then subscribes each non-null tag, skipping any that
                // already reports IsSubscribed for _ev.
                if (subscribed || this._subscribedProperties == null)
                {
                    this._subscribedProperties = tags;

                    for (ev = 0; ev < this._subscribedProperties.Length; ev++)
                    {
                        actTag = this._subscribedProperties[ev];

                        if (actTag != null)
                        {
                            if (actTag.IsSubscribed(this._ev))
                                continue;

                            actTag.Subscribe(this._ev, true, forceSendProperties);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown by the generated code, so the inner
                // exception's message, when present, is added to the logged text.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, Kernel.Messages.RuntimeSource.System, string.Format(ConfigSuite.Internationalization.StringTable.LogicalUnit_ErrorTagScubscription, (ex.InnerException != null ? " { " + ex.InnerException.Message + " }" : string.Empty)), ex);
            }
        }

        /// <summary>
        /// Works like UpdateRegisteredEvents for screen tags, with two differences. When the
        /// lengths match, only the positions that differ are unsubscribed. The removed and added
        /// tags are also collected and reported through UpdateScreenTagEvent.
        /// </summary>
        public override void UpdateRegisteredScreenTags(Object[] lst, bool forceSendProperties)
        {
            bool subscribed = false;
            List<int> numsToDelete;
            List<Kernel.Tag.ITagProperty> subscribedlst;
            List<Kernel.Tag.ITagProperty> props;

            int i;
            int act;

            if (this._screenTags == null)
                return;

            if (this._screenTags.Count == 0)
                return;

            try
            {
                // Unlike the event-tag version, a null Methods skips everything here, including
                // the UpdateScreenTagEvent notification.
                if (this.Methods != null)
                {
                    if (!this.Methods.ContainsKey(this.RetrieveScreenTagsName))
                        return;

                    if (this.Methods[this.RetrieveScreenTagsName] == null)
                    {
                        return;
                    }

                    // This call has no inner try, so an exception from the generated method goes
                    // to the outer catch and is logged as an error.
                    Kernel.Tag.ITagProperty[] tags = (Kernel.Tag.ITagProperty[])this.Methods[this.RetrieveScreenTagsName].Invoke(this.CompiledObject, null);

                    if (tags.Length == 0)
                        return;

                    Kernel.Tag.ITagProperty actTag;
                    int ev;

                    subscribed = false;
                    numsToDelete = new List<int>();

                    if (!this._isSubscribed)
                        return;

                    if (tags == null)
                        return;

                    if (this._subscribedScreenTags != null)
                    {
                        if (this._subscribedScreenTags.Length == tags.Length)
                        {
                            // For example, old [A,B,C] and new [A,X,C] give numsToDelete [1]. Only
                            // B is unsubscribed and listed in subscribedlst. Below, A and C
                            // already report being subscribed and are skipped, so props holds only
                            // X.
                            for (i = 0; i < tags.Length; i++)
                                if (this._subscribedScreenTags[i] != tags[i])
                                {
                                    numsToDelete.Add(i);
                                    subscribed = true;
                                }
                        }
                        else
                            subscribed = true;
                    }

                    subscribedlst = new List<Kernel.Tag.ITagProperty>();

                    if (subscribed)
                    {
                        if (numsToDelete.Count > 0)
                        {
                            foreach (int num in numsToDelete)
                            {
                                if (this._subscribedScreenTags[num] != null)
                                {
                                    this._subscribedScreenTags[num].Subscribe(this._ev, false, false);
                                    subscribedlst.Add(this._subscribedScreenTags[num]);
                                }
                            }
                        }
                        else
                        {
                            // With a different length there are no recorded positions, so every
                            // old non-null tag is unsubscribed and listed as removed.
                            for (act = 0; act < this._subscribedScreenTags.Length; act++)
                            {
                                actTag = this._subscribedScreenTags[act];

                                if (actTag != null)
                                {
                                    actTag.Subscribe(this._ev, false, false);
                                    subscribedlst.Add(actTag);
                                }
                            }
                        }
                    }

                    props = new List<Kernel.Tag.ITagProperty>();

                    // On first registration, _subscribedScreenTags is null, so every new non-null
                    // tag is subscribed and reported in props.
                    if (subscribed || this._subscribedScreenTags == null)
                    {
                        this._subscribedScreenTags = tags;

                        for (ev = 0; ev < this._subscribedScreenTags.Length; ev++)
                        {
                            actTag = this._subscribedScreenTags[ev];

                            if (actTag != null)
                            {
                                if (actTag.IsSubscribed(this._ev))
                                    continue;

                                actTag.Subscribe(this._ev, true, forceSendProperties);
                                props.Add(actTag);
                            }
                        }
                    }

                    // Handlers receive the removed tags first and the added tags second. The event
                    // is raised even when both lists are empty.
                    if (this.UpdateScreenTagEvent != null)
                    {
                        this.UpdateScreenTagEvent(subscribedlst, props);
                    }

                    // When the source begins with a tag reference, the event-tag subscriptions are
                    // refreshed as well, using the last execution parameters if any.
                    if (this.SourceCode.StartsWith("@"))
                    {
                        GLogicalExpr innerExpr = this;
                        innerExpr.UpdateRegisteredEvents(this.m_lastExecutionParams ?? lst, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, Kernel.Messages.RuntimeSource.System, ConfigSuite.Internationalization.StringTable.LogicalUnit_ErrorScreenTagScubscription, ex);
            }
        }

        #endregion

        #region Screen Variables

        public event UpdateScreenTag UpdateScreenTagEvent;
        /// <summary>
        /// First removes any registered handler whose Method matches, so registering the same
        /// handler again does not add a second call.
        /// </summary>
        public void RegisterUpdateScreenTagEvent(UpdateScreenTag handler)
        {
            var p = this.UpdateScreenTagEvent;

            if (p != null)
                this.UnregisterUpdateScreenTagEvent(handler);

            this.UpdateScreenTagEvent += handler;
        }
        public void UnregisterUpdateScreenTagEvent(UpdateScreenTag handler)
        {
            if (this.UpdateScreenTagEvent == null)
                return;

            // The match is made on the delegate's Method, while the removal itself uses -= with
            // the handler passed in.
            Delegate[] p = this.UpdateScreenTagEvent.GetInvocationList();
            // find exactly the same handler

            for (int i = 0; i < p.Length; i++)
            {
                if (p[i].Method == handler.Method)
                {
                    this.UpdateScreenTagEvent -= handler;
                }
            }
        }

        /// <summary>
        /// Uses reflection to find a ScreenTagChanged event on the compiled object's type and
        /// attach this instance's ScreenTagsChangedHandler to it. The delegate is built for the
        /// event's own handler type. Any failure while creating or adding it is swallowed, so the
        /// hook is simply not made.
        /// </summary>
        private void hookOnScreenTagsEvent()
        {
            if (CompiledObject == null) return;

            var eventInfo = CompiledObject.GetType().GetEvent("ScreenTagChanged");

            if (eventInfo != null)
            {
                Type handlerType = eventInfo.EventHandlerType;
                var methodInfo = Type.GetType("Kernel.Logic.GLogicalExpr, Kernel").GetMethod("ScreenTagsChangedHandler");

                try
                {
                    Delegate delegatemethod = Delegate.CreateDelegate(handlerType, this, methodInfo);

                    eventInfo.GetAddMethod().Invoke(CompiledObject, new object[] { delegatemethod });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Builds a new delegate with the same target and method as the hook. Delegates with equal
        /// target and method compare equal, so the remove call detaches the one that was added.
        /// </summary>
        private void unhookOnScreenTagsEvent()
        {
            if (CompiledObject == null) return;

            var eventInfo = CompiledObject.GetType().GetEvent("ScreenTagChanged");

            if (eventInfo != null)
            {
                Type handlerType = eventInfo.EventHandlerType;
                var methodInfo = Type.GetType("Kernel.Logic.GLogicalExpr, Kernel").GetMethod("ScreenTagsChangedHandler");

                try
                {
                    Delegate delegatemethod = Delegate.CreateDelegate(handlerType, this, methodInfo);

                    eventInfo.GetRemoveMethod().Invoke(CompiledObject, new object[] { delegatemethod });
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs when the compiled object raises ScreenTagChanged. It re-reads the screen tags with
        /// the last execution parameters, then re-executes. Execute(null) falls back to
        /// m_lastExecutionParams. Errors are only logged.
        /// </summary>
        public override void ScreenTagsChangedHandler(string screenTagName)
        {
            try
            {
                if (this.HasTagExpression)
                {
                    this.UpdateRegisteredScreenTags(this.m_lastExecutionParams, false);
                    this.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, Kernel.Messages.RuntimeSource.System, "Error on screen Tag update handler", ex);
            }
        }

        #region Line ParsingHandler

        public override void AddTag(string tagExpr)
        {
            base.AddTag(tagExpr);
        }

        protected override void AddScreenTag(String valueCall, String propCall)
        {
            base.AddScreenTag(valueCall,propCall);
        }

        #endregion

        #region Code Parser

        /// <summary>
        /// Strips line comments, resets the three tag lists so each parse starts empty, then
        /// chooses how to wrap the text. Text that uses tags (@ or #), or any text while language
        /// support is off, becomes "return &lt;code&gt;;". Item expressions mentioning val or index
        /// are wrapped the same way. Any other text is treated as a language lookup key. For
        /// example, Hello "x" becomes return  LanguageRuntime.GetValue("Hello \"x\"");.
        /// </summary>
        protected override string Parse(string code)
        {
            bool removeQuotes = false;
            string codef = LogicalUnit.ProcessLineComments(code, ref removeQuotes);

            if (this._eventTags == null)
                this._eventTags = new List<String>();
            else
                this._eventTags.Clear();

            if (this._screenTags == null)
                this._screenTags = new List<string>();
            else
                this._screenTags.Clear();

            if (this._screenTagsPropCall == null)
                this._screenTagsPropCall = new List<string>();
            else
                this._screenTagsPropCall.Clear();

            // Empty text after comment processing yields an empty body without calling base.Parse.
            if (string.IsNullOrEmpty(codef))
                return "";

            if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled || codef.Contains("@") || codef.Contains("#"))
                return base.Parse("return " + codef + ";");

            // These are substring checks, so any text containing those letters, such as "value" or
            // "indexes", takes this branch.
            if ((this is GLogicalExprItem) && (codef.Contains("val") || codef.Contains("index")))
                return base.Parse("return " + codef + ";");

            // Quotes are escaped so the text stays a single C# string literal inside the generated
            // GetValue call.
            if (codef.Contains("\""))
                codef = codef.Replace("\"", "\\\"");

            return base.Parse("return  LanguageRuntime.GetValue(\"" + codef + "\");");
        }

        /// <summary>
        /// Outside runtime, the setter stores the comment-processed text and recomputes
        /// _isStringConstant. At runtime, the value is passed to the base unchanged and the flag
        /// keeps its previous or deserialized value.
        /// </summary>
        public override string SourceCode
        {
            set
            {
                string code = value;

                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this._isStringConstant = true;
                    }
                    else
                    {
                        List<TextToEscape> quotesReplaced = new List<TextToEscape>();
                        List<TextToEscape> spcRplcs = new List<TextToEscape>();

                        bool removeQuotes = false;
                        code = LogicalUnit.ProcessLineComments(value, ref removeQuotes);

                        // Extended characters and quoted text are swapped out through the
                        // LogicalHelper clean calls while the checks run. They are then restored
                        // in reverse order: quotes first, extended characters second.
                        bool hasSpecials = code.IndexOfAny(LogicalHelper.ExtendedASCIIChars) >= 0;

                        code = hasSpecials ? LogicalHelper.CleanExtendASCIIChars(code, ref spcRplcs) : code;

                        bool hasQuotes = code.Contains("\"");
                        code = hasQuotes ? LogicalHelper.CleanQuotes(code, ref quotesReplaced) : code;

                        bool isScreenTag = OnIsScreenTagExprCall(code);

                        // The text is a constant unless it contains @, checkParameters accepts it,
                        // or it is a screen-tag expression. For example, Pump 1 stays constant,
                        // while @Tank.Level does not.
                        this._isStringConstant = (code.Contains("@") ? false : checkParameters(code) ? false : !isScreenTag);

                        // Language-enabled expressions are evaluated at runtime, so they are never
                        // treated as constants.
                        if (this.HasLanguage && Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                            this._isStringConstant = false;

                        code = hasQuotes ? LogicalHelper.NormalizeQuotes(code, quotesReplaced) : code;
                        code = hasSpecials ? LogicalHelper.NormalizeExtendASCIIChars(code, spcRplcs) : code;

                        spcRplcs.Clear();
                        quotesReplaced.Clear();
                    }
                }

                base.SourceCode = code;
            }

            get
            {
                return base.SourceCode;
            }
        }
        #endregion

        #region Properties

        [System.ComponentModel.Browsable(false)]
        public bool AcceptStringConstants
        {
            get { return m_bAcceptStringConstants; }
            set { m_bAcceptStringConstants = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool AcceptNumericConstants
        {
            get { return m_bAcceptNumericConstants; }
            set { m_bAcceptNumericConstants = value; }
        }

        /// <summary>
        /// The SourceCode setter reads this value at assignment time, so it must be set before
        /// SourceCode for it to affect _isStringConstant.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasLanguage
        {
            get { return m_bHasLanguage; }
            set
            {
                m_bHasLanguage = value;
            }
        }


        private bool m_bAcceptStringConstants = true;
        private bool m_bAcceptNumericConstants = true;
        /// <summary>
        /// Hook for derived classes. Returning true marks the text as non-constant in the
        /// SourceCode setter; the base version accepts nothing.
        /// </summary>
        protected virtual bool checkParameters(string code)
        {
            return false;
        }

        private bool m_bHasLanguage = false;
        #endregion

        #region ILogicalExpr Members

        #region Code Runtime Generator
        /// <summary>
        /// Builds the full generated source: the wrapped function with each event-tag text replaced
        /// by an index into Dynamic_Tag_Var_For_Script, followed by two methods that return the tag
        /// arrays. For example, with two event tags e0 and e1 it emits new ITagProperty[2],
        /// props[0] = e0; and props[1] = e1;.
        /// </summary>
        public override string ParsedCode
        {
            get
            {
                string code = "";
                StringBuilder sb;
                int i;

                // At design time an empty or constant expression generates nothing; at runtime
                // generation continues regardless.
                if (String.IsNullOrEmpty(_code) || _isStringConstant)
                {
                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        return "";
                }

                // Fresh parameter lists mean SetExprParams always inserts the tag array as the
                // first parameter. getExecutionParameters relies on this by putting
                // _subscribedProperties at index 0.
                m_lParametersNames = new List<string>();
                m_lParametersTypes = new List<string>();
                m_lParametersLines = new List<int>();

                SetReturnType("object");
                SetExprParams();

                // Parse runs first because it resets _eventTags and the screen-tag lists that the
                // methods below are generated from.
                code = Parse(_code);

                code = GetFunctionFromCode(code, false);

                // parse Tags
                code = ParseTags(code);

                // parse Screen Tags
                code = ParseScreenTags(code);

                sb = new StringBuilder(code);

                sb.AppendLine("");

                sb.AppendLine("public ITagProperty[] " + RetrieveTagsName + "()");

                sb.AppendLine("{");

                sb.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", this._eventTags.Count));

                for (i = 0; i < this._eventTags.Count; i++)
                    sb.AppendLine("\tprops[" + i + "] = " + this._eventTags[i] + ";");

                sb.AppendLine("return props;");
                sb.AppendLine("}");
                sb.AppendLine("");
                sb.AppendLine("public ITagProperty[] " + RetrieveScreenTagsName + "()\n{");

                // The screen-tag method is built from the property-call forms in
                // _screenTagsPropCall, not from _screenTags.
                sb.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", this._screenTagsPropCall.Count));

                for (i = 0; i < this._screenTagsPropCall.Count; i++)
                {
                    sb.AppendLine("\tprops[" + i + "] = " + this._screenTagsPropCall[i] + ";");
                }

                sb.AppendLine("\treturn props;");
                sb.AppendLine("}");

                sb.AppendLine("");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Screen-tag references are left in the body as written.
        /// </summary>
        protected string ParseScreenTags(string code)
        {
            return code;
        }

        /// <summary>
        /// The sort runs in place on _eventTags before the replacements, so each tag's index in the
        /// body is its sorted position. ParsedCode emits RetrieveTagsName afterwards from the same
        /// sorted list, which keeps the body indexes and the array entries aligned. The replacement
        /// is a plain substring replace.
        /// </summary>
        protected string ParseTags(string code)
        {
            int numTags;

            this._eventTags.Sort(new Helpers.DuringSortRegexes());

            // number of tags
            numTags = this._eventTags.Count;

            int local;

            for (local = 0; local < numTags; local++)
                code = code.Replace(this._eventTags[local], string.Format("Dynamic_Tag_Var_For_Script[{0}]", local));

            return code;
        }

        /// <summary>
        /// Keeps m_lParametersNames and m_lParametersTypes aligned by index. If the tag-array
        /// parameter already exists, only its type is set; otherwise both entries are inserted at
        /// position 0.
        /// </summary>
        protected override void SetExprParams()
        {
            if (this.m_lParametersNames == null)
                this.m_lParametersNames = new List<string>();

            if (this.m_lParametersTypes == null)
                this.m_lParametersTypes = new List<string>();

            if (this.m_lParametersNames.Contains("Dynamic_Tag_Var_For_Script"))
                this.m_lParametersTypes[this.m_lParametersNames.IndexOf("Dynamic_Tag_Var_For_Script")] = "ITagProperty[]";
            else
            {
                m_lParametersNames.Insert(0, "Dynamic_Tag_Var_For_Script");
                m_lParametersTypes.Insert(0, "ITagProperty[]");
            }

            SetParams();
        }

        #endregion

        /// <summary>
        /// Constant or uncompiled expressions return their source text. A non-empty lst is
        /// remembered, so later calls with null or empty arguments reuse it. After the compiled
        /// function runs, a change is detected by comparing the result with _lastResult. Only a
        /// change stores the result and raises PropertyChanged, with null event args.
        /// </summary>
        public override object Execute(object[] lst)
        {
            IComparable val;
            bool valDiff = false;
            System.ComponentModel.TypeConverter tc;
            object[] s;
            object ret;

            if (_isStringConstant)
                return this.SourceCode;

            if (this.CompiledObject == null)
                return this.SourceCode;

            if (lst != null && lst.Length != 0)
                m_lastExecutionParams = lst;

            if (_firstExecution)
                _firstExecution = false;
            else
            {
                this.UpdateRegisteredEvents(this.m_lastExecutionParams ?? lst, false);
                this.UpdateRegisteredScreenTags(this.m_lastExecutionParams ?? lst, false);
            }

            s = getExecutionParameters(this.m_lastExecutionParams ?? lst);
            ret = base.Execute(s);

            // A null result is returned as an empty string. It notifies listeners only when a
            // previous result exists, and _lastResult is left as it was.
            if (ret == null)
            {
                if (_lastResult != null && PropertyChanged != null)
                    PropertyChanged(this, null);

                return "";
            }

            // Results that cannot be compared are returned without any change notification.
            val = ret as IComparable;

            if (val == null)
                return ret;

            try
            {
                // Most built-in CompareTo implementations return a positive value for null, so the
                // first non-null result counts as a change. Comparing different types throws, and
                // the catch handles that case.
                if (ret.ToString() == InvalidResult || val.CompareTo(_lastResult) != 0)
                    valDiff = true;
            }
            catch (System.Exception)
            {
                // Fallback path: the previous result's text is converted to the new result's type
                // and compared again. For example, a new int 5 and a previous "5" convert to equal
                // values and raise nothing; a failed conversion counts as a change.
                tc = System.ComponentModel.TypeDescriptor.GetConverter(val.GetType());

                if (ret.ToString() == InvalidResult || _lastResult == null)
                    valDiff = true;
                else if (_lastResult.ToString() != InvalidResult)
                {
                    try
                    {
                        if (val.CompareTo(tc.ConvertFromString(_lastResult.ToString())) != 0)
                            valDiff = true;
                    }
                    catch (System.Exception)
                    {
                        valDiff = true;
                    }
                }
            }

            // Indexed expressions always count as changed, so listeners are notified on every
            // execution.
            if (this.SourceCode.Contains("[index]") || this.SourceCode.Trim().Contains("[@"))
                valDiff = true;

            if (!valDiff)
                return ret;

            this._lastResult = ret;

            if (PropertyChanged != null)
                PropertyChanged(this, null);

            return ret;
        }
        /// <summary>
        /// Builds the argument array for the compiled function. Source with both @ and # gets two
        /// slots: tag array first, screen-tag array second. Otherwise there is one slot holding
        /// whichever array applies. A slot stays null when its array has not been subscribed or the
        /// matching marker is absent.
        /// </summary>
        protected virtual object[] getExecutionParameters(object[] lst)
        {
            object[] execParams;
            bool hasTags = SourceCode.Contains("@");
            bool hasScreenTags = SourceCode.Contains("#");

            if (hasTags && hasScreenTags)
            {
                execParams = new object[2];

                if (_subscribedProperties != null)
                    execParams[0] = _subscribedProperties;

                if (_subscribedScreenTags != null)
                    execParams[1] = _subscribedScreenTags;

                return execParams;
            }

            execParams = new object[1];

            if (_subscribedProperties != null && hasTags)
                execParams[0] = _subscribedProperties;

            if (_subscribedScreenTags != null && hasScreenTags)
                execParams[0] = _subscribedScreenTags;

            return execParams;
        }
        /// <summary>
        /// Returns the event-tag array followed by the screen-tag array. lst is passed only when
        /// the generated method declares parameters. Both arrays are added only after both calls
        /// succeed, so an exception in either yields an empty array.
        /// </summary>
        public Tag.ITagProperty[] GetTagProperties(Object[] lst)
        {
            var props = new List<Tag.ITagProperty>();

            try
            {
                Tag.ITagProperty[] result = null;
                if (this.Methods != null)
                {
                    if (this.Methods.ContainsKey(this.RetrieveTagsName) && this.Methods[this.RetrieveTagsName] != null)
                        result = (Kernel.Tag.ITagProperty[])this.Methods[this.RetrieveTagsName].Invoke(this.CompiledObject, this.Methods[this.RetrieveTagsName].GetParameters().Length == 0 ? null : lst);
                }

                Tag.ITagProperty[] screenResult = null;
                if (this.Methods != null)
                {
                    if (this.Methods.ContainsKey(this.RetrieveScreenTagsName) && this.Methods[this.RetrieveScreenTagsName] != null)
                        screenResult = (Kernel.Tag.ITagProperty[])this.Methods[this.RetrieveScreenTagsName].Invoke(this.CompiledObject, this.Methods[this.RetrieveScreenTagsName].GetParameters().Length == 0 ? null : lst);
                }

                if (result != null)
                    props.AddRange(result);

                if (screenResult != null)
                    props.AddRange(screenResult);
            }
            catch (Exception)
            {
            }
            return props.ToArray();
        }

        /// <summary>
        /// Does nothing when the requested state is already set. _ev is created on the first
        /// activation and reused afterwards. _isSubscribed is set before the UpdateRegistered calls
        /// because both return early while it is false. Only the engine named "Graphics" hooks or
        /// unhooks the ScreenTagChanged event.
        /// </summary>
        public override void Subscribe(IEngine eng, object obj, int id, bool activate)
        {
            _engine = eng;

            if (activate == _isSubscribed)
                return;

            if (!_isSubscribed && _ev == null)
            {
                _ev = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                _ev.Info = obj;
                _ev.Id = id;
            }

            _isSubscribed = activate;

            if (_isSubscribed)
            {
                if (eng.EngineName.Equals("Graphics"))
                    hookOnScreenTagsEvent();
            }
            else
            {
                if (eng.EngineName.Equals("Graphics"))
                    unhookOnScreenTagsEvent();
            }

            if (activate)
            {
                if (!this.HasTagExpression)
                    return;

                // With no remembered parameters, a one-element array with a null entry is passed
                // as a placeholder.
                this.UpdateRegisteredEvents(this.m_lastExecutionParams ?? new object[1],false);

                this.UpdateRegisteredScreenTags(this.m_lastExecutionParams ?? new object[1],false);
                return;
            }

            // Deactivation detaches _ev from every tag, clears both arrays and disposes the event.
            // The next activation therefore creates a new event and subscribes from scratch.
            if (_subscribedProperties != null)
            {
                for (int i = 0; i < _subscribedProperties.Length; i++)
                {
                    ITagProperty tag = _subscribedProperties[i];

                    if (tag != null)
                        tag.Subscribe(_ev, false, false);
                }

                _subscribedProperties = null;
            }

            if (_subscribedScreenTags != null)
            {
                for (int i = 0; i < _subscribedScreenTags.Length; i++)
                {
                    ITagProperty tag = _subscribedScreenTags[i];

                    if (tag != null)
                        tag.Subscribe(this._ev, false, false);
                }

                _subscribedScreenTags = null;
            }

            if (_ev != null)
            {
                _ev.Dispose();
                _ev = null;
            }
        }
        #endregion

        /// <summary>
        /// Writes a value back to the first subscribed tag, converting it by that tag's type. A
        /// true return means the write was handled, not that a value was stored: unparsable input
        /// is dropped, yet true is still returned.
        /// </summary>
        public bool Write(object newValue)
        {
            DateTime x;
            double d;
            int i;
            bool b;

            if (!this._assignValueToFirstTag)
                return false;

            if (this._subscribedProperties != null && this._subscribedProperties.Length != 0
                && (this._subscribedScreenTags == null || this._subscribedScreenTags.Length == 0))
            {
                if (this._subscribedProperties[0].Type == Kernel.Tag.EnumTagType.Integer)
                {
                    // Integer tags accept any text that parses as an int, a double or a bool, and
                    // store it as a string.
                    if (int.TryParse(newValue.ToString(), out i) || double.TryParse(newValue.ToString(), out d) || bool.TryParse(newValue.ToString(), out b))
                        this._subscribedProperties[0].ValueScript = (ScriptVar)newValue.ToString();

                    return true;
                }

                if (this._subscribedProperties[0].Type == EnumTagType.Float)
                {
                    double val;
                    string s = newValue.ToString();

                    // Removes group separators for the current culture. For example, with "," as
                    // the decimal separator "1.234,5" becomes "1234,5" and parses as 1234.5; with
                    // "." it turns "1,234.5" into "1234.5".
                    if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                        s = s.Replace(".", "");
                    else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                        s = s.Replace(",", "");

                    if (double.TryParse(s, out val))
                    {
                        this._subscribedProperties[0].ValueScript = (ScriptVar)val;
                        return true;
                    }

                    // A boolean string written to a float tag is stored as "1" or "0".
                    if (bool.TryParse(newValue.ToString(), out b))
                        this._subscribedProperties[0].ValueScript = (ScriptVar)(b ? "1" : "0");

                    return true;
                }

                if (this._subscribedProperties[0].Type == EnumTagType.Boolean)
                {
                    if (bool.TryParse(newValue.ToString(), out b))
                    {
                        this._subscribedProperties[0].ValueScript = (ScriptVar)newValue.ToString();
                        return true;
                    }

                    // For boolean tags, numbers map to false for zero and true for any other
                    // value. For example, "2" becomes true and "0.0" becomes false.
                    if (int.TryParse(newValue.ToString(), out i))
                    {
                        this._subscribedProperties[0].ValueScript = (ScriptVar)(i != 0);
                        return true;
                    }

                    if (double.TryParse(newValue.ToString(), out d))
                        this._subscribedProperties[0].ValueScript = (ScriptVar)(d != 0d);

                    return true;
                }

                if (this._subscribedProperties[0].Type == EnumTagType.DateTime)
                {
                    if (newValue is DateTime)
                    {
                        this._subscribedProperties[0].ValueDateTime = (DateTime)newValue;
                        return true;
                    }

                    if (DateTime.TryParse(newValue.ToString(), out x))
                        this._subscribedProperties[0].ValueDateTime = x;

                    return true;
                }

                this._subscribedProperties[0].ValueScript = (ScriptVar)newValue.ToString();
                return true;
            }

            // With only screen tags subscribed, the first one receives the raw value with no
            // conversion.
            if (this._subscribedProperties == null || this._subscribedProperties.Length == 0)
            {
                if (this._subscribedScreenTags == null || this._subscribedScreenTags.Length == 0)
                    return false;

                if (this._subscribedScreenTags[0] != null)
                    this._subscribedScreenTags[0].Value = newValue;

                return true;
            }

            // With both kinds subscribed, the source's first character picks the target. @ writes
            // to the first event tag and # to the first screen tag; anything else returns false.
            if (this.SourceCode.StartsWith("@"))
            {
                if (this._subscribedProperties[0] != null)
                    this._subscribedProperties[0].ValueScript = (ScriptVar)newValue.ToString();

                return true;
            }

            if (!this.SourceCode.StartsWith("#"))
                return false;

            if (this._subscribedScreenTags[0] != null)
                this._subscribedScreenTags[0].Value = newValue;

            return true;
        }

        public object LastResult
        {
            get
            {
                return _lastResult;
            }
        }

        /// <summary>
        /// Throws until some execution has stored a changed result, because _lastResult stays null
        /// before that.
        /// </summary>
        public bool LastResultBool
        {
            get
            {
                if (this._lastResult == null)
                    throw new Kernel.Exceptions.ExprNotExecutedExpection();

                if (this._lastResult is ScriptVar)
                    return Convert.ToBoolean(this._lastResult);

                return ((bool)Convert.ChangeType(this._lastResult, typeof(bool)));
            }
        }

        /// <summary>
        /// Setting this directly bypasses the rules the SourceCode setter applies.
        /// </summary>
        public bool IsStringConstant
        {
            get
            {
                return this._isStringConstant;
            }
            set
            {
                this._isStringConstant = value;
            }
        }


        public bool AssignValueToFirstTag
        {
            get
            {
                return this._assignValueToFirstTag;
            }
            set
            {
                this._assignValueToFirstTag = value;
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Follows the same replace-then-add pattern as RegisterUpdateScreenTagEvent, matching
        /// existing handlers by Method.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChangedEventHandler p = this.PropertyChanged;

            if (p != null)
                this.UnregisterOnPropertyChanged(handler);

            this.PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
                return;

            Delegate[] p = this.PropertyChanged.GetInvocationList();
            // find exactly the same handler

            for (int i = 0; i < p.Length; i++)
            {
                if (p[i].Method == handler.Method)
                {
                    this.PropertyChanged -= handler;
                }
            }
        }
        #endregion


        #region RecalcAble members
        /// <summary>
        /// Stays true until Execute gets past its constant and compiled checks for the first time.
        /// </summary>
        public bool FirstExecution
        {
            get
            {
                return this._firstExecution;
            }
        }
        #endregion

        #region ILogicalUnit Members


        /// <summary>
        /// The interface event is forwarded to the class's own ParseLineEvent, so subscribing
        /// through ILogicalUnit reaches the same handlers.
        /// </summary>
        event ParseLineHandler ILogicalUnit.ParseLineEvent
        {
            add { this.ParseLineEvent += value; }
            remove { this.ParseLineEvent -= value; }
        }

        #endregion
    }
}
