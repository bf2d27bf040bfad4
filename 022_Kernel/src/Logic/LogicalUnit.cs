using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Reflection.Emit;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using System.Runtime.Loader;
using System.ComponentModel;
using Kernel.Engine;
using System.Runtime.Serialization;

namespace Kernel.Logic
{
    /// <summary>
    /// Represents Logical Units
    /// </summary>
    [DataContract(Name = "LogicalUnit", Namespace = "Kernel.Logic")]
    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        /// <summary>
        /// Used for regular expression
        /// </summary>
        public delegate ScreenTagEnumerator[] ScreenTagExprCallHandler(string tagName);
        /// <summary>
        /// Used for regular expression
        /// </summary>
        public event ScreenTagExprCallHandler ScreenTagExprCallEvent;

        /// <summary>
        /// Flag to indicate whether LU has to analyze ITAG's properties
        /// </summary>
        protected bool m_bAddressesITag = true;
        /// <summary>
        /// Flag to indicate whether LU has to analyze ITAG's properties
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool AddressesITag
        {
            get
            {
                return m_bAddressesITag;
            }
            set
            {
                m_bAddressesITag = value;
            }
        }

        /// <summary>
        /// Used For regular expression
        /// </summary>
        public virtual void RegisterScreenTagExprCall(ScreenTagExprCallHandler handler)
        {
            // Unregistering first means that registering the same handler method twice leaves it
            // subscribed once and does not invoke it twice.
            if (ScreenTagExprCallEvent != null)
            {
                UnregisterScreenTagExprCall(handler);
            }
            // The handler is added even when it was null-checked away above. Passing a null
            // handler here adds nothing, but the Unregister call would throw on handler.Method.
            ScreenTagExprCallEvent += handler;
        }

        /// <summary>
        /// Used For regular expression
        /// </summary>
        public virtual void UnregisterScreenTagExprCall(ScreenTagExprCallHandler handler)
        {
            if (ScreenTagExprCallEvent == null)
            {
                return;
            }

            // Removes every subscribed delegate whose target method matches the handler's,
            // whatever its target instance. Two units that share a handler method therefore
            // replace each other's entry rather than stacking.
            Delegate[] arrInvocationList = ScreenTagExprCallEvent.GetInvocationList();
            for (int i = 0; i < arrInvocationList.Length; i++)
            {
                Delegate invocation = arrInvocationList[i];
                // The comparison uses Method only, so a lambda or a method on a different object
                // with the same MethodInfo counts as the same handler.
                if (invocation.Method == handler.Method)
                {
                    ScreenTagExprCallEvent -= (ScreenTagExprCallHandler)invocation;
                }
            }
        }

        /// <summary>
        /// Used for regular expression
        /// </summary>
        public delegate bool IsScreenTagExprCallHandler(string tagName);
        /// <summary>
        /// Used for regular expression
        /// </summary>
        public event IsScreenTagExprCallHandler IsScreenTagExprCallEvent;

        /// <summary>
        /// Used for regular expression
        /// </summary>
        public void RegisterIsScreenTagExprCall(IsScreenTagExprCallHandler handler)
        {
            // The same de-duplication by method applies here, so each handler method stays
            // subscribed at most once.
            if (this.IsScreenTagExprCallEvent != null)
            {
                UnregisterIsScreenTagExprCall(handler);
            }

            this.IsScreenTagExprCallEvent += handler;
        }

        /// <summary>
        /// used for regular expression
        /// </summary>
        public void UnregisterIsScreenTagExprCall(IsScreenTagExprCallHandler handler)
        {
            if (IsScreenTagExprCallEvent == null)
            {
                return;
            }

            Delegate[] arrInvocationList = IsScreenTagExprCallEvent.GetInvocationList();

            for (int i = 0; i < arrInvocationList.Length; i++)
            {
                Delegate invocation = arrInvocationList[i];
                // A null handler throws here when any subscriber exists, because handler.Method is
                // read before any comparison.
                if (invocation.Method == handler.Method)
                {
                    IsScreenTagExprCallEvent -= (IsScreenTagExprCallHandler)invocation;
                }
            }
        }

