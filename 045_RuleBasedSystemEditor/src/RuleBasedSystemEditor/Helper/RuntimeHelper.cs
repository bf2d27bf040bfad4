/*
 * Static helpers that the rule runtime calls, reading live tags through TagManager and settings
 * through ProjectSettingsHandler. They resolve the type name of a fact tag, put current tag values
 * into expression text, read the state of an alarm that a condition refers to, turn expression
 * values into state codes or aggregate results, filter log messages by source and document, and
 * rebuild a diagram item's assertion results. The class keeps no state of its own, so the methods
 * can be called in any order.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Kernel.Alarm;
using Kernel.Messages;
using Kernel.Tag;
using RuleBasedSystemAdvancedEngine.Classes;
using RuleBasedSystemEditor.Objects;
using RuleBasedSystemEditor.Properties;
using ConfigSuite.ProjectSettings;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Helper
{
    #region RuntimeHelper
    /// <summary>
    /// Abstract and made only of static methods, so callers use it without creating an instance.
    /// </summary>
    public abstract class RuntimeHelper
    {
        #region Public Methods
        /// <summary>
        /// Returns the StringType of the runtime tag that tagName names, or of a vector's sample
        /// element. When the name resolves to a dummy tag and retry is true, it builds a new dotted
        /// name and calls itself once with retry false, so it recurses at most one level. An empty
        /// name, or an unresolved name without a dot, gives null.
        /// </summary>
        public static string GetFactTagType(string tagName, bool retry)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return null;
            }

            var tma = TagManager.GetRuntimeTagFromTagName(tagName);
            if (TagManager.IsDummyTag(tma))
            {
                if (!retry)
                {
                    return null;
                }
                if (!tagName.Contains('.'))
                {
                    return null;
                }

                // For the first segment the lookup uses the segment itself; after that it uses the
                // name built so far. Tracing "A.B": "A" is looked up; if it is a vector whose
                // sample is named "X", factType becomes "X". "X" is then looked up, and if it is
                // not a vector, "B" is appended, giving "X.B".
                string[] mv = tagName.Split('.');
                string factType = "";
                foreach (var ma in mv)
                {
                    var ts = TagManager.GetRuntimeTagFromTagName(string.IsNullOrEmpty(factType) ? ma : factType);
                    // A segment whose lookup gives null or a dummy tag adds nothing to the name.
                    if (ts == null)
                    {
                        continue;
                    }
                    if (TagManager.IsDummyTag(ts))
                    {
                        continue;
                    }

                    string nameOfIntegerTag = "";
                    AbstractVector av = ts as AbstractVector;
                    if (av != null)
                    {
                        AbstractTypeString ats = av.getSample();
                        if (ats != null)
                        {
                            nameOfIntegerTag = ats.AtomicName;
                        }
                    }
                    else
                    {
                        nameOfIntegerTag = ma;
                    }
                    // A dot goes between parts only once factType is non-empty, so the first part
                    // has no leading dot.
                    factType = string.Concat(factType, string.IsNullOrEmpty(factType) ? "" : ".", nameOfIntegerTag);
                }

                if (string.IsNullOrEmpty(factType))
                {
                    return null;
                }
                // Passing false ends the retry, so a rebuilt name that is still a dummy gives
                // null.
                return GetFactTagType(factType, false);
            }

            // Plain tags report their own type. Vectors report the type of their sample element.
            // Anything else gives null.
            ITag runtimeTag = tma as ITag;
            if (runtimeTag != null)
            {
                return runtimeTag.StringType;
            }

            AbstractVector vector = tma as AbstractVector;
            if (vector == null)
            {
                return null;
            }
            ITag sampleTag = vector.getSample() as ITag;
            if (sampleTag == null)
            {
                return null;
            }
            return sampleTag.StringType;
        }


        /// <summary>
        /// Swaps every tag reference found by TagEnumerator for the tag's current value and returns
        /// the new text. A null or empty expression is returned unchanged.
        /// </summary>
        public static string ConvertTagValue(string expression)
        {
            if (!string.IsNullOrEmpty(expression))
            {
                var te = new TagEnumerator(expression, null);
                List<string> lst = new List<string>();
                while (te.MoveNext())
                {
                    if (te.Current == null)
                    {
                        continue;
                    }
                    // Only the reference text is kept, because it is also the text searched for in
                    // the replacement step.
                    lst.Add(te.Current.TagFull);
                }

                // After an ascending sort, a name comes before any longer name it is a prefix of.
                // Walking the list backwards therefore replaces "Tag10" before "Tag1", so the
                // shorter name cannot eat part of the longer one.
                lst.Sort();
                for (int i = lst.Count - 1; i >= 0; i--)
                {
                    var tag = lst[i];
                    // The leading '@' is dropped only for the lookup. The replacement still uses
                    // lst[i], so the '@' is removed from the text along with the name.
                    if (tag.StartsWith('@'))
                    {
                        tag = tag.Substring(1, tag.Length - 1);
                    }
                    ITag tn = TagManager.GetRuntimeTagFromTagName(tag) as ITag;

                    // A reference to an unknown tag, or to a tag without a value, stays in the
                    // text as written.
                    if (tn == null)
                    {
                        continue;
                    }
                    var tp = tn.Value;
                    if (tp == null)
                    {
                        continue;
                    }

                    string newExpression;
                    if (tp.Type == EnumTagType.Float)
                    {
                        int decimals = ProjectSettingsHandler.Decimals;
                        // The format string is built from the project's decimal setting. For
                        // example, Decimals 2 gives "{0:f2}", so 3.14159 becomes "3.14".
                        // string.Format uses the current culture, so the decimal separator follows
                        // it.
                        newExpression = string.Format(string.Concat("{0:f", decimals.ToString(), "}"), tp.ValueReal);
                    }
                    else
                    {
                        newExpression = tp.ValueString;
                    }
                    // string.Replace changes every occurrence, so a tag used several times is
                    // handled in one pass.
                    expression = expression.Replace(lst[i], newExpression);
                }
            }
            return expression;
        }

        /// <summary>
        /// Returns the state string of the alarm chosen by a Tag Alarmed condition on the tag named
        /// in expression.Property. If the condition is of another kind, the tag is missing, the
        /// alarm type is unknown, the alarm is missing or its state is empty, the result is "-1".
        /// </summary>
        public static string GetAlarmType(RuleExpression expression)
        {
            string result = null;
            TagAlarmedConditionExpression alarmExpression = expression.ConditionExpression as TagAlarmedConditionExpression;
            if (alarmExpression != null)
            {
                var runtimeTag = TagManager.GetRuntimeTagFromTagName(expression.Property) as ITag;
                if (runtimeTag != null)
                {
                    string alarmType = alarmExpression.Type;
                    ITagNumeric intArithmetic = runtimeTag as ITagNumeric;
                    // Numeric tags have limit, watchdog, freeze and deviation alarms. Boolean tags
                    // are only checked when the tag is not numeric.
                    if (intArithmetic != null)
                    {
                        // The alarm type must match one of these labels exactly, including case.
                        // Any other text leaves result null.
                        switch (alarmType)
                        {
                            case "Hi":
                                if (intArithmetic.LimitAlarmHi != null && intArithmetic.LimitAlarmHi.AlarmState != null)
                                {
                                    result = intArithmetic.LimitAlarmHi.AlarmState.ValueString;
                                }
                                break;

                            case "HiHi":
                                if (intArithmetic.LimitAlarmHiHi != null && intArithmetic.LimitAlarmHiHi.AlarmState != null)
                                {
                                    result = intArithmetic.LimitAlarmHiHi.AlarmState.ValueString;
                                }
                                break;

                            case "Lo":
                                if (intArithmetic.LimitAlarmLo != null && intArithmetic.LimitAlarmLo.AlarmState != null)
                                {
                                    result = intArithmetic.LimitAlarmLo.AlarmState.ValueString;
                                }
                                break;

                            case "LoLo":
                                if (intArithmetic.LimitAlarmLoLo != null && intArithmetic.LimitAlarmLoLo.AlarmState != null)
                                {
                                    result = intArithmetic.LimitAlarmLoLo.AlarmState.ValueString;
                                }
                                break;

                            case "WatchDog":
                                if (intArithmetic.WatchDogAlarm != null && intArithmetic.WatchDogAlarm.AlarmState != null)
                                {
                                    result = intArithmetic.WatchDogAlarm.AlarmState.ValueString;
                                }
                                break;

                            case "Freeze":
                                if (intArithmetic.FreezeAlarm != null && intArithmetic.FreezeAlarm.AlarmState != null)
                                {
                                    result = intArithmetic.FreezeAlarm.AlarmState.ValueString;
                                }
                                break;

                            case "Deviation":
                                if (intArithmetic.DeviationAlarm != null && intArithmetic.DeviationAlarm.AlarmState != null)
                                {
                                    result = intArithmetic.DeviationAlarm.AlarmState.ValueString;
                                }
                                break;
                        }
                    }
                    else
                    {
                        ITagBool boolTag = runtimeTag as ITagBool;
                        if (boolTag != null)
                        {
                            // Boolean tags have a separate alarm for the true state and one for
                            // the false state, chosen by the text "True" or "False".
                            if (alarmType == "True")
                            {
                                if (boolTag.BooleanAlarm != null && boolTag.BooleanAlarm.AlarmState != null)
                                {
                                    result = (boolTag.BooleanAlarm.AlarmState.ValueString);
                                }
                            }
                            else if (alarmType == "False")
                            {
                                if (boolTag.BooleanAlarmFalse != null && boolTag.BooleanAlarmFalse.AlarmState != null)
                                {
                                    result = (boolTag.BooleanAlarmFalse.AlarmState.ValueString);
                                }
                            }
                        }
                    }
                }
            }
            // "-1" is returned for both a missing result and an empty one, so callers cannot tell
            // these apart.
            return !string.IsNullOrEmpty(result) ? result : "-1";
        }

        /// <summary>
        /// Returns the value to compare for a rule expression. It returns "" for a null expression
        /// and expression.Value unchanged for conditions other than the two handled below.
        /// </summary>
        public static string ConvertExpressionValue(
            RuleExpression expression,
            List<AggregateFunction> aggregateFunctions,
            object[] oParam,
            RuntimeSource runtime)
        {
            var retVal = "";
            if (expression != null)
            {
                retVal = expression.Value;
                string condition = expression.Condition;
                switch (condition)
                {
                    case "Tag Alarmed":
                        // Changes an alarm state label into its numeric code, for example "Active
                        // Ack" becomes "3". A label that is not listed is passed through
                        // unchanged.
                        switch (retVal)
                        {
                            case "None":
                                retVal = "0";
                                break;

                            case "Active Unack":
                                retVal = "1";
                                break;

                            case "Returned Unack":
                                retVal = "2";
                                break;

                            case "Active Ack":
                                retVal = "3";
                                break;

                            case "Returned Ack":
                                retVal = "4";
                                break;
                        }
                        break;
                    case "Aggregate Functions":
                        // The value names the aggregate function. The first function whose
                        // Description matches it, ignoring case, is run with the caller's
                        // parameters and runtime source, and the function's result replaces the
                        // value. If no function matches, the name itself is returned.
                        if (aggregateFunctions != null && retVal != null)
                        {
                            AggregateFunction func =
                            aggregateFunctions.FirstOrDefault(a =>
                            {
                                if (a.Description != null && a.Description.ToUpper() == retVal.ToUpper())
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            });
                            if (func != null)
                            {
                                retVal = func.Execute(oParam, runtime);
                            }
                        }
                        break;
                }
            }

            return retVal;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sends a message to RuntimeLogger only if two checks pass. First, logging must be enabled
        /// for this rule kind, or for all sources. Second, when a per-project document list is
        /// configured, the document must be on that list.
        /// </summary>
        public static void Log(string docFullName, bool isBasicRule,
            LogLevel.MessageSeverity severity, string message)
        {
            if (isBasicRule)
            {
                if (!ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem && !ProjectSettingsHandler.RuntimeLoggerSourceAll)
                {
                    return;
                }
            }
            else if (!ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced && !ProjectSettingsHandler.RuntimeLoggerSourceAll)
            {
                return;
            }

            bool needLog = false;
            // A null configuration means no document filter, so every document of an enabled
            // source is logged.
            if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured == null)
            {
                needLog = true;
            }
            else
            {
                string projectName = null;
                string documentName = null;
                // docFullName is read as project and document separated by a backslash. For
                // example, "Plant\Rules1" gives project "Plant" and document "Rules1", and any
                // further segments are ignored. A name without a backslash is never logged while a
                // configuration exists.
                if (docFullName.Contains('\\'))
                {
                    string[] path = docFullName.Split('\\');
                    if (path.Length > 1)
                    {
                        projectName = path[0];
                        documentName = path[1];
                    }
                }

                if (!string.IsNullOrEmpty(projectName) && !string.IsNullOrEmpty(documentName))
                {
                    if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured.TryGetValue(projectName, out var item))
                    {
                        // Logging needs the project to be a key in the configuration, and its
                        // entry to contain the document name.
                        needLog = item.IndexOf(documentName) >= 0;
                    }
                }
            }

            if (!needLog)
            {
                return;
            }
            // The source passed on matches the flag that let the message through.
            var s = isBasicRule ? RuntimeSource.RuleBasedSystem : RuntimeSource.RuleBasedSystemAdvanced;
            RuntimeLogger.Log(severity, s, message);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds item.AssertionsResult from oParam, which is either a dictionary of named
        /// boolean expressions with their argument lists, or a list of groups of AssertionParam.
        /// The entries in AssertionParams whose names the run never produced are then added using
        /// the rules below. An item that is not null always ends with a freshly cleared and rebuilt
        /// list.
        /// </summary>
        public static void ExecuteAssertionsExpressions(
                IDiagramItem item,
                object oParam)
        {
            if (item == null)
            {
                return;
            }

            item.AssertionsResult.Clear();
            // Records each variable name the run produced. The fallback step at the end only
            // handles names missing from this list.
            List<string> seenNames = new List<string>();

            var methods = oParam as Dictionary<string, Tuple<Expression, List<object>>>;
            if (methods != null)
            {
                foreach (KeyValuePair<string, Tuple<Expression, List<object>>> method in methods)
                {
                    Expression e = method.Value.Item1;
                    List<object> args = method.Value.Item2;
                    if (method.Key == null)
                    {
                        continue;
                    }
                    if (e == null)
                    {
                        continue;
                    }

                    // Each expression is compiled into a parameterless lambda and invoked on every
                    // call. An exception it throws comes out of DynamicInvoke and out of this
                    // method. A result that is not a bool is ignored.
                    object rett = Expression.Lambda(e).Compile().DynamicInvoke();
                    if (!(rett is bool))
                    {
                        continue;
                    }
                    bool isAss = (bool)rett;

                    foreach (object arg in args)
                    {
                        AssertionValue r = arg as AssertionValue;
                        if (r == null)
                        {
                            continue;
                        }

                        // All variables of one AssertionValue share one new Guid, which marks them
                        // as a single set of values.
                        Guid runGuid = Guid.NewGuid();
                        foreach (KeyValuePair<string, string> variable in r.Variables)
                        {
                            string name = variable.Key;
                            AssertionParam ap2 = item.AssertionsResult.FirstOrDefault(
                                item1 =>
                                {
                                    if (item1.Name == name && item1.Value == variable.Value)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                });
                            // If a result with the same name and value already exists, only its
                            // Result is overwritten, and its earlier Guid is kept. When several
                            // expressions cover the same name and value, the last one processed
                            // decides the result.
                            if (ap2 != null)
                            {
                                ap2.Result = isAss;
                            }
                            else
                            {
                                ap2 = new AssertionParam(runGuid, name, variable.Value, isAss);
                                item.AssertionsResult.Add(ap2);
                            }

                            if (!seenNames.Contains(name))
                            {
                                seenNames.Add(name);
                            }
                        }
                    }
                }
            }
            else
            {
                // Each inner list is one set of values. The entries are cloned under one new
                // shared Guid, so the caller's objects are not changed.
                List<List<AssertionParam>> lstPar = oParam as List<List<AssertionParam>>;
                if (lstPar != null)
                {
                    foreach (List<AssertionParam> li in lstPar)
                    {
                        Guid runGuid = Guid.NewGuid();
                        foreach (AssertionParam ap in li)
                        {
                            var ap2 = ap.Clone();
                            ap2.Guid = runGuid;
                            item.AssertionsResult.Add(ap2);
                            if (!seenNames.Contains(ap.Name))
                            {
                                seenNames.Add(ap.Name);
                            }
                        }
                    }
                }
            }

            // These are the configured parameters whose name the run never produced.
            List<AssertionParam> lstAP =
                item.AssertionParams.Where(ap => !seenNames.Contains(ap.Name)).ToList();
            foreach (AssertionParam ap in lstAP)
            {
                AssertionParam reference = ap;
                // A parameter whose name and value are already in the results is not added again.
                AssertionParam existing = item.AssertionsResult.FirstOrDefault(
                    item1 => item1.Name == reference.Name && item1.Value == reference.Value);
                if (existing != null)
                {
                    continue;
                }

                // Parameters that share the Guid of this one but have a different name belong to
                // the same configured set. The parameter is added only if at least one of them is
                // already in the results.
                List<AssertionParam> related = item.AssertionParams
                    .Where(item1 => item1.Guid == reference.Guid && item1.Name != reference.Name)
                    .ToList();
                bool addParam = false;
                if (related.Count != 0)
                {
                    foreach (AssertionParam rel in related)
                    {
                        AssertionParam target = rel;
                        if (item.AssertionsResult.FirstOrDefault(
                            item1 => item1.Name == target.Name && item1.Value == target.Value) != null)
                        {
                            addParam = true;
                            break;
                        }
                    }
                }
                else
                {
                    // For a parameter with no related entries on an assertion-conditional rule,
                    // one clone is added to each existing set of results that holds other names.
                    // Each clone takes that set's Guid, so the missing name is added to every set.
                    RuleExpression expr = item as RuleExpression;
                    if (expr != null && expr.ConditionExpression is AssertionConditionalExpression)
                    {
                        List<AssertionParam> others = item.AssertionsResult
                            .Where(item1 => item1.Name != reference.Name)
                            .GroupBy(item1 => item1.Guid)
                            .Select(g => g.First())
                            .ToList();
                        foreach (AssertionParam other in others)
                        {
                            var ap2 = reference.Clone();
                            ap2.Guid = other.Guid;
                            item.AssertionsResult.Add(ap2);
                        }
                    }
                    else
                    {
                        // For any other item, a parameter with no related entries is added once.
                        addParam = true;
                    }
                }

                if (addParam)
                {
                    item.AssertionsResult.Add(reference.Clone());
                }
            }
        }
        #endregion
    }
    #endregion
}
