/*
 * Compiles a per-item logical expression into C# and tracks which tag properties that expression
 * depends on. The generated entry function takes the subscribed tag array, an item value named
 * "val" and an integer "index", which SetExprParams places first in the parameter lists.
 * ParsedCode also appends two generated methods that return the event-tag and screen-tag
 * properties the expression refers to for a given index. Both update methods look those methods up
 * by name in Methods, call them with the index taken from a two-element {value, index} argument
 * array, and move subscriptions when the returned properties differ.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Kernel.Tag;

namespace Kernel.Logic
{
    [DataContract(Name="GLogicalExprItem", Namespace = "Kernel.Logic")]
    public class GLogicalExprItem : GLogicalExpr
    {
        /// <summary>
        /// Name the user code uses for the item value; checkParameters looks for it as a whole
        /// token, and the update methods treat code that is exactly this text as needing tag
        /// resolution even with no parsed tags.
        /// </summary>
        public const string DEFAULT_ITEM_EXPR_CODE = "val";
        public const string DEFAULT_ITEM_EXPR_INDEX_PARAMETER = "index";
        /// <summary>
        /// When the expression text contains this literal, the update methods leave the old
        /// properties subscribed and only add subscriptions for the new ones.
        /// </summary>
        public const string DEFAULT_ITEM_EXPR_INDEX_POSITION = "[index]";

        /// <summary>
        /// Serialized under "ItemReferenceType"; selects which update method handles bare "val"
        /// code: Tag for UpdateRegisteredEvents, ScreenTag for UpdateRegisteredScreenTags.
        /// </summary>
        [DataMember(  Name = "ItemReferenceType")]
        protected EnumLogicalExprItemReferenceType m_eReferenceType;

        public EnumLogicalExprItemReferenceType ReferenceType 
        { 
            get => m_eReferenceType; 
            set => m_eReferenceType = value; 
        }

        /// <summary>
        /// The names, types and lines lists are parallel, so each edit touches all three at the
        /// same position. A missing parameter is inserted at position 0, 1 or 2, in that order, so
        /// the tag array, value and index become the first three arguments. A parameter already
        /// present only has its type and line entry overwritten where it stands, and its position
        /// is kept.
        /// </summary>
        protected override void SetExprParams()
        {
            if (m_lParametersNames == null)
                m_lParametersNames = new List<string>();
            if (m_lParametersTypes == null)
                m_lParametersTypes = new List<string>();
            if (!m_lParametersNames.Contains("Dynamic_Tag_Var_For_Script"))
            { 
                m_lParametersNames.Insert(0, "Dynamic_Tag_Var_For_Script");
                m_lParametersTypes.Insert(0, "ITagProperty[]");
                m_lParametersLines.Insert(0, 1);
            }
            else
            {
                m_lParametersTypes[m_lParametersNames.IndexOf("Dynamic_Tag_Var_For_Script")] = "ITagProperty[]";
                m_lParametersLines[m_lParametersNames.IndexOf("Dynamic_Tag_Var_For_Script")] = 1;
            }
            if (!m_lParametersNames.Contains(GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE))
            { 
                m_lParametersNames.Insert(1, GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE);
                m_lParametersTypes.Insert(1, "object");
                m_lParametersLines.Insert(1, 1);
            }
            else
            {
                m_lParametersTypes[m_lParametersNames.IndexOf(GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE)] = "object";
                m_lParametersLines[m_lParametersNames.IndexOf(GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE)] = 1;
            }
            if (!m_lParametersNames.Contains(GLogicalExprItem.DEFAULT_ITEM_EXPR_INDEX_PARAMETER))
            { 
                m_lParametersNames.Insert(2, GLogicalExprItem.DEFAULT_ITEM_EXPR_INDEX_PARAMETER);
                m_lParametersTypes.Insert(2, "int");
                m_lParametersLines.Insert(2, 1);
            }
            else
            {
                m_lParametersTypes[m_lParametersNames.IndexOf(GLogicalExprItem.DEFAULT_ITEM_EXPR_INDEX_PARAMETER)] = "int";
                m_lParametersLines[m_lParametersNames.IndexOf(GLogicalExprItem.DEFAULT_ITEM_EXPR_INDEX_PARAMETER)] = 1;
            }

            // Runs only after all three lists hold their final entries.
            SetParams();
        }

        /// <summary>
        /// Maps caller arguments onto the compiled function's parameters. A two-element array is
        /// taken as {value, index}: lst = {42, 3} gives {_subscribedProperties, 42, 3}. Null or any
        /// other length passes only the tag array.
        /// </summary>
        protected override object[] getExecutionParameters(object[] lst)
        {
            object [] l_lstParams;
            if (lst == null || lst.Length != 2)
            {
                l_lstParams = new object[1];
                l_lstParams[0] = this._subscribedProperties;
            }
            else
            {
                l_lstParams = new object[3];
                l_lstParams[0] = this._subscribedProperties;
                l_lstParams[1] = lst[0];
                l_lstParams[2] = lst[1];
            }
            return l_lstParams;
        }

        public GLogicalExprItem(string parentObjectName): base(parentObjectName)
        {
            // Stays empty until ParsedCode is read and builds the signature.
            this.m_sFunctionSignature = "";;
        }

        public GLogicalExprItem(string parentObjectName, string serviceName) : base(parentObjectName, serviceName, true)
        {
            this.m_sFunctionSignature = "";
        }

        /// <summary>
        /// Splits on every character that is neither underscore nor a word character and checks for
        /// an exact token match. "val*2" gives tokens "val" and "2", so it returns true. "value+1"
        /// gives "value" and "1", so it returns false. Null or empty code returns false.
        /// </summary>
        protected override bool checkParameters(string code)
        {
            if (string.IsNullOrEmpty(code)) return false;

            var l_tokens = Regex.Split(code, "[^_\\w]");
            return l_tokens.Any(tok => tok == GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE || tok == DEFAULT_ITEM_EXPR_INDEX_PARAMETER);
        }

        private string m_sFunctionSignature;
        public string FunctionSignature
        {
            get => m_sFunctionSignature;
        }

        /// <summary>
        /// Gets the code generated and parsed to CSharp (useful for debbuging compilation problems).
        /// </summary>
        /// <value>The parsed code.</value>
        public override string ParsedCode
        {
            get
            {

                // Outside the runtime configuration, empty code or a string constant produces no
                // code at all.
                if ((string.IsNullOrEmpty(_code) || _isStringConstant)
                    && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    return string.Empty;

                // The parameter lists are rebuilt on every read, so reading the property again
                // does not stack duplicate parameters.
                this.m_lParametersNames = new List<string>();
                this.m_lParametersTypes = new List<string>();
                this.m_lParametersLines = new List<int>();

                SetReturnType("object");
                SetExprParams();

                string l_genCode = _code;

                l_genCode = Parse(_code);
                l_genCode = GetFunctionFromCode(l_genCode, false);
                // The signature uses the return type, name and parameter text set while the
                // function is built, and is captured before the tag parsing passes run.
                this.m_sFunctionSignature = string.Format("{0} {1}{2}", _retType, _functionName, _funcParams);
                l_genCode = ParseTags(l_genCode);
                l_genCode = ParseScreenTags(l_genCode);

                StringBuilder l_result = new StringBuilder(l_genCode);

                // Generates a method that returns one slot per event tag. For two tags, it creates
                // new ITagProperty[2] and assigns props[0] and props[1] from the tag expressions.
                // A local named index is parsed from param so that expressions using index resolve
                // per item. A parse failure leaves index at 0. An exception while filling the
                // slots leaves the remaining slots null. With no tags, it returns an empty array.
                l_result.AppendLine("public ITagProperty[] " + this.RetrieveTagsName + "(object param)");
                l_result.AppendLine("{");

                int l_electedTagsFound = this._eventTags.Count;
                l_result.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", l_electedTagsFound));

                if (l_electedTagsFound > 0)
                {
                    l_result.AppendLine("\tint index = 0;");
                    l_result.AppendLine("\ttry");
                    l_result.AppendLine("\t{");
                    l_result.AppendLine("\t\tif (param != null)");
                    l_result.AppendLine("\t\t\tindex = Int32.Parse(param.ToString());");
                    l_result.AppendLine("\t}");
                    l_result.AppendLine("\tcatch(Exception)");
                    l_result.AppendLine("\t{ }");
                    l_result.AppendLine("");
                    l_result.AppendLine("\ttry");
                    l_result.AppendLine("\t\t{");
                    for (int i = 0; i < l_electedTagsFound; ++i)
                        l_result.AppendLine(string.Format("\t\t\tprops[{0}] = {1};", i, this._eventTags[i]));
                    l_result.AppendLine("\t\t}");
                    l_result.AppendLine("\t\tcatch(Exception)");
                    l_result.AppendLine("\t\t{ }");
                }

                l_result.AppendLine("\treturn props;");
                l_result.AppendLine("}");   

				
                // Same generated shape as the event-tag method, filled from the screen-tag
                // property calls.
                l_result.AppendLine("public ITagProperty[] " + this.RetrieveScreenTagsName + "(object param)");
                l_result.AppendLine("{");

                l_electedTagsFound = this._screenTagsPropCall.Count;
                l_result.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", l_electedTagsFound));

                if (l_electedTagsFound > 0)
                {
                    l_result.AppendLine("\tint index = 0;");
                    l_result.AppendLine("\ttry");
                    l_result.AppendLine("\t{");
                    l_result.AppendLine("\t\tif (param != null)");
                    l_result.AppendLine("\t\t\tindex = Int32.Parse(param.ToString());");
                    l_result.AppendLine("\t\t}");
                    l_result.AppendLine("\t\tcatch(Exception)");
                    l_result.AppendLine("\t\t{ }");
                    l_result.AppendLine("");
                    l_result.AppendLine("\t\ttry");
                    l_result.AppendLine("\t\t{");
                    for (int i = 0; i < l_electedTagsFound; ++i)
                        l_result.AppendLine(string.Format("\t\t\tprops[{0}] = {1};", i, this._screenTagsPropCall[i]));
                    l_result.AppendLine("\t\t}");
                    l_result.AppendLine("\t\tcatch(Exception)");
                    l_result.AppendLine("\t\t{ }");
                }

                l_result.AppendLine("\treturn props;");
                l_result.AppendLine("}");
                return l_result.ToString();
            }
        }

        /// <summary>
        /// Runs only if the compiled retrieval method exists. It also needs event tags, unless the
        /// code is exactly "val" with a Tag reference type. An empty result changes nothing.
        /// </summary>
        public override void UpdateRegisteredEvents(object[] lst, bool forceSendProperties)
        {
            if (this.Methods == null || !this.Methods.ContainsKey(this.RetrieveTagsName)
                || this.Methods[this.RetrieveTagsName] == null)
                return;

            if ((this._eventTags == null || this._eventTags.Count == 0)
                && (!this._code.Equals(DEFAULT_ITEM_EXPR_CODE) || m_eReferenceType != EnumLogicalExprItemReferenceType.Tag))
                return;

            try
            {
                ITagProperty[] l_newProps = (ITagProperty[])this.Methods[this.RetrieveTagsName].Invoke(CompiledObject, getRetrieveParameters(lst));
                if (l_newProps.Length == 0) 
                    return;

                // On the first call the new array is stored here and counts as a change. The
                // unsubscribe pass below then runs over the same properties that are subscribed
                // again afterwards. If the item is not subscribed yet, only this stored array is
                // kept.
                bool l_changed = this._subscribedProperties == null;
                if (this._subscribedProperties == null)
                    this._subscribedProperties = l_newProps;

                if (!this._isSubscribed)
                    return;
                if (l_newProps == null)
                    return;

                if (!l_changed)
                {
                    // Compares slot by slot using reference equality on the interface. It indexes
                    // the stored array with the new array's positions, so the stored array must be
                    // at least as long.
                    for (int i = 0; i < l_newProps.Length; ++i)
                    {
                        if (this._subscribedProperties[i] == l_newProps[i])
                            continue;

                        l_changed = true;
                    }
                }

                if (l_changed)
                {
                    if (!this._code.Contains(DEFAULT_ITEM_EXPR_INDEX_POSITION))
                    {
                        // Cancels the previous subscriptions with both flags false before the
                        // array is replaced, so the same event handler does not stay attached to
                        // properties the expression no longer uses.
                        for (int j = 0; j < this._subscribedProperties.Length; j++)
                        {
                            ITagProperty p = this._subscribedProperties[j];
                            if (p != null)
                                p.Subscribe(this._ev, false, false);
                        }
                    }

                    this._subscribedProperties = l_newProps;

                    for (int j = 0; j < this._subscribedProperties.Length; j++)
                    {
                        ITagProperty p = this._subscribedProperties[j];
                        if (p != null)
                            p.Subscribe(this._ev, true, forceSendProperties);
                    }
                }

            }
            catch (System.Exception e)
            {
                // Invocation through reflection wraps failures, so the inner exception message,
                // when present, is added to the logged text in braces.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, Messages.RuntimeSource.System,
                    string.Format(ConfigSuite.Internationalization.StringTable.LogicalUnit_ErrorTagScubscription, (e.InnerException != null) ? " { " + e.InnerException.Message + " }" : string.Empty), e);
            }
        }

        /// <summary>
        /// Mirrors UpdateRegisteredEvents for screen tags. It uses _screenTags to decide whether
        /// any work is needed and the ScreenTag reference type for bare "val" code, and it keeps
        /// its own _subscribedScreenTags array. Failures are logged without the inner message.
        /// </summary>
        public override void UpdateRegisteredScreenTags(object[] lst, bool forceSendProperties)
        {
            if (this.Methods == null
                || !this.Methods.ContainsKey(this.RetrieveScreenTagsName)
                || this.Methods[this.RetrieveScreenTagsName] == null)
                return;

            if ((this._screenTags == null || this._screenTags.Count == 0)
                && (!this._code.Equals(DEFAULT_ITEM_EXPR_CODE) || this.m_eReferenceType != EnumLogicalExprItemReferenceType.ScreenTag))
                return;

            try
            {
                ITagProperty[] l_newProps = (ITagProperty[])this.Methods[this.RetrieveScreenTagsName].Invoke(this.CompiledObject, getRetrieveParameters(lst));
                if (l_newProps.Length == 0)
                {
                    return;
                }

                // As with event tags, the first call stores the result and marks it changed, so
                // the unsubscribe and subscribe passes both run over that array.
                bool l_changed = this._subscribedScreenTags == null;
                if (this._subscribedScreenTags == null)
                    this._subscribedScreenTags = l_newProps;

                if (!this._isSubscribed)
                    return;
                if (l_newProps == null)
                    return;

                if (!l_changed)
                {
                    for (int i = 0; i < l_newProps.Length; ++i)
                    {
                        if (this._subscribedScreenTags[i] == l_newProps[i])
                            continue;

                        l_changed = true;
                    }
                }

                if (l_changed)
                {
                    if (!this._code.Contains(DEFAULT_ITEM_EXPR_INDEX_POSITION))
                    {
                        for (int j = 0; j < this._subscribedScreenTags.Length; j++)
                        {
                            ITagProperty p = this._subscribedScreenTags[j];
                            if (p != null)
                                p.Subscribe(this._ev, false, false);
                        }
                    }

                    this._subscribedScreenTags = l_newProps;

                    for (int j = 0; j < this._subscribedScreenTags.Length; j++)
                    {
                        ITagProperty p = this._subscribedScreenTags[j];
                        if (p != null)
                            p.Subscribe(this._ev, true, forceSendProperties);
                    }
                }
            }
            catch (System.Exception e)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Critical, Messages.RuntimeSource.System,
                    ConfigSuite.Internationalization.StringTable.LogicalUnit_ErrorScreenTagScubscription, e);
            }
        }

        /// <summary>
        /// Returns event-tag properties followed by screen-tag properties for the index in lst[1].
        /// The arrays are appended only after both calls succeed, so any exception produces an
        /// empty array rather than a partial one. Null or missing retrieval methods are skipped.
        /// </summary>
        public ITagProperty[] GetTagProperties(object[] lst)
        {
            List<ITagProperty> l_props = new List<ITagProperty>();

            try
            {
                ITagProperty[] l_tagsResult = null;
                ITagProperty[] l_screenTagsResult = null;

                if (Methods != null)
                {
                    if (Methods.ContainsKey(RetrieveTagsName) && Methods[RetrieveTagsName] != null)
                        l_tagsResult = (ITagProperty[])Methods[RetrieveTagsName].Invoke(CompiledObject, getRetrieveParameters(lst));

                    if (Methods.ContainsKey(RetrieveScreenTagsName) && Methods[RetrieveScreenTagsName] != null)
                        l_screenTagsResult = (ITagProperty[])Methods[RetrieveScreenTagsName].Invoke(CompiledObject, getRetrieveParameters(lst));
                }

                if (l_tagsResult != null)
                    l_props.AddRange(l_tagsResult);
                if (l_screenTagsResult != null)
                    l_props.AddRange(l_screenTagsResult);
            }
            catch
            {
            }
            return l_props.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            // Returns early if already marked disposed. The signature is cleared only on an
            // explicit dispose, before the base class releases its own state.
            if (m_bDisposed) return;
            if (disposing)
            {
                this.m_sFunctionSignature = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the single argument for the generated retrieval methods: lst = {value, "4"} gives
        /// {"4"}, and the generated code parses that to index 4. Null or any length other than two
        /// gives {null}, which the generated code leaves at index 0.
        /// </summary>
        private object[] getRetrieveParameters(object[] lst)
        {
            object[] l_params = new object[1];
            if (lst == null)
                return l_params;
            if (lst.Length != 2)
                return l_params;
            l_params[0] = lst[1];
            return l_params;
        }

        private bool m_bDisposed = false;

        /// <summary>
        /// Returns early when already subscribed, so repeated calls do not repeat the base
        /// subscription.
        /// </summary>
        public override void Subscribe(Kernel.Engine.IEngine eng, object obj, int id, bool activate)
        {
            if (IsSubscribed == true) return;

            base.Subscribe(eng, obj, id, activate);
        }
    }
}