        /// <summary>
        /// Call to IsScreenTagExprCallEvent
        /// </summary>
        public bool OnIsScreenTagExprCall(string expr)
        {
            bool bRes = false;
            // The registered handlers take precedence. The ScreenTagEnumerator scan below runs
            // only when the expression is null or empty, or when nothing is subscribed.
            if (string.IsNullOrEmpty(expr) == false && IsScreenTagExprCallEvent != null)
            {
                string sExpr = expr;
                string[] list = new string[0];
                // The expression is split on single spaces only. For "a  b" the split yields "a",
                // "", "b", so handlers can receive empty strings. Tabs and other whitespace are
                // not separators.
                if (sExpr.Contains(" "))
                {
                    list = sExpr.Split(' ');
                }

                if (list.Length == 0)
                {
                    // An expression with no space is passed whole. With several subscribers, an
                    // event invocation returns only the last handler's result.
                    bRes |= IsScreenTagExprCallEvent(expr);
                }
                else
                {
                    string[] tlist = list;
                    for (int i = 0; i < tlist.Length; i++)
                    {
                        string sstr = tlist[i];
                        // The results are OR-ed, so one token reported as a screen tag makes the
                        // whole expression count as one. Every token is still passed to the
                        // handlers, with no early exit.
                        bRes |= IsScreenTagExprCallEvent(sstr);
                    }
                }
                return bRes;
            }

            // This is the fallback: the expression refers to screen tags exactly when the
            // enumerator finds at least one. The enumerator is disposed right after the first
            // MoveNext.
            ScreenTagEnumerator s = new ScreenTagEnumerator(expr, "", false);
            bRes = s.MoveNext();
            s.Dispose();
            return bRes;
        }
        /// <summary>
        /// Flag to indicate if Logical Unit is Already subscribed to super tags
        /// </summary>
        protected bool _isSubscribed = false;
        /// <summary>
        /// Flag to indicate if Logical Unit is Already subscribed to super tags
        /// </summary>
        public bool IsSubscribed
        {
            // There is no setter. Only this class or a subclass can change the subscription state
            // through _isSubscribed.
            get { return _isSubscribed; }
        }
        /// <summary>
        /// The last parameters used to execute the Logical Unit
        /// </summary>
        protected object[] m_lastExecutionParams;
        /// <summary>
        /// Tag Proeprties referenced by this Logical Unit
        /// </summary>
        protected ITagProperty[] _subscribedProperties;
        /// <summary>
        /// Tag Proeprties referenced by this Logical Unit
        /// </summary>
        protected ITagProperty[] _subscribedScreenTags;
        /// <summary>
        /// The EventTags of this Logical Unit
        /// </summary>
        [DataMember(Name = "Tags")]
        protected List<string> _eventTags;
        /// <summary>
        /// The ScreenTagEventTags of this Logical Unit
        /// </summary>
        [DataMember(Name = "ScreenTagsTags")]
        protected List<string> _screenTags;
        /// <summary>
        /// The ScreenTagEventTags in propCallof this Logical Unit
        /// </summary>
        protected List<string> _screenTagsPropCall;
        /// <summary>
        /// Identifer for Logical Unit
        /// </summary>
        [DataMember(Name = "Id")]
        protected string _id;
        /// <summary>
        /// Name of the function as defined in the action script
        /// </summary>
        [DataMember(Name = "FunctionName")]
        protected string _functionName;
        /// <summary>
        /// Event that fires triggering the Logical Unit
        /// </summary>
        protected IEvent _ev;
        /// <summary>
        /// Event that fires triggering the Logical Unit
        /// </summary>
        public IEvent Event
        {
            get { return _ev; }
        }
        /// <summary>
        /// Engine that will execute the function
        /// </summary>
        protected IEngine _engine;
        /// <summary>
        /// Engine that will execute the function
        /// </summary>
        public IEngine Engine
        {
            get { return _engine; }
            set
            {
                _engine = value;
            }
        }
        /// <summary>
        /// Original Source Code Declared in the Logical Unit Window
        /// </summary>
        [DataMember(Name = "SourceCode")]
        protected string _code = "";
        /// <summary>
        /// Return type of the the function code exposed in Engines . Update the Logical Unit
        /// </summary>
        [DataMember(Name = "ReturnType")]
        protected string _retType = "void";
        /// <summary>
        /// Parsed Source Code to be used by engine or run gebug
        /// </summary>
        protected string _parsedCode;
        /// <summary>
        /// Params received by function defined in scrip. If Logical Unit is of "update"  nature, this will be ignored.
        /// </summary>
        protected string _funcParams = "()";

