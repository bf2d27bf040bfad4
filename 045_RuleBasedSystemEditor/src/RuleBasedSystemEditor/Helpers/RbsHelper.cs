/*
 * Static helpers for the rule-based system editor. They generate C# class source from fact columns
 * and runtime tags, open rule set documents to read descriptions, facts and flags, check fact
 * references in rule code, build assertion chips in WPF panels and keep assertion text files in
 * sync. Document access goes through one shared RBSEditor, held in a static field and created on
 * first use by the methods that need it. The tag generators feed each other: CreateClassTag calls
 * WriteMembers, which hands children to GetAllTags to flatten columns and records nested tag
 * managers that CreateClassTag then turns into further classes in the caller's dictionary. The
 * three assertion-file writers take one shared static lock, so within this process their appends
 * and rewrites never overlap, while a static flag keeps CheckNewTag from re-entering itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Controls;
using WPFHelpers.Controls;
using Kernel.Helpers;
using Editors;
using Kernel.Messages;
using Kernel.Tag;
using Kernel;
using Kernel.RuleBasedSystem;
using Kernel.Collections;
using ConfigSuite.Internationalization;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using Editors.Controls.Validation;
using WPFHelpers.Dialogs;
using WPFHelpers;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace RuleBasedSystemEditor.Helpers
{
    /// <summary>
    /// class RbsHelper.
    /// </summary>
    public abstract class RbsHelper
    {
        #region Attributes

        /// <summary>
        /// The _rbs document
        /// </summary>
        private static RBSEditor _rbsDocument;

        /// <summary>
        /// The _new tag is open
        /// </summary>
        private static bool _newTagIsOpen = false;

        /// <summary>
        /// The _tslock
        /// </summary>
        private static readonly object _tslock = new object();

        #endregion

        /// <summary>
        /// Creates the class.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="columns">The columns.</param>
        /// <returns></returns>
        public static string CreateClass(string className, List<ColumnInfo> columns)
        {
            // An empty or null className yields an empty string and leaves the columns list
            // untouched.
            var ret = "";

            if (!String.IsNullOrEmpty(className))
            {
                var tab = "\t";
                StringBuilder sbCode = new StringBuilder();
                // The generated class has no base type; the column properties, a parameterless
                // constructor and a ToString override follow, each member line indented by one
                // tab.
                sbCode.AppendLine("public class " + className);

                sbCode.AppendLine("{");

                List<ColumnInfo> colErrors = new List<ColumnInfo>();

                foreach (ColumnInfo col in columns)
                {
                    // A column whose type IsBasicType accepts keeps its type text as written; any
                    // other is mapped by GetRuntimeType, e.g. a column Speed of type "numeric"
                    // becomes "public decimal Speed { get; set; }". A null or empty result means
                    // the type is not known.
                    string type = col.IsBasicType() ? col.Type : GetRuntimeType(col.Type);
                    if (string.IsNullOrEmpty(type))
                    {
                        // Unresolved columns are logged as a warning and collected rather than
                        // removed on the spot, since removing from columns while the foreach walks
                        // it would throw.
                        colErrors.Add(col);
                        MessageData msg = new MessageData(String.Format(StringTable.Rbs_Facts_Parse_Type_Despised, col.Type), className, new RuleBasedSystemEditorReference());
                        Logger.Log(LogLevel.MessageSeverity.Warning, msg);
                        continue;
                    }
                    
                    sbCode.AppendLine(tab + "public " + type + " " + col.Name + " { get; set; }");
                }

                // The caller's list is changed: dropped columns are gone after the call, so the
                // ToString body below and any later use of the list only see columns that received
                // a property.
                foreach (ColumnInfo colError in colErrors)
                {
                    columns.Remove(colError);
                }

                sbCode.AppendLine("");
                sbCode.AppendLine(tab + "public " + className + "()");
                sbCode.AppendLine(tab + "{");
                sbCode.AppendLine(tab + "}");

                // The generated ToString serializes every property into a JObject, so code
                // compiled from this text needs the Newtonsoft.Json types in scope; for the column
                // Speed it emits json.Add("Speed", Speed);.
                sbCode.AppendLine(tab + "public override string ToString()");
                sbCode.AppendLine(tab + "{");
                sbCode.AppendLine(tab + "	JObject json = new JObject();");

                foreach (var col in columns)
                {
                    sbCode.AppendLine(tab + "	json.Add(\"" + col.Name + "\", " + col.Name + ");");
                }

                // Formatting.None makes the generated ToString return single-line JSON text.
                sbCode.AppendLine(tab + "	return json.ToString(Newtonsoft.Json.Formatting.None);");
                sbCode.AppendLine(tab + "}");
                sbCode.AppendLine("}");

                ret = sbCode.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Creates the class tag.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="tagName">Name of the tag.</param>
        /// <param name="columnsInfo">The columns information.</param>
        /// <param name="dicDataType">Type of the dic data.</param>
        /// <returns></returns>
        public static string CreateClassTag(string className, string tagName, List<ColumnInfo> columnsInfo, Dictionary<string, string> dicDataType = null)
        {
            // Both names must be non-empty and the name must resolve to a runtime tag that
            // TagManager does not report as a dummy; otherwise an empty string is returned and
            // columnsInfo is not touched.
            if (!String.IsNullOrEmpty(tagName) && !String.IsNullOrEmpty(className))
            {
                var tag = TagManager.GetRuntimeTagFromTagName(tagName);
                if (!TagManager.IsDummyTag(tag))
                {
                    return CreateClassTag(className, tag, columnsInfo, dicDataType);
                }
            }
            return "";
        }

        /// <summary>
        /// Creates the class tag.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="columnsInfo">The columns information.</param>
        /// <param name="dicDataType">Type of the dic data.</param>
        /// <returns></returns>
        public static string CreateClassTag(string className, ITypeString tag, List<ColumnInfo> columnsInfo, Dictionary<string, string> dicDataType)
        {
            var ret = "";

            // The result depends on the runtime kind of tag: a single tag, a vector handled
            // through its sample element, or a tag manager; any other kind, or an empty className,
            // returns an empty string.
            if (!String.IsNullOrEmpty(className))
            {
                if (tag is ITag _tag)
                {
                    var tab = "\t";
                    StringBuilder sbCode = new StringBuilder();
                    // A single tag's class derives from a type named Tag followed by the tag's
                    // StringType, and has only an empty constructor of its own.
                    sbCode.AppendLine(tab + "public class " + className + " : Tag" + tag.StringType);

                    sbCode.AppendLine(tab + "{");
                    sbCode.AppendLine(tab + "	public " + className + "()");
                    sbCode.AppendLine(tab + "	{");
                    sbCode.AppendLine(tab + "	}");
                    sbCode.AppendLine(tab + "}");

                    ret = sbCode.ToString();

                    // columnsInfo must not be null here, because columns are appended to it: Name,
                    // Value, Quality and Timestamp, with Value left out when GetRuntimeType cannot
                    // map the tag's StringType.
                    columnsInfo.Add(new ColumnInfo("Name", "string"));
                    string type = GetRuntimeType(_tag.StringType);
                    if (!string.IsNullOrEmpty(type))
                    {
                        columnsInfo.Add(new ColumnInfo("Value", type));
                    }
                    columnsInfo.Add(new ColumnInfo("Quality", "int"));
                    columnsInfo.Add(new ColumnInfo("Timestamp", "DateTime"));
                }
                else if (tag is AbstractVector vector)
                {
                    // A vector is described by its sample element, so a vector of tags yields the
                    // same class text and columns as one of its items.
                    ret = CreateClassTag(className, vector.getSample(), columnsInfo, dicDataType);
                }
                else if (tag is TagManager manager)
                {
                    List<string> tagManagers = new List<string>();
                    var tab = "\t";
                    StringBuilder sbCode = new StringBuilder();

                    // Backslashes in the manager type become underscores so it forms a valid class
                    // name, e.g. Motors\Pump gives Motors_Pump; the same form serves as the
                    // dicDataType key.
                    string _name = manager.StringType.Replace("\\", "_");
                    sbCode.AppendLine(tab + "public class " + className + " : " + _name);
                    sbCode.AppendLine(tab + "{");
                    sbCode.AppendLine(tab + "	public " + className + "()");
                    sbCode.AppendLine(tab + "	{");
                    sbCode.AppendLine(tab + "	}");
                    sbCode.AppendLine(tab + "}");

                    // The manager's base class is generated only once per dictionary; when its key
                    // already exists, or dicDataType is null, no members are written and
                    // columnsInfo gets nothing from this manager.
                    if (dicDataType != null && !dicDataType.ContainsKey(_name))
                    {
                        StringBuilder sbClass = new StringBuilder();
                        sbClass.AppendLine(tab + "public class " + _name);
                        sbClass.AppendLine(tab + "{");

                        // Each child becomes one property line; WriteMembers also adds flattened
                        // leaf columns to columnsInfo and records child managers in tagManagers.
                        foreach (var t in manager.Tags)
                        {
                            WriteMembers(sbClass, columnsInfo, t, tab, dicDataType, tagManagers);
                        }

                        sbClass.AppendLine(tab + "	public " + _name + "()");
                        sbClass.AppendLine(tab + "	{");
                        sbClass.AppendLine(tab + "	}");
                        sbClass.AppendLine(tab + "}");
                        dicDataType.Add(_name, sbClass.ToString());
                    }

                    // tagManagers is filled only by the WriteMembers calls above, so this block
                    // runs only when dicDataType was given and the top-level class was new.
                    if (tagManagers.Count > 0)
                    {
                        // This loop walks tagManagers by index because WriteMembers can add to
                        // the same list, so managers nested deeper are handled as they are found.
                        for (int k = 0; k < tagManagers.Count; k++)
                        {
                            // WriteMembers adds each type name once, so the list grows only to the
                            // number of distinct manager types and the loop ends even when
                            // managers refer to one another.
                            var tagName = tagManagers[k];
                            var t = TagManager.GetManager(tagName, true);
                            // These class names replace backslashes with underscores, matching
                            // the member types in WriteMembers and the top-level class key above.
                            var _tagName = tagName.Replace("\\", "_");

                            // Types that GetManager cannot find, or whose class is already in
                            // dicDataType, are skipped; nested classes get member properties only,
                            // without the derived wrapper the top level receives.
                            if (t != null && !dicDataType.ContainsKey(_tagName))
                            {
                                StringBuilder sbClass = new StringBuilder();
                                sbClass.AppendLine(tab + "public class " + _tagName);
                                sbClass.AppendLine(tab + "{");

                                foreach (var item in t.Tags)
                                {
                                    // Nested classes pass null for columnsInfo, so their leaf tags
                                    // add no columns; only properties and further tagManagers
                                    // entries come out of this call.
                                    WriteMembers(sbClass, null, item, tab, dicDataType, tagManagers);
                                }

                                sbClass.AppendLine(tab + "	public " + _tagName + "()");
                                sbClass.AppendLine(tab + "	{");
                                sbClass.AppendLine(tab + "	}");
                                sbClass.AppendLine(tab + "}");
                                dicDataType.Add(_tagName, sbClass.ToString());
                            }
                        }
                    }

                    // The returned text holds only the derived class; the base classes for the
                    // managers stay in dicDataType for the caller to emit.
                    ret = sbCode.ToString();
                }

            }

            return ret;
        }

        /// <summary>
        /// Writes one property line for a child of a tag manager into the StringBuilder passed as
        /// _sbCode, with tabulador as the indent prefix, and passes the child to GetAllTags for
        /// column flattening. Vectors are unwrapped to their sample element first, and an item of
        /// any other kind writes nothing.
        /// </summary>
        private static void WriteMembers(object _sbCode, List<ColumnInfo> columnsInfo, object item, object tabulador, Dictionary<string, string> dicDataType, List<string> tagManagers)
        {
            if (item is ITag)
            {
                string _atomicName = ((ITypeString)item).AtomicName;
                // Array indexes are cut from the property name, e.g. Level[3] becomes Level,
                // because brackets cannot appear in a C# identifier.
                if (_atomicName.Contains('['))
                {
                    _atomicName = _atomicName.Substring(0, _atomicName.IndexOf('['));
                }
                ((StringBuilder)_sbCode).AppendLine(tabulador + "	public Tag" + ((ITypeString)item).StringType + " " + _atomicName + " { get; set; }");
                GetAllTags(columnsInfo, (ITag)item);
            }
            else if (item is TagManager)
            {
                // Child manager types are recorded once each so CreateClassTag can generate their
                // classes after the current one; a null tagManagers list skips the recording but
                // still writes the property.
                if (tagManagers != null && !tagManagers.Contains(((AbstractTypeString)item).StringType))
                {
                    tagManagers.Add(((AbstractTypeString)item).StringType);
                }

                ((StringBuilder)_sbCode).AppendLine(tabulador + "	public " + ((AbstractTypeString)item).StringType.Replace("\\", "_") + " " + ((AbstractTypeString)item).AtomicName + " { get; set; }");
                GetAllTags(columnsInfo, (TagManager)item);
            }
            else if (item is AbstractVector vector)
            {
                WriteMembers(_sbCode, columnsInfo, vector.getSample(), tabulador, dicDataType, tagManagers);
            }
        }

        /// <summary>
        /// Flattens a tag, or a manager's whole subtree, into ColumnInfo entries whose names are
        /// dotted paths. pre carries the path of the enclosing managers and each ITag leaf adds one
        /// column typed by its StringType; a null columnsInfo walks the tree without recording
        /// anything.
        /// </summary>
        private static void GetAllTags(List<ColumnInfo> columnsInfo, object tag, object pre = null)
        {
            if (tag is ITag)
            {
                var nombre = pre + ((ITypeString)tag).AtomicName;
                // Every bracketed part is removed, e.g. pre "Line1." with atomic name Flow[0]
                // gives the column Line1.Flow; an opening bracket with no closing one ends the
                // loop and stays in the name.
                var i = nombre.IndexOf('[');
                while (i >= 0)
                {
                    var j = nombre.IndexOf(']', i);
                    if (j < 0) break;
                    nombre = nombre.Substring(0, i) + nombre.Substring(j + 1);
                    i = nombre.IndexOf('[', i);
                }
                if (columnsInfo != null)
                {
                    columnsInfo.Add(new ColumnInfo(nombre, ((ITypeString)tag).StringType));
                }
            }
            else if (tag is TagManager)
            {
                // Concatenating onto a null pre yields just the manager name, so a child manager
                // Sub holding a tag Temp produces the column Sub.Temp.
                pre = pre + ((AbstractTypeString)tag).AtomicName + ".";
                foreach (var item in ((TagManager)tag).Tags)
                {
                    GetAllTags(columnsInfo, item, pre);
                }
            }
        }

        /// <summary>
        /// Gets the type of the runtime.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static string GetRuntimeType(object type)
        {
            // Maps a SQL or .NET type name to a C# type keyword; lowercasing makes the match
            // case-insensitive, so NVARCHAR and System.String both give string. Null, empty or
            // unlisted names return null, which callers treat as unresolved.
            string resultado = null;
            if (string.IsNullOrEmpty((string)type))
            {
                return resultado;
            }

            switch (((string)type).ToLower())
            {
                case "tinyint":
                case "integer":
                case "serial":
                case "system.int32":
                    resultado = "int";
                    break;
                case "smallint":
                case "smallserial":
                    resultado = "short";
                    break;
                case "bigint":
                    resultado = "long";
                    break;
                case "bit":
                case "boolean":
                    resultado = "bool";
                    break;
                case "numeric":
                case "decimal":
                case "dec":
                case "number":
                case "money":
                case "smallmoney":
                    resultado = "decimal";
                    break;
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                case "timestamp":
                case "timestamp with time zone":
                    resultado = "DateTime";
                    break;
                case "datetimeoffset":
                    resultado = "DateTimeOffset";
                    break;
                case "varchar":
                case "nvarchar":
                case "char":
                case "nchar":
                case "vchar":
                case "national char":
                case "national character":
                case "char varying":
                case "character varying":
                case "nchar varying":
                case "national char varying":
                case "national character varying":
                case "text":
                case "ntext":
                case "json":
                case "jsonb":
                case "xml":
                case "string":
                case "system.string":
                case "varchar2":
                case "nvarchar2":
                    resultado = "string";
                    break;
                case "float":
                case "real":
                case "long":
                    resultado = "float";
                    break;
                case "uuid":
                case "uniqueidentifier":
                    resultado = "Guid";
                    break;
                case "double precision":
                    resultado = "double";
                    break;
            }

            return resultado;
        }

        /// <summary>
        /// Gets the rule descrition.
        /// </summary>
        /// <param name="ruleName">Name of the rule.</param>
        /// <param name="ruleSetPath">The rule set path.</param>
        /// <returns></returns>
        public static string GetRuleDescrition(string ruleName, string ruleSetPath)
        {
            // A missing rule name or rule set path gives an empty description rather than an
            // error.
            if (string.IsNullOrEmpty(ruleName))
            {
                return "";
            }

            if (string.IsNullOrEmpty(ruleSetPath))
            {
                return "";
            }

            // The shared editor is created on first need and then reused by every later call in
            // the process.
            if (_rbsDocument == null)
            {
                _rbsDocument = new RBSEditor();
            }

            // The file is the rule name plus a dot and the editor's extension inside ruleSetPath,
            // e.g. folder Rules\Alarms and rule High give Rules\Alarms\High followed by that
            // extension.
            var path = System.IO.Path.Combine(ruleSetPath, ruleName + "." + _rbsDocument.Extention);
            var doc = _rbsDocument.CreateDocument(path) as RBSDocument;
            if (doc != null)
            {
                // A document that opens but carries no rules configuration also yields an empty
                // string.
                if (doc.RulesConfig == null)
                {
                    return "";
                }

                return doc.RulesConfig.Description;
            }

            return "";
        }

        /// <summary>
        /// Determines whether [is basic rule] [the specified path].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if [is basic rule] [the specified path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBasicRule(string path)
        {
            // A basic rule is one whose rule set is not marked advanced; an empty path or a
            // document that does not open as an RBSDocument counts as not basic.
            if (_rbsDocument == null)
            {
                _rbsDocument = new RBSEditor();
            }

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // The rule set name is the folder holding the rule, e.g. ...\Alarms\High gives Alarms,
            // and the .rbs file is looked up as Alarms\Alarms.rbs under Paths.RuleBasedSystemPath
            // whatever folder path itself lies in.
            var ruleSetName = Path.GetFileName(Path.GetDirectoryName(path));
            var _DocPath = Path.Combine(Path.Combine(Paths.RuleBasedSystemPath, ruleSetName), ruleSetName + ".rbs");

            var doc = _rbsDocument.CreateDocument(_DocPath) as RBSDocument;
            if (doc != null)
            {
                return !doc.IsAdvancedRuleSet;
            }

            return false;
        }

        /// <summary>
        /// Fills the automatic complete facts.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="assertions">The assertions.</param>
        /// <returns></returns>
        public static Dictionary<string, IFact> FillAutoCompleteFacts(string path, List<AssertionConditionalExpression> assertions = null)
        {
            // There are two sources: without assertions the facts files are read from disk, and
            // with assertions only their Variable entries are used and no file is read.
            var ret = new Dictionary<string, IFact>();

            if (assertions == null)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    // GetDirectoryName returns the folder without a trailing separator, so a
                    // backslash is appended; the comparison below only matches when
                    // Paths.RuleBasedSystemPath is written with one too.
                    var filePath = Path.GetDirectoryName(path) + "\\";

                    if (filePath != Paths.RuleBasedSystemPath)
                    {
                        // Global facts are loaded first, and since FillFromFacts keeps the first
                        // fact per name, a folder fact sharing a name with a global one is
                        // ignored.
                        FillFromFacts(ret, Paths.RuleBasedSystemPath);
                    }

                    // For a rule that sits directly in the root folder this is the only load.
                    FillFromFacts(ret, filePath);
                }
            }
            else
            {
                foreach (var assertInList in assertions)
                {
                    foreach (var assertion in assertInList.AssertionConditionals)
                    {
                        // Each Variable assertion becomes an AssertionAutoComplete keyed by its
                        // value; a value repeated within or across assertions is added once.
                        if (assertion.Type == "Variable")
                        {
                            var autoComplete = new AssertionAutoComplete();
                            autoComplete.Tag = assertion.Value;
                            if (!ret.ContainsKey(assertion.Value))
                            {
                                ret.Add(assertion.Value, autoComplete);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills from facts.
        /// </summary>
        /// <param name="ret">The ret.</param>
        /// <param name="filePath">The file path.</param>
        private static void FillFromFacts(Dictionary<string, IFact> ret, object filePath)
        {
            if (_rbsDocument == null)
            {
                _rbsDocument = new RBSEditor();
            }

            // Only enabled facts are added and a name already in ret keeps its earlier entry; a
            // null ret, a missing fact document or a missing configuration adds nothing.
            if (ret != null)
            {
                var facts = _rbsDocument.GetFactDocument((string)filePath);

                if (facts != null)
                {
                    if (facts.FactsConfig != null)
                    {
                        if (facts.FactsConfig.Facts != null)
                        {
                            foreach (var fact in facts.FactsConfig.Facts)
                            {
                                if (fact.Enabled && !ret.ContainsKey(fact.Name))
                                {
                                    ret.Add(fact.Name, fact);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the rule set document.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static RBSDocument GetRuleSetDocument(string path)
        {
            // Unlike IsBasicRule, the rule set file is taken from the rule's own folder, e.g.
            // ...\Alarms\High gives ...\Alarms\Alarms.rbs. An empty path, or a file that does not
            // open as an RBSDocument, returns null.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (_rbsDocument == null)
            {
                _rbsDocument = new RBSEditor();
            }

            var filePath = Path.GetDirectoryName(path);
            var ruleSetName = Path.GetFileName(filePath);
            var doc = _rbsDocument.CreateDocument(Path.Combine(filePath, ruleSetName + ".rbs")) as RBSDocument;
            if (doc != null)
            {
                return doc;
            }

            return null;
        }

        /// <summary>
        /// Checks the new tag.
        /// </summary>
        /// <param name="ptb">The PTB.</param>
        public static void CheckNewTag(PhiTextBox ptb)
        {
            if (ptb != null)
            {
                // The flag blocks re-entry: a nested call made while a validation is still running
                // returns at once without validating.
                if (!_newTagIsOpen)
                {
                    _newTagIsOpen = true;

                    // Only text that holds an @ is passed on for validation.
                    if (ptb.Valor.Contains('@'))
                    {
                        CheckNewTag(ptb.Valor);
                    }

                    _newTagIsOpen = false;
                }
            }
        }

        /// <summary>
        /// Checks the new tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public static void CheckNewTag(string tag)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                // The text is handed to TagsValidationRules.ValidateScript; null or empty text is
                // ignored.
                TagsValidationRules validationRules = new TagsValidationRules();
                validationRules.ValidateScript(tag);
            }
        }

        /// <summary>
        /// Validates the specified code.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public static string Validate(string code)
        {
            // Code without a # cannot reference a fact, so the empty string that means no error
            // comes back at once; code must not be null.
            if (!code.Contains('#')) return "";

            // Each match of the screen tag pattern is cut out of code and checked on its own, and
            // the first error message found ends the scan.
            var enumerator = Kernel.Helpers.RegularExpressions.ValidScreenTagSintax.Matches(code).GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    var match = (Match)enumerator.Current;

                    var ini = code.Substring(match.Index);
                    // The reference runs from the match start up to the first space, closing
                    // parenthesis, semicolon, =, !, < or >, e.g. "#Pump.Speed > 10" gives
                    // "#Pump.Speed".
                    if (ini.IndexOfAny(new char[] { ' ', ')', ';', '=', '!', '<', '>' }) > -1)
                    {
                        ini = ini.Substring(0, ini.IndexOfAny(new char[] { ' ', ')', ';', '=', '!', '<', '>' }));
                    }

                    // A # is restored when the cut text lacks one, so the second Validate always
                    // sees the # form; trailing semicolons are dropped so they never count as part
                    // of a name.
                    if (!ini.StartsWith('#' + ""))
                    {
                        ini = "#" + ini;
                    }

                    while (ini.EndsWith(";"))
                    {
                        ini = ini.Remove(ini.Length - 1, 1);
                    }

                    // References are checked against the facts currently held in
                    // AutoCompleteHelper.AutoCompleteFacts.
                    var aux = Validate(AutoCompleteHelper.AutoCompleteFacts, ini);
                    if (!string.IsNullOrEmpty(aux))
                    {
                        return aux;
                    }
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
            return "";
        }

        /// <summary>
        /// Validates the specified code.
        /// </summary>
        /// <param name="_facts">The facts.</param>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public static string Validate(Dictionary<string, IFact> _facts, string code)
        {
            // Returns the empty string when every screen tag in code names a known fact and uses
            // it correctly, otherwise a formatted message for the first problem. Facts are looked
            // up by the name without its leading #.
            var en = new ScreenTagEnumerator(code, "", true);
            while (en.MoveNext())
            {
                var st = en.Current.ScreenTag;
                if (st.StartsWith('#'))
                {
                    st = st.Substring(1);
                }
                if (_facts.TryGetValue(st, out var aux))
                {
                    // A reference with members, such as Pump.Value, is checked against the fact's
                    // columns.
                    if (en.Current.ListParams.Count > 0)
                    {
                        if (aux.Type == "Tag")
                        {
                            var orinalcall = en.Current.OriginalCall;
                            if (orinalcall.StartsWith('#'))
                            {
                                orinalcall = orinalcall.Substring(1);
                            }
                            // For tag facts the whole call is compared with the fact name plus
                            // each column name, ignoring case; with columns Name, Value, Quality
                            // and Timestamp, Pump.value passes and Pump.Level fails.
                            if (aux.ColumnInfos.FirstOrDefault(c => (st + "." + c.Name).ToUpper() == orinalcall.ToUpper()) == null)
                            {
                                return String.Format(StringTable.RBS_Rule_Error_Fact_WrongMember, orinalcall, st);
                            }
                        }
                        else
                        {
                            // For other facts each member segment must name one of the columns,
                            // ignoring case; the message shows the offending member and the code
                            // without its #.
                            foreach (var sp in en.Current.ListParams)
                            {
                                if (sp is ScreenTagItem.ScreenTagMember member)
                                {
                                    if (aux.ColumnInfos.FirstOrDefault(c => c.Name.ToUpper() == member.MemberName.ToUpper()) == null)
                                    {
                                        var _c = code;
                                        if (_c.StartsWith('#'))
                                        {
                                            _c = _c.Substring(1);
                                        }
                                        return String.Format(StringTable.RBS_Rule_Error_Fact_WrongMember, member.MemberName, _c);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A reference without members is accepted for tag facts, while any other
                        // fact that has columns must be used with one of them.
                        var isTag = false;
                        if (aux.Type == "Tag")
                        {
                            var orinalcall = en.Current.OriginalCall;
                            if (orinalcall.StartsWith('#'))
                            {
                                orinalcall = orinalcall.Substring(1);
                            }
                            var tag = TagManager.GetRuntimeTagFromTagName(orinalcall);
                            if (!(tag is ITag _tag) || TagManager.IsDummyTag(_tag))
                            {
                                if (tag is AbstractVector _vector)
                                {
                                    if (_vector.getSample() is ITag _sample)
                                    {
                                        TagManager.IsDummyTag(_sample);
                                    }
                                }
                            }

                            // Marking the fact as a tag exempts it from the missing-member check
                            // below.
                            isTag = true;
                        }

                        if ((aux.ColumnInfos != null) && (aux.ColumnInfos.Count > 0) && !isTag)
                        {
                            return (String.Format(StringTable.RBS_Rule_Error_Fact_MissingMember, st));
                        }
                    }
                }
                else
                {
                    // An unknown name stops the check with a not-exist message.
                    return String.Format(StringTable.RBS_Rule_Error_Fact_NotExist, st);
                }
            }
            return "";
        }

        /// <summary>
        /// Inserts the assertion.
        /// </summary>
        /// <param name="assertionConditional">The assertion conditional.</param>
        /// <param name="panel">The panel.</param>
        /// <param name="editHandler">The edit handler.</param>
        /// <param name="deleteHandler">The delete handler.</param>
        public static void InsertAssertion(AssertionConditional assertionConditional, Panel panel, System.Windows.Input.MouseButtonEventHandler editHandler = null, System.Windows.Input.MouseButtonEventHandler deleteHandler = null)
        {
            // Each assertion is drawn as a fixed 85 by 40 grid holding a coloured rectangle, its
            // value text with a tooltip and, when a delete handler is given, an X marker.
            var b = new Grid();
            b.Width = 85;
            b.Height = 40;
            b.HorizontalAlignment = HorizontalAlignment.Left;
            b.Margin = new Thickness(5);

            // A + separator goes before every chip but the first, so the panel reads as a sum of
            // terms; it is added before the grid, so the grid is always the panel's last child
            // afterwards.
            if (panel.Children.Count > 0)
            {
                var tb = new System.Windows.Controls.TextBlock()
                {
                    Text = "+",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = System.Windows.Media.Brushes.Black,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 5, 0)
                };
                panel.Children.Add(tb);
            }

            var r = new System.Windows.Shapes.Rectangle();
            // Text assertions are light blue and assertions of every other type moccasin.
            r.Fill = (assertionConditional.Type == "Text" ? System.Windows.Media.Brushes.LightBlue : System.Windows.Media.Brushes.Moccasin);
            b.Children.Add(r);

            var tb2 = new TextBlock()
            {
                Margin = new Thickness(5, 2, 5, 2),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = assertionConditional.Value,
                ToolTip = assertionConditional.Value,                 
            };
            b.Children.Add(tb2);

            if (editHandler != null)
            {
                // The edit handler fires on a press anywhere on the grid; because MouseDown
                // bubbles in WPF, a press on the X also reaches it unless the delete handler marks
                // the event handled.
                b.MouseDown += editHandler;
            }

            if (deleteHandler != null)
            {
                var ticket = new TextBlock()
                {
                    Text = "X",
                    FontWeight = System.Windows.FontWeights.Bold,
                    Foreground = System.Windows.Media.Brushes.Red,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top
                };
                b.Children.Add(ticket);
                ticket.MouseDown += deleteHandler;
            }
            // The assertion is stored in the grid's Tag so CanInsertAssertion can read back the
            // model behind the last chip.
            b.Tag = assertionConditional;

            panel.Children.Add(b);
        }

        /// <summary>
        /// Determines whether this instance [can insert assertion] the specified panel.
        /// </summary>
        /// <param name="panel">The panel.</param>
        /// <param name="isVariable">if set to <c>true</c> [is variable].</param>
        /// <returns>
        ///   <c>true</c> if this instance [can insert assertion] the specified panel; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanInsertAssertion(Panel panel, bool isVariable)
        {
            // A null panel refuses the insert.
            if (panel == null)
            {
                return false;
            }

            if (panel.Children.Count > 0)
            {
                // Only the last child is inspected; since InsertAssertion adds the grid after any
                // + separator, it is the most recent assertion, and two Variable assertions in a
                // row are refused with an error box.
                var ticket = panel.Children[panel.Children.Count - 1] as Grid;
                if (ticket != null)
                {
                    var item = ticket.Tag as AssertionConditional;
                    if (item != null)
                    {
                        if ((item.Type == "Variable") && (isVariable))
                        {
                            CustomMessageBox.Show(StringTable.Rbs_Assertion_Error_TwoVariables, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Inserts in assertion file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="assertion">The assertion.</param>
        public static void InsertInAssertionFile(string path, string assertion)
        {
            InsertInAssertionFile(path, new List<String> { assertion });
        }

        /// <summary>
        /// Inserts in assertion file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="assertions">The assertions.</param>
        public static void InsertInAssertionFile(string path, List<string> assertions)
        {
            // A null or empty path, or a null or empty list, does nothing.
            if (string.IsNullOrEmpty(path) || assertions == null || assertions.Count == 0)
            {
                return;
            }

            // Limpiar y eliminar duplicados de las assertions
            assertions = assertions.Distinct().Where(a => !string.IsNullOrEmpty(a)).ToList();

            // The lock keeps this append from running at the same time as the rewrite methods in
            // this process; it has no effect on other processes.
            lock (_tslock)
            {
                try
                {
                    // Leer líneas existentes de forma eficiente
                    var existingLines = File.Exists(path) ? new HashSet<string>(File.ReadLines(path).Select(line => line.Trim())) : new HashSet<string>();
                    
                    // Usar using para asegurar liberación de recursos
                    using (var output = new StreamWriter(path, true))
                    {
                        // Existing lines are compared after trimming and new assertions as passed,
                        // so only assertions not already present are appended; a missing file is
                        // created by the append-mode StreamWriter.
                        foreach (var assertion in assertions)
                        {
                            if (!existingLines.Contains(assertion))
                            {
                                output.WriteLine(assertion);
                                // Every line actually written is logged at debug level together
                                // with the file path.
                                string msg = string.Format(StringTable.Rbs_InsertAssertion_Debug, assertion, path);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.RuleSets, msg);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Registrar la excepción pero mantener la robustez
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.RuleSets, ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the assertion in file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="assertion">The assertion.</param>
        public static void DeleteAssertionInFile(string filePath, string assertion)
        {
            DeleteAssertionInFile(filePath, new List<String> { assertion });
        }

        /// <summary>
        /// Deletes the assertion in file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="assertions">The assertions.</param>
        public static void DeleteAssertionInFile(string filePath, List<string> assertions)
        {
            // Lines are removed only when they equal an assertion exactly, with no trimming,
            // unlike the trimmed comparison used when appending.
            if (string.IsNullOrEmpty(filePath) || assertions == null || assertions.Count == 0)
            {
                return;
            }

            var assertionsToDelete = new HashSet<string>(assertions);
            // Up to five attempts are made, 100 ms apart, when an IOException occurs, such as the
            // file being locked; a missing file raises FileNotFoundException, an IOException, so
            // it uses up all five attempts and then returns.
            int retryCount = 5;
            int attempt = 0;
            bool success = false;

            lock (_tslock)
            {
                while (attempt < retryCount && !success)
                {
                    try
                    {
                        // Kept lines go to a fresh temporary file, so the original is replaced
                        // only after it has been read to the end.
                        string tempFile = Path.GetTempFileName();

                        // FileShare.ReadWrite lets the file be opened for reading even while
                        // another handle holds it for writing.
                        using (StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        using (StreamWriter writer = new StreamWriter(new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None)))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                if (!assertionsToDelete.Contains(line))
                                {
                                    writer.WriteLine(line);
                                }
                            }
                        }

                        // The temporary file is copied over the original with overwrite and then
                        // deleted.
                        File.Copy(tempFile, filePath, true);
                        File.Delete(tempFile);

                        success = true; // Todo OK
                    }
                    catch (IOException)
                    {
                        attempt++;
                        Thread.Sleep(100); // Esperar antes de reintentar
                    }
                    catch (Exception)
                    {
                        // Cualquier otro error que no sea de E/S, lo más apropiado es salir
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the assertion with filter.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="filter">The filter.</param>
        public static void DeleteAssertionWithFilter(string filePath, string filter)
        {
            // A null filter or an empty path does nothing; an empty filter matches every line,
            // since any string contains the empty string, and so empties the file.
            if (filter == null)
                return;

            if (string.IsNullOrEmpty(filePath))
                return;

            // One temporary file is made per call and reused by each retry, since FileMode.Create
            // truncates it again on every attempt.
            string tempFile = Path.GetTempFileName();

            lock (_tslock)
            {
                int retryCount = 5;     // Número máximo de reintentos
                int attempt = 0;         // Contador de reintentos
                bool success = false;    // Save OK?

                while (attempt < retryCount && !success)
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        using (StreamWriter writer = new StreamWriter(new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None)))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Lines are matched by substring after trimming, e.g. filter Pump
                                // removes both Pump=1 and Pump2=0, and each removed line is logged
                                // at debug level.
                                if (line.Trim().Contains(filter))
                                {
                                    string msg = string.Format(StringTable.Rbs_DeleteAssertion_Debug, line, filePath);
                                    RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.RuleSets, msg);
                                    continue;
                                }
                                writer.WriteLine(line);
                            }
                        }

                        // Retry and error handling follow DeleteAssertionInFile: five attempts on
                        // IOException, a silent return on any other exception.
                        File.Copy(tempFile, filePath, true);
                        File.Delete(tempFile);

                        success = true; // Todo OK
                    }
                    catch (IOException)
                    {
                        attempt++;
                        Thread.Sleep(100); // Esperar antes de reintentar
                    }
                    catch (Exception)
                    {
                        // Cualquier otro error que no sea de E/S, lo más apropiado es salir
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the assertions.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public static List<string> GetAssertions(string filePath)
        {
            // An empty path gives null, while a read failure, including a missing file, is
            // swallowed and returns the lines read so far, possibly none.
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            var ret = new List<string>();

            try
            {
                using (var reader = new StreamReader(filePath))
                {
                    var line = "";

                    while ((line = reader.ReadLine()) != null)
                    {
                        // Lines are trimmed, matching the form InsertInAssertionFile uses when
                        // comparing against existing lines.
                        ret.Add(line.Trim());
                    }
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Determines whether this instance [can change rule node] the specified container.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="rbsEditor">The RBS editor.</param>
        /// <param name="path">The path.</param>
        /// <param name="newName">The new name.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can change rule node] the specified container; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanChangeRuleNode(IViewContainer container, RBSEditor rbsEditor, string path, string newName)
        {
            //solo funciona para renombrar o eliminar un nodo
            if (container == null || rbsEditor == null || string.IsNullOrEmpty(path))
            {
                // A null newName means the rule at path is being deleted and a non-null one that
                // it is renamed to newName; missing arguments refuse the change.
                return false;
            }

            var ruleName = Paths.GetNameFromPath(path);
            //busco en todas las reglas cuales hacen referencia a esa
            var aux = Path.GetDirectoryName(path);
            // Without the folder no other rule can reference this one, so the change is allowed.
            if (!Directory.Exists(aux)) return true;
            // The other rule documents in the same folder, those with the editor's extension, are
            // scanned for flowchart entries naming the rule.
            var allRules = Directory.GetFiles(aux, "*" + rbsEditor.Extention);
            RBSDocument rules;
            RBSDocument viewRules;
            Editors.IView view;
            RBSView rbsView;
            RuleBasedSystemEditor.Properties.FlowchartRule flowchartRule;
            bool isDirty;
            for (int i = 0; i < allRules.Length; i++)
            {
                var _path = allRules[i];
                if (string.IsNullOrEmpty(_path) || _path == path)
                {
                    continue;
                }
                rules = rbsEditor.CreateDocument(_path) as RBSDocument;

                if (rules == null) continue;
                // Documents not in Edition status or without a configuration are left alone.
                if (rules.Status != StatusInEdition.Edition) continue;
                if (rules.RulesConfig == null) continue;

                isDirty = false;
                // When a referencing document is open, its in-memory copy is updated as well, so
                // the view matches the file saved below.
                view = container.IsViewOpened(_path);
                if (view != null && view.Document != null)
                {
                    viewRules = view.Document as RBSDocument;
                    if (viewRules != null && viewRules.RulesConfig != null && viewRules.RulesConfig.FlowchartRules != null)
                    {
                        flowchartRule = viewRules.RulesConfig.FlowchartRules.FirstOrDefault(r => r.RuleName == ruleName);
                        if (flowchartRule != null)
                        {
                            //si hay cambios sin salvar en el documento, sal
                            if (view.Document.IsDirty)
                            {
                                // Unsaved edits in an open document block the whole operation with
                                // a rename or delete message; documents handled earlier in the
                                // loop keep the changes already saved to them.
                                CustomMessageBox.Show(newName != null ? StringTable.Rbs_Rule_Rename_IsDirty : StringTable.Rbs_Rule_Delete_IsDirty, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }

                            if (newName != null)
                            {
                                flowchartRule.RuleName = newName;
                            }
                            else
                            {
                                viewRules.RulesConfig.FlowchartRules.Remove(flowchartRule);
                            }
                            // The open document is marked clean after this edit; the file itself
                            // is written by the Save below when the loaded document references the
                            // rule.
                            viewRules.IsDirty = false;
                        }
                    }
                }

                // ToList copies the entries so removing one does not break the enumeration; every
                // entry with the old name is renamed or removed.
                foreach (var rule in rules.RulesConfig.FlowchartRules.ToList())
                {
                    if (rule.RuleName == ruleName)
                    {
                        if (newName != null)
                        {
                            rule.RuleName = newName;
                        }
                        else
                        {
                            rules.RulesConfig.FlowchartRules.Remove(rule);
                        }
                        isDirty = true;
                    }
                }

                if (isDirty)
                {
                    // The file is saved only when at least one entry changed.
                    rules.Save();
                }

                // An open RBSView gets the same rename or delete applied to its blocks, and
                // reloads them when the file was saved.
                rbsView = (view as DockableWindows.RBSDock)?.Container as RBSView;
                if (rbsView != null)
                {
                    if (newName != null)
                    {
                        rbsView.RenameFlowchartRule(ruleName, newName);
                    }
                    else
                    {
                        rbsView.DeleteFlowchartRule(ruleName);
                    }

                    if (isDirty)
                    {
                        rbsView.LoadBlocks();
                    }
                }
            }

            // Reaching the end means every referencing document in Edition status was updated.
            return true;
        }

        /// <summary>
        /// Adds the flowchart rule.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="rbsEditor">The RBS editor.</param>
        /// <param name="path">The path.</param>
        public static void AddFlowchartRule(IViewContainer container, RBSEditor rbsEditor, string path)
        {
            // Adds a flowchart block for the rule at path to each open view of another rule in the
            // same folder that is in Edition status and has a configuration; no documents are
            // changed or saved, and closed ones are not touched.
            if (container != null && rbsEditor != null && !string.IsNullOrEmpty(path))
            {
                string _name = Paths.GetNameFromPath(path);
                var aux = Path.GetDirectoryName(path);
                if (!Directory.Exists(aux)) return;
                var allRules = Directory.GetFiles(aux, "*" + rbsEditor.Extention);
                RBSDocument rules;
                Editors.IView view;
                RBSView rbsView;
                for (int i = 0; i < allRules.Length; i++)
                {
                    var _path = allRules[i];
                    if (string.IsNullOrEmpty(_path) || _path == path)
                    {
                        continue;
                    }

                    rules = rbsEditor.CreateDocument(_path) as RBSDocument;

                    if (rules == null) continue;
                    if (rules.Status != StatusInEdition.Edition) continue;

                    if (rules.RulesConfig == null)
                    {
                        continue;
                    }

                    view = container.IsViewOpened(_path);
                    rbsView = (view as DockableWindows.RBSDock)?.Container as RBSView;
                    if (rbsView != null)
                    {
                        rbsView.AddFlowchartRule(_name);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the dictionaries.
        /// </summary>
        /// <param name="dict1">The dict1.</param>
        /// <param name="dict2">The dict2.</param>
        /// <returns></returns>
        public static bool CompareDictionaries(Dictionary<string, string> dict1, Dictionary<string, string> dict2)
        {
            // Reference equality returns true for the same instance or for two nulls.
            if (dict1 == dict2)
                return true; // Same instance or both are null

            if (dict1.Count != dict2.Count)
                return false;

            // With equal counts, finding every key of dict1 in dict2 with an equal value proves
            // both hold the same pairs; values are compared with string ==, which is ordinal and
            // case-sensitive.
            foreach (var kvp in dict1)
            {
                if (!dict2.TryGetValue(kvp.Key, out var value) || value != kvp.Value)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [are connectors to equals] [the specified first].
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <returns>
        ///   <c>true</c> if [are connectors to equals] [the specified first]; otherwise, <c>false</c>.
        /// </returns>
        public static bool AreConnectorsToEquals(PHIObservableCollection<SvConnectorInfo> first, PHIObservableCollection<SvConnectorInfo> second)
        {
            // Two null collections count as equal, and one null against a non-null one as
            // different.
            if (first == null && second == null) return true;
            if (first == null && second != null) return false;
            if (first != null && second == null) return false;
            if (first.Count != second.Count) return false;
            // Elements are compared pairwise by position with their Equals, so the same connectors
            // in another order are not equal.
            for (int i = 0; i < first.Count; i++)
            {
                if (first[i].Equals(second[i]) == false) return false;
            }
            return true;
        }
    }
}
