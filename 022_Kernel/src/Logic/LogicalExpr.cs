/*
 * Wraps a user expression as a compiled script that returns a value, rewriting each tag reference
 * into a slot of a tag-property array passed to the script as its first parameter. ParsedCode
 * builds the source: it strips comments, prefixes "return", swaps tags for array slots, and
 * appends a generated method that hands back the matching tag properties. Execute runs the
 * compiled code with those properties and raises PropertyChanged when the result differs from the
 * stored one. Subscribe and UpdateRegisteredEvents keep one engine event bound to whichever tag
 * properties the script currently reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Type = System.Type;

namespace Kernel.Logic
{
    /// <summary>
    /// Clase LogicalExpr.
    /// </summary>
    [DataContract(Name = "LogicalExpr", Namespace = "Kernel.Logic")]
    public class LogicalExpr : LogicalUnit, ILogicalExpr, INotifyPropertyChanged
    {
        #region Members.

        /// <summary>
        /// Only this flag is a data member, so the other fields here are not carried through
        /// data-contract serialization.
        /// </summary>
        [DataMember(Name = "IsStringConstant")]
        protected bool _isStringConstant;

        /// <summary>
        /// Last result that counted as a change in Execute; null until then, which LastResultBool
        /// treats as "not executed".
        /// </summary>
        private object _lastResultLg;
        /// <summary>
        /// When false, Write returns false at once and writes nothing.
        /// </summary>
        protected bool _assignValueToFirstTag;
        private bool m_bAcceptStringConstants;
        private bool m_bAcceptNumericConstants;

        #endregion

        #region Constructor

        /// <summary>
        /// Text is treated as a constant until SourceCode is set to something with a tag marker.
        /// </summary>
        public LogicalExpr()
        {
            _isStringConstant = true;
            m_bAcceptStringConstants = true;
            m_bAcceptNumericConstants = true;
            _eventTags = new List<string>();
        }

        public LogicalExpr(string serviceName, bool isGuid = true)
            :base(serviceName, isGuid)
        {
            _isStringConstant = true;
            m_bAcceptStringConstants = true;
            m_bAcceptNumericConstants = true;
            _eventTags = new List<string>();
        }

        #endregion

        /// <summary>
        /// Matches the engine event's bindings to the tag properties the compiled script reports
        /// now, so the event fires for exactly those tags. It returns early if there are no event
        /// tags, no compiled retrieval method, an empty list, or the expression is not subscribed.
        /// </summary>
        public override void UpdateRegisteredEvents(object[] lst, bool forceSendProperties)
        {
            if (_eventTags == null || _eventTags.Count == 0)
                return;

            try
            {
                if (Methods == null)
                    return;

                // Obtenemos la lista actual de tags de la expresión.
                if (!Methods.ContainsKey(RetrieveTagsName) || Methods[RetrieveTagsName] == null)
                    return;

                // Calls the generated method that ParsedCode appends, so the array order matches
                // the Dynamic_Tag_Var_For_Script indexes in the script.
                var props = (ITagProperty[])Methods[RetrieveTagsName].Invoke(CompiledObject, null);

                if (props.Length == 0)
                    return;

                bool bCreateEv = false;
                List<int> propsWithEvents = new List<int>();

                if (!_isSubscribed)
                    return;

                if (props == null)
                    return;

                // Comprobamos si la lista es distinta de los tags bindados hasta ahora.
                if (_subscribedProperties != null)
                {
                    // The lists count as equal only if every slot holds the same reference; a
                    // different length or any differing slot forces a rebind.
                    if (_subscribedProperties.Length == props.Length)
                    {
                        for (int i = 0; i < props.Length; i++)
                        {
                            if (ReferenceEquals(_subscribedProperties[i], props[i]))
                                continue;
                            bCreateEv = true;
                        }
                    }
                    else
                    {
                        bCreateEv = true;
                    }
                }

                // Before switching lists, the old properties are detached from the event so it
                // does not keep firing for tags that have left the expression.
                if (bCreateEv)
                {
                    //Unbind current events
                    if (propsWithEvents.Count > 0)
                    {
                        foreach (var p in propsWithEvents)
                        {
                            if (_subscribedProperties[p] != null)
                            {
                                _subscribedProperties[p].Subscribe(_ev, false, false);
                            }
                        }
                    }
                    else
                    {
                        foreach (var p in _subscribedProperties)
                        {
                            if (p != null)
                            {
                                p.Subscribe(_ev, false, false);
                            }
                        }
                    }
                }

                // A null current list (first call after subscribing) also leads here, binding
                // without any unbind step.
                if (bCreateEv || _subscribedProperties == null)
                {
                    _subscribedProperties = props;
                    //Rebind
                    for (int i = 0; i < _subscribedProperties.Length; i++)
                    {
                        var t = _subscribedProperties[i];
                        if (t == null)
                            continue;
                        // Skipped when already bound, so a property kept between lists is not
                        // subscribed twice.
                        if (t.IsSubscribed(_ev))
                            continue;

                        t.Subscribe(_ev, true, forceSendProperties);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, including ones thrown by the invoked script method, are logged with
                // the inner message appended instead of being rethrown.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                    RuntimeSource.System,
                    string.Format(ConfigSuite.Internationalization.StringTable.LogicalUnit_ErrorTagScubscription,
                        (ex.InnerException != null
                            ? " { " + ex.InnerException.Message + " }"
                            : string.Empty)), ex);
            }
        }

        public override void AddTag(string tagExpr)
        {
            base.AddTag(tagExpr);
        }

        protected override string Parse(string code)
        {
            bool bIsExpr = false;
            string strReturn = LogicalUnit.ProcessLineComments(code, ref bIsExpr);

            // The tag lists are emptied first so that tags from an earlier parse do not stay in
            // the parameter array or the generated method.
            _eventTags.Clear();
            _screenTags.Clear();
            if (_screenTagsPropCall != null)
                _screenTagsPropCall.Clear();
            else
                _screenTagsPropCall = new List<string>();


            if (string.IsNullOrEmpty(strReturn))
                return "";

            return base.Parse("return " + strReturn + ";");
        }

        public override string SourceCode
        {
            get
            {
                return base.SourceCode;
            }
            set
            {
                // An empty value counts as a constant; otherwise text without "@" for which
                // checkParameters is false (always here) is a constant. "Hello" is returned as is
                // by Execute, while "@T1 > 5" is compiled and run.
                if(string.IsNullOrEmpty(value))
                {
                    _isStringConstant = true;
                }
                else
                {
                    _isStringConstant = !value.Contains("@") && !checkParameters(value);
                }

                base.SourceCode = value;
            }
        }

        [Browsable(false)]
        public bool AcceptStringConstants
        {
              get { return m_bAcceptStringConstants; } 
              set { m_bAcceptStringConstants = value; }
        }

        [Browsable(false)]
        public bool AcceptNumericConstants
        {
              get { return m_bAcceptNumericConstants; } 
              set { m_bAcceptNumericConstants = value; } 
        }
        
        /// <summary>
        /// Always reports false; assignments are ignored.
        /// </summary>
        [Browsable(false)]
        public bool HasLanguage
        { get => false;
          set
            {
            }
        }

        /// <summary>
        /// Hook for subclasses to mark text as non-constant; here it never does.
        /// </summary>
        protected virtual bool checkParameters(string code)
        {
            return false;
        }

        /// <summary>
        /// Each read rebuilds the full script source. Parameter lists are reset, then the tag array
        /// is set as the first parameter, and after that come parse, function extraction, tag
        /// replacement and screen-tag handling in that order. ParseTags has to run before the
        /// retrieval method is appended so the appended tag expressions stay unreplaced.
        /// </summary>
        public override string ParsedCode
        {
            get
            {
                //Reset possible parameters added.
                m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();
                m_lParametersNames = new List<string>();
                m_lParametersTypes = new List<string>();
                m_lParametersLines = new List<int>();

                SetReturnType("object");
                SetExprParams();

                var strCode = Parse(_code);
                strCode = GetFunctionFromCode(strCode, false);
                strCode = ParseTags(strCode);
                strCode = ParseScreenTags(strCode);

                //Create return of array of tag references.
                var code = new StringBuilder(strCode);
                code.AppendLine("");
                code.AppendLine("public ITagProperty[] " + RetrieveTagsName + "()");
                code.AppendLine("{");

                // _eventTags is already sorted by ParseTags, so props[i] lines up with
                // Dynamic_Tag_Var_For_Script[i]. With two tags the generated body allocates an
                // array of 2, fills props[0] and props[1] with the original tag expressions, and
                // returns it.
                int count = _eventTags.Count;
                code.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", count));
                for (int i = 0; i < count; i++)
                {
                    code.AppendLine(string.Format("\tprops[{0}] = {1};", i, _eventTags[i]));
                }
                code.AppendLine("return props;");
                code.AppendLine("}");
                code.AppendLine("");

                return code.ToString();
            }
        }

        /// <summary>
        /// ParseScreenTags: Parse code for screen functions (Forms).
        /// </summary>
        /// <param name="code">Code to parse.</param>
        /// <returns>Code parsed.</returns>
        protected string ParseScreenTags(string code)
        {
            // No screen-tag rewriting happens; the code passes through unchanged.
            return code;
        }

        /// <summary>
        /// ParseTags   : Parse tags (events) to use script variables in the expression.
        /// </summary>
        /// <param name="code">Code to parse.</param>
        /// <returns>Code parsed.</returns>
        protected string ParseTags(string code)
        {
            // The sort fixes both replacement order and slot numbers; because Replace swaps every
            // occurrence, a tag whose text lies inside a longer tag would corrupt that longer one
            // if replaced first.
            _eventTags.Sort(new TagLengthSort());

            int count = _eventTags.Count;
            for (var i = 0; i < count; i++)
            {
                // Slot i is the index of the tag after sorting, e.g. the third entry becomes
                // Dynamic_Tag_Var_For_Script[2].
                code = code.Replace(_eventTags[i], string.Format("Dynamic_Tag_Var_For_Script[{0}]", i));
            }

            return code;
        }

        /// <summary>
        /// SetExprParams   : Create an array for scripts with refeneces to tag events.
        /// </summary>
        protected override void SetExprParams()
        {
            if (m_lParametersNames == null)
                m_lParametersNames = new List<string>();

            if (m_lParametersTypes == null)
                m_lParametersTypes = new List<string>();

            // The tag array must be parameter 0, matching getExecutionParameters, which puts the
            // properties in slot 0; if the name exists already only its type is reset and its
            // position is kept.
            if (!m_lParametersNames.Contains("Dynamic_Tag_Var_For_Script"))
            {
                m_lParametersNames.Insert(0, "Dynamic_Tag_Var_For_Script");
                m_lParametersTypes.Insert(0, "ITagProperty[]");
            }
            else
                m_lParametersTypes[m_lParametersNames.IndexOf("Dynamic_Tag_Var_For_Script")] = "ITagProperty[]";

            SetParams();
        }

        /// <summary>
        /// Execution   : Execute dynamic script.
        /// </summary>
        /// <param name="lst">lst.</param>
        /// <returns>Script result.</returns>
        public override object Execute(object[] lst)
        {
            bool bLastResultChanged = false;
            // Constants and expressions that are not compiled skip the script and return their
            // text, so no events or change notices happen for them.
            if (_isStringConstant) //es siempre una cadena constante
            {
                return SourceCode;
            }
            if (CompiledObject == null)
            {
                return SourceCode;
            }

            // An empty or null argument keeps the previous non-empty parameters, so later calls
            // without arguments reuse them.
            if (lst != null && lst.Length != 0)
                m_lastExecutionParams = lst;

            // Bindings are refreshed before each run so the parameter array built next holds the
            // current tag properties.
            UpdateRegisteredEvents(m_lastExecutionParams != null ? m_lastExecutionParams : lst, false);

            var nParams = getExecutionParameters(m_lastExecutionParams != null ? m_lastExecutionParams : lst);
            var result = base.Execute(nParams);
            // A null result sends a change notice only if a previous result exists, returns "",
            // and leaves _lastResultLg as it was.
            if (result == null)
            {
                if (_lastResultLg != null)
                {
                    if (PropertyChanged != null)
                        PropertyChanged(this, null);
                }
                return "";
            }

            // Results that are not IComparable are returned with no change check, no notice and no
            // storing.
            var comparable = result as IComparable;
            if (comparable == null)
                return result;

            try
            {
                // The InvalidResult text always counts as a change. For comparable results,
                // CompareTo against a null last result normally returns a positive value, so the
                // first result also counts as a change.
                if (result.ToString() == InvalidResult)
                {
                    bLastResultChanged = true;
                }
                else if (comparable.CompareTo(_lastResultLg) != 0)
                {
                    bLastResultChanged = true;
                }
            }
            catch (Exception)
            {
                //No es de tipo comparable (Comprobamos si era distinto con la conversion al tipo del ultimo valor)
                var conv = System.ComponentModel.TypeDescriptor.GetConverter(comparable.GetType());
                // CompareTo throws when the two values have different types; the last result is
                // then converted from its text to the new result's type. Last 5.0 (double) and new
                // 5 (int): "5" converts to int 5, they compare equal, and no notice is raised.
                if (result.ToString() == InvalidResult)
                {
                    bLastResultChanged = true;
                }
                else if (_lastResultLg == null)
                {
                    bLastResultChanged = true;
                }
                else
                {
                    if (comparable.CompareTo(conv.ConvertFromString(_lastResultLg.ToString())) != 0)
                    {
                        bLastResultChanged = true;
                    }
                }
            }

            // Unchanged results are returned without storing or notifying.
            if (!bLastResultChanged)
                return result;

            _lastResultLg = result;
            if (PropertyChanged != null)
                PropertyChanged(this, null);
            return result;
        }

        /// <summary>
        /// getExecutionParameters: Overridden method to get script parameters.
        /// </summary>
        /// <param name="lst">Parameters to send to script.</param>
        /// <returns>Parameters for the script.</returns>
        protected virtual object[] getExecutionParameters(object[] lst)
        {
            // The result always has one slot for the tag-array parameter; it holds the subscribed
            // properties only when the text has "@" and bindings exist, otherwise it is null. The
            // argument is not read here.
            object[] execParams;
            if (SourceCode.Contains('@') && _subscribedProperties != null)
            {
                execParams = new object[1];
                execParams[0] = _subscribedProperties;
            }
            else
            {
                execParams = new object[1];
            }
            return execParams;
        }

        /// <summary>
        /// Suscribe   : Suscribe Engine event.
        /// </summary>
        public override void Subscribe(IEngine eng, object obj, int id, bool activate)
        {
            #region Suscribe Events

            // The engine is stored even when the subscribe state is unchanged and the call returns
            // at once.
            _engine = eng;

            if (activate == _isSubscribed)
            {
                return;
            }
            _isSubscribed = activate;
            // Deactivation unbinds every property, drops the list and disposes the event, so a
            // later activation starts from scratch.
            if (!activate)
            {
                if (_subscribedProperties != null)
                {
                    for (int i = 0; i < _subscribedProperties.Length; i++)
                    {
                        var t = _subscribedProperties[i];
                        if (t != null)
                        {
                            t.Subscribe(_ev, false, false);
                        }
                    }
                    _subscribedProperties = null;
                }
                if (_ev != null)
                {
                    _ev.Dispose();
                    _ev = null;
                }
                return;
            }

            // The event is created once and tagged with the caller's info and id; it lives until
            // deactivation.
            if (_ev == null)
            {
                _ev = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                _ev.Info = obj;
                _ev.Id = id;
            }
            if (!HasTagExpression)
            {
                return;
            }
            // _isSubscribed is already true here, which UpdateRegisteredEvents requires before it
            // binds; without earlier parameters a one-slot array is passed.
            UpdateRegisteredEvents(m_lastExecutionParams != null ? m_lastExecutionParams : new object[1], false);
            #endregion Suscribe Events
        }

        public ITagProperty[] GetTagProperties(object[] lst)
        {
            // Always returns null; tag properties come from the compiled script.
            return null;
        }

        public bool Write(Object newValue)
        {
            // Writes only reach the first subscribed tag property; the three guards are the only
            // paths that return false.
            if (!_assignValueToFirstTag) return false;
            if (_subscribedProperties == null) return false;
            if (_subscribedProperties.Length == 0) return false;


            // For typed tags the value is written only when the tag's Type matches and parsing
            // works, yet true is returned anyway. An integer tag given "abc" is left unchanged and
            // the call still reports true.
            if (_subscribedProperties[0].Tag is TagInteger)
            {
                if (_subscribedProperties[0].Type == EnumTagType.Integer)
                {
                    int result;
                    if (int.TryParse(newValue.ToString(), out result))
                    {
                        _subscribedProperties[0].ValueScript = newValue.ToString();
                    }
                }
                return true;
            }
            if (_subscribedProperties[0].Tag is TagFloat)
            {
                if (_subscribedProperties[0].Type == EnumTagType.Float)
                {
                    double result;
                    if (double.TryParse(newValue.ToString(), out result))
                    {
                        _subscribedProperties[0].ValueScript = newValue.ToString();
                    }
                }
                return true;
            }
            if (_subscribedProperties[0].Tag is TagBool)
            {
                if (_subscribedProperties[0].Type == EnumTagType.Boolean)
                {
                    bool result;
                    if (bool.TryParse(newValue.ToString(), out result))
                    {
                        _subscribedProperties[0].ValueScript = newValue.ToString();
                    }
                    else
                    {
                        // Values that are not boolean text are read as numbers, nonzero meaning
                        // true: "0" gives false, "2.5" gives true, and "abc" writes nothing.
                        int intValue;
                        double doubleValue;
                        if (int.TryParse(newValue.ToString(), out intValue))
                        {
                            _subscribedProperties[0].ValueScript = intValue != 0;
                        }
                        else if (double.TryParse(newValue.ToString(), out doubleValue))
                        {
                            _subscribedProperties[0].ValueScript = doubleValue != 0d;
                        }
                    }
                }
                return true;
            }
            if (_subscribedProperties[0].Tag is TagDateTime)
            {
                if (_subscribedProperties[0].Type == EnumTagType.DateTime)
                {
                    // A DateTime instance is assigned directly; any other value is parsed from its
                    // text.
                    if (newValue is DateTime)
                    {
                        _subscribedProperties[0].ValueDateTime = (DateTime)newValue;
                        return true;
                    }
                    DateTime result;
                    if (DateTime.TryParse(newValue.ToString(), out result))
                    {
                        _subscribedProperties[0].ValueDateTime = result;
                    }
                }
                return true;
            }
            // Tags of any other kind take the value's text.
            _subscribedProperties[0].ValueScript = newValue.ToString();
            return true;
        }

        public object LastResult
        {
            get { return _lastResultLg; }
        }

        public bool LastResultBool
        {
            get
            {
                // Reading before any result was stored throws rather than returning a default.
                if (_lastResultLg == null)
                    throw new ExprNotExecutedExpection();
                if (_lastResultLg is ScriptVar)
                    return Convert.ToBoolean(_lastResultLg);
                // The InvalidResult text reads as false; anything else goes through ChangeType, so
                // 1 or "true" give true.
                if (_lastResultLg.ToString() == InvalidResult)
                    return false;
                return (bool)Convert.ChangeType(_lastResultLg, typeof(bool));
            }
        }

        public bool IsStringConstant
        {
            get { return _isStringConstant; }
            set
            {
                _isStringConstant = value;
            }
        }

        public bool AssignValueToFirstTag
        {
            get { return _assignValueToFirstTag; }
            set
            {
                _assignValueToFirstTag = value;
            }
        }

        #region Property changed interface

        public event PropertyChangedEventHandler PropertyChanged;

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Removes a matching earlier registration first so the same handler is not added
            // twice.
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null) return;
            var invList = PropertyChanged.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                // Matching is by method only, but the removal that follows uses normal delegate
                // equality, which also takes the target into account.
                if (invList[i].Method == handler.Method)
                {
                    PropertyChanged -= handler;
                }
            }
        }

        #endregion Property changed interface
        public bool FirstExecution
        {
            // Always false.
            get { return false; }
        }
    }
}