        /// <summary>
        /// RegEx for String indexes addressing
        /// </summary>
        protected static Regex _fixedIndexRegEx = new Regex(@"\[""\S*""\]");

        /// <summary>
        /// When a expressions has a warning this is the value it is substitued by
        /// </summary>
        protected const string InvalidResult = "?????";

        /// <summary>
        /// Warnings Created when parsing this LU
        /// </summary>
        private List<ExpressionWarning> _unitWarnings = new List<ExpressionWarning>();
        /// <summary>
        /// Warnings Created when parsing this LU
        /// </summary>
        public List<ExpressionWarning> UnitWarnings
        {
            get { return _unitWarnings; }
        }


        /// <summary>
        /// Unit Object do Logical Unit for autocompletion purposes
        /// </summary>
        public Dictionary<string, Type> _unitObjects = new Dictionary<string, Type>();
        /// <summary>
        /// Unit Object do Logical Unit for autocompletion purposes
        /// </summary>
        public Dictionary<string, Type> UnitObjects
        {
            get { return _unitObjects; }
            set
            {
                _unitObjects = value;
            }
        }


        /// <summary>
        /// Unit Object do Logical Unit for autocompletion purposes
        /// </summary>
        public Dictionary<Type, List<string>> _upropAndMethods = new Dictionary<Type, List<string>>();
        /// <summary>
        /// Unit Object do Logical Unit for autocompletion purposes
        /// </summary>
        public Dictionary<Type, List<string>> uPropAndMethods
        {
            get { return _upropAndMethods; }
            set
            {
                _upropAndMethods = value;
            }
        }

        private string _pendingCode = "";

        private int _lineOffset;

        /// <summary>
        /// Blank constructor for serialization only
        /// </summary>
        public LogicalUnit()
        {
            Guid guid = Guid.NewGuid();
            // The Id is a GUID with hyphens replaced by underscores. For example, "3f2a...-..."
            // becomes "3f2a..._...". The format "D" used by ToString has no braces, so the Trim
            // calls leave it unchanged.
            Id = guid.ToString().Replace("-", "_").TrimStart('{').TrimEnd('}');
            // The tag lists are created here so that a newly constructed unit never holds them as
            // null. A DataContract deserializer does not run this constructor, so the DataMember
            // lists can still be null after deserialization.
            _eventTags = new List<string>();
            _screenTags = new List<string>();
            _screenTagsPropCall = new List<string>();
        }

        /// <summary>
        /// Identifiers declared in a Source Code as string names
        /// </summary>
        protected List<string> m_lParametersNames = new List<string>();

        /// <summary>
        /// Identifiers declared in a Source Code as string types
        /// </summary>
        protected List<string> m_lParametersTypes = new List<string>();

        /// <summary>
        /// List of Parameters Lines
        /// </summary>
        protected List<int> m_lParametersLines = new List<int>();

        /// <summary>
        /// In terms of line the dictionary will assign a list of all tags found in a line,
        /// as well as a bool indicating if this list is local or not
        /// </summary>
        protected Dictionary<int, KeyValuePair<bool, List<string>>> m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();
        /// <summary>
        /// Locker for synchronization of the creation of the compiled object
        /// </summary>
        protected string _compiledObjectLocker = "CompiledObjectLocker";

        /// <summary>
        /// Object compiled in the engine
        /// </summary>
        protected object _compiledObject;

        /// <summary>
        /// Dynamic class created based on the LU developed.
        /// </summary>
        private Type _type;
        /// <summary>
        /// Method infos declared in this object
        /// </summary>
        private Dictionary<string, MethodInfo> _methodInfos;

        private Boolean UseNetFramework_c;

        private static LogicalUnit unit;

        private EngineInfo info;

        /// <summary>
        /// Complete LU Parser
        /// </summary>
        private ParseLineHandler _parseLineHandler;

        private Dictionary<string, string> _identifierMap = new Dictionary<string, string>();

        private bool _isPrepared;

    }
}
