/*
 * Turns a list of rule conditions into a LINQ expression tree that evaluates to bool, then wraps
 * it in a typed lambda over the parameters it reads. Each condition goes through three steps:
 * GetTagValue builds the left side, GetExpressionComparison builds a typed constant for the right
 * side, and GetExpressionOperator builds the comparison. The results are folded strictly left to
 * right with And, AndAlso, Or and Not, either flat, by connector objects, or with parenthesised
 * groups. Resolving the left sides appends each parameter type used, once, to typesUsed, so the
 * filter must be built before CreateLambaExpression turns that list into a Func type and parameter
 * list in the same order. The GetActionExpression methods separately build lambdas that call a
 * named method on their second parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Globalization;
using System.Threading;
using RuleBasedSystemEditor.Objects;
using System.Reflection;
using Kernel.Tag;
using RuleBasedSystemEditor.Properties;
namespace RuleBasedSystemEditor.Helper
{
    /// <summary>
    /// Holds no fields and every member is static, so state moves between calls only through
    /// arguments, chiefly the typesUsed list that building a filter fills and CreateLambaExpression
    /// later reads.
    /// </summary>
    public class LambaExpressionHelper
    {
        /// <summary>
        /// Wraps an already built boolean filter in a lambda whose delegate type is Func&lt;...,
        /// bool&gt;, with one input per entry of typesUsed. The parameters are looked up in
        /// dicParamters by each type's simple Name, so a parameter must be stored under the name of
        /// its own type to be found.
        /// </summary>
        public static LambdaExpression CreateLambaExpression(Dictionary<string, ParameterExpression> dicParamters, Expression filterExpression, List<Type> types, List<Type> typesUsed)
        {
            var delegateType = BuildDelegateType(typesUsed);
            // BuildDelegateType returns null for zero types or more than nine, and then no lambda
            // is produced at all.
            if (delegateType == null) return null;

            List<ParameterExpression> paramterExpression = new List<ParameterExpression>();
            // Parameters are collected in typesUsed order, which is also the argument order of the
            // delegate type, so the two stay aligned only when every type finds its entry.
            foreach (var type in typesUsed)
            {
                if (dicParamters != null)
                {
                    // FirstOrDefault on a dictionary yields a default KeyValuePair with a null Key
                    // when nothing matches, which is why the Key is tested rather than the pair.
                    var pair = dicParamters.FirstOrDefault(k => k.Key == type.Name);
                    if (pair.Key != null) paramterExpression.Add(pair.Value);
                }
            }
            // Expression.Lambda checks the parameter list against the delegate's argument count
            // and types, so a type with no entry in dicParamters makes this call throw rather than
            // return a shorter lambda.
            return Expression.Lambda(delegateType, filterExpression, paramterExpression.ToArray());
        }

        /// <summary>
        /// Folds every condition into one expression, where each condition's joining operator comes
        /// from the connector that lists it. A condition whose comparison cannot be built yields
        /// null and is skipped, so the running result is kept unchanged. An empty list returns
        /// null.
        /// </summary>
        public static Expression CreateExpressionBlock(Dictionary<string, ParameterExpression> dicParamters, List<Fact> facts, List<RuleExpression> expressions, List<Type> typesUsed, List<SvConnectorsTo> svConnectors, List<AggregateFunction> aggregateFunctions, bool isBasicRule, object[] oParam)
        {
            Expression filterExpression = null;
            foreach (var expression in expressions)
            {
                var newExpression = CreateExpressionBlock(facts, filterExpression, expression, dicParamters, typesUsed, svConnectors, aggregateFunctions, isBasicRule, oParam);
                if (newExpression != null)
                {
                    filterExpression = newExpression;
                }
            }
            return filterExpression;
        }

        /// <summary>
        /// Adapter for the loop above: it builds the bare comparison for one condition, then hands
        /// it to the public overload that negates it and joins it to the running result.
        /// </summary>
        private static Expression CreateExpressionBlock(List<Fact> facts, object filterExpression, object expression, Dictionary<string, ParameterExpression> dicParamters, List<Type> typesUsed, List<SvConnectorsTo> svConnectors, List<AggregateFunction> aggregateFunctions, bool isBasicRule, object oParam)
        {
            var newExpression = CreateExpressionBlock(facts, (RuleExpression)expression, dicParamters, typesUsed, aggregateFunctions, isBasicRule, oParam);
            return CreateExpressionBlock(newExpression, (Expression)filterExpression, (RuleExpression)expression, svConnectors);
        }

        /// <summary>
        /// Joins one comparison onto the running result. The first comparison becomes the result
        /// unchanged, and each later one is joined by And or Or with no precedence. Example: a,
        /// then b with Or, then c with And gives And(Or(a, b), c), because the parent of c is an Or
        /// node. A null newExpression returns null, so the caller keeps its previous result.
        /// </summary>
        public static Expression CreateExpressionBlock(Expression newExpression, Expression parentExpression, RuleExpression expression, List<SvConnectorsTo> svConnectors)
        {
            if (newExpression != null)
            {
                // Not is applied to the single comparison before it is joined, so it never negates
                // the accumulated parent.
                if (expression.Not)
                    newExpression = Expression.Not(newExpression);

                if (parentExpression == null)
                {
                    parentExpression = newExpression;
                }
                else
                {
                    //It is possible to have a connection, but still not know the next operator
                    var connector = svConnectors.FirstOrDefault(c => c.ItemsConnecting.Contains(expression));
                    // Only a NextOperator equal to "and" in any letter case joins with And. A
                    // missing connector, a null operator or any other text falls through to Or.
                    if (connector != null && connector.NextOperator != null && connector.NextOperator.ToUpper() == "And".ToUpper())
                    {
                        // Once the parent is already an And or AndAlso node, further And joins use
                        // AndAlso. So a and b and c becomes AndAlso(And(a, b), c): the first pair
                        // evaluates both sides, and later terms short-circuit.
                        if (parentExpression.NodeType == ExpressionType.And || parentExpression.NodeType == ExpressionType.AndAlso)
                            parentExpression = Expression.AndAlso(parentExpression, newExpression);
                        else
                            parentExpression = Expression.And(parentExpression, newExpression);
                    }
                    else
                    {
                        // Expression.Or on bool operands is the non-short-circuit logical OR, so
                        // both sides are always evaluated.
                        parentExpression = Expression.Or(parentExpression, newExpression);
                    }
                }

                return parentExpression;
            }

            return null;
        }

        /// <summary>
        /// Does the same joining as the connector overload, but reads the operator from the
        /// condition's own NextOperator. That operator describes how this condition attaches to
        /// what came before it. A null operator or any text other than "and" gives Or.
        /// </summary>
        public static Expression CreateExpression(Expression newExpression, Expression parentExpression, RuleExpression expression)
        {
            if (newExpression != null)
            {
                if (expression.Not) newExpression = Expression.Not(newExpression);

                if (parentExpression == null) parentExpression = newExpression;
                else
                {
                    var op = expression.NextOperator;
                    if (op != null)
                    {
                        if (op.ToUpper() == "And".ToUpper())
                        {
                            if (parentExpression.NodeType == ExpressionType.And || parentExpression.NodeType == ExpressionType.AndAlso)
                                parentExpression = Expression.AndAlso(parentExpression, newExpression);
                            else
                                parentExpression = Expression.And(parentExpression, newExpression);
                        }
                        else
                        {
                            parentExpression = Expression.Or(parentExpression, newExpression);
                        }
                    }
                    else
                        parentExpression = Expression.Or(parentExpression, newExpression);
                }

                return parentExpression;
            }

            return null;
        }

        /// <summary>
        /// Builds the filter from a flat list where items with NextOperator "And (" or "Or (" open
        /// a group and ")" closes one. Example: A, "Or (", B, C with And, ")" gives filter A, then
        /// a group And(B, C), and on closing Or(A, And(B, C)). The opener's operator joins the
        /// whole group to the outer level, while operators on ordinary items join them inside their
        /// level.
        /// </summary>
        public static Expression CreateExpression(Dictionary<string, ParameterExpression> dicParamters, List<Fact> facts, List<RuleExpression> expressions, List<Type> typesUsed, List<AggregateFunction> aggregateFunctions, bool isBasicRule, object[] oParam)
        {
            Expression filterExpression = null;
            // parentPanelExpression is the partial result of the innermost open group, and
            // filterExpression is the top-level result; isParentPanel tells which of them receives
            // the next comparison.
            Expression parentPanelExpression = null;
            Stack<Expression> panelQueue = new Stack<Expression>();
            Stack<string> operStack = new Stack<string>();
            bool isParentPanel = false;
            string oper = "";
            foreach (var expression in expressions)
            {
                // Items whose NextOperator is null, or is anything other than a group token, fall
                // through to build an ordinary comparison.
                if (expression.NextOperator != null)
                {
                    // The operator is remembered in oper and used only when the group closes. Each
                    // open group pushes its operator, so on closing a group its own opener's
                    // operator decides how it joins its parent.
                    if (expression.NextOperator.ToUpper() == "And (".ToUpper())
                    {
                        oper = "And";
                        operStack.Push(oper);
                        // Opening a group inside a group parks the current group's partial result
                        // on the stack and starts the inner group empty. The stack is last-in,
                        // first-out, so with more than one parked level the innermost parked
                        // expression is taken back first.
                        if (isParentPanel)
                        {
                            panelQueue.Push(parentPanelExpression);
                            parentPanelExpression = null;
                        }
                        isParentPanel = true;
                        // An opening item only marks the group and contributes no comparison of
                        // its own.
                        continue;
                    }
                    else if (expression.NextOperator.ToUpper() == "Or (".ToUpper())
                    {
                        oper = "Or";
                        operStack.Push(oper);
                        if (isParentPanel)
                        {
                            panelQueue.Push(parentPanelExpression);
                            parentPanelExpression = null;
                        }
                        isParentPanel = true;
                        continue;
                    }
                    else if (expression.NextOperator.ToUpper() == ")")      //close panel
                    {
                        // The next outer level is the parked group if one is parked, otherwise the
                        // top-level filter. Whether a group is still open after this close is
                        // decided by the stack alone.
                        if (operStack.Count > 0)
                            oper = operStack.Pop();
                        // This is true exactly when a parked outer group exists, so the closed
                        // group merges into that group instead of the top level.
                        isParentPanel = panelQueue.Count > 0 && panelQueue.Count > 0;
                        var parentExpression = isParentPanel ? panelQueue.Pop() : filterExpression;
                        // When nothing exists outside the group yet, the group's result becomes
                        // the outer level's result as it is, and oper is not applied.
                        if (parentExpression != null)
                        {
                            // Only "Or" joins with Or. Anything else, including an empty oper when
                            // no opener was pushed, joins with And, using AndAlso when the outer
                            // side is already an And node.
                            if (oper == "Or")
                                parentExpression = Expression.Or(parentExpression, parentPanelExpression);
                            else
                            {
                                if (parentExpression.NodeType == ExpressionType.And || parentExpression.NodeType == ExpressionType.AndAlso)
                                    parentExpression = Expression.AndAlso(parentExpression, parentPanelExpression);
                                else
                                    parentExpression = Expression.And(parentExpression, parentPanelExpression);
                            }
                            // After merging, the combined result becomes the partial result of the
                            // outer group, or else the new top-level filter with no group left
                            // open.
                            if (isParentPanel)
                                parentPanelExpression = parentExpression;
                            else
                            {
                                filterExpression = parentExpression;
                                parentPanelExpression = null;
                            }
                        }
                        else if (!isParentPanel)
                        {
                            filterExpression = parentPanelExpression;
                            parentPanelExpression = null;
                        }
                        continue;
                    }
                }

                // Each ordinary comparison is joined onto the open group's partial result when a
                // group is open, otherwise onto the top-level filter. A null result leaves the
                // target as it was.
                var newExpression = CreateExpressionBlock(facts, isParentPanel ? parentPanelExpression : filterExpression, expression, dicParamters, typesUsed, aggregateFunctions, isBasicRule, oParam);
                if (newExpression != null)
                {
                    if (isParentPanel)
                        parentPanelExpression = newExpression;
                    else
                        filterExpression = newExpression;
                }
            }
            // Only the top-level filter is returned, so the contents of a group that is never
            // closed do not appear in the result.
            return filterExpression;
        }

        /// <summary>
        /// Builds one comparison and joins it onto the given running expression with Not, And or Or
        /// as above. An item whose NextOperator is exactly ")" yields null here.
        /// </summary>
        private static Expression CreateExpressionBlock(List<Fact> facts, object filterExpression, object expression, Dictionary<string, ParameterExpression> dicParamters, List<Type> typesUsed, List<AggregateFunction> aggregateFunctions, bool isBasicRule, object oParam)
        {
            if (((RuleExpression)expression).NextOperator == ")")
                return null;

            var newExpression = CreateExpressionBlock(facts, (RuleExpression)expression, dicParamters, typesUsed, aggregateFunctions, isBasicRule, oParam);
            if (newExpression != null)
            {
                if (((RuleExpression)expression).Not) newExpression = Expression.Not(newExpression);
                if (filterExpression == null)
                    filterExpression = newExpression;
                else
                {
                    // The "And" test is case-insensitive. Group tokens like "And (" never reach
                    // this method from the grouping loop, because that loop handles them before
                    // calling it.
                    if (((RuleExpression)expression).NextOperator != null && ((RuleExpression)expression).NextOperator.ToUpper() == "And".ToUpper())
                    {
                        if (((Expression)filterExpression).NodeType == ExpressionType.And || ((Expression)filterExpression).NodeType == ExpressionType.AndAlso)
                            filterExpression = Expression.AndAlso((Expression)filterExpression, newExpression);
                        else
                            filterExpression = Expression.And((Expression)filterExpression, newExpression);
                    }
                    else
                    {
                        filterExpression = Expression.Or((Expression)filterExpression, newExpression);
                    }
                }

                return (Expression)filterExpression;
            }

            return null;
        }

        /// <summary>
        /// Builds the bare boolean comparison for one condition, without Not and without joining.
        /// GetTagValue fills computedType, and both the right-side parsing and the operator depend
        /// on it.
        /// </summary>
        private static Expression CreateExpressionBlock(List<Fact> facts, object expression, Dictionary<string, ParameterExpression> dicParamters, List<Type> typesUsed, List<AggregateFunction> aggregateFunctions, bool isBasicRule, object oParam)
        {
            string computedType = null;
            Expression tagValue = GetTagValue(facts, expression, dicParamters, typesUsed, ref computedType);

            // The right-hand value arrives as a string, and the basic or advanced rule flag
            // selects the runtime source passed along with it.
            string value = RuntimeHelper.ConvertExpressionValue((RuleExpression)expression, aggregateFunctions, (object[])oParam, isBasicRule ? RuntimeSource.RuleExecutionBasicRule : RuntimeSource.RuleExecutionAdvancedRule);
            Expression tagCompare = GetExpressionComparison(value, tagValue, computedType, isBasicRule);

            Expression comparison = GetExpressionOperator(((RuleExpression)expression).Operator, tagValue, tagCompare, isBasicRule);
            // A null comparison means the operator was empty or a side could not be built or
            // compared. The value is then tried as a name in dicParamters and compared for
            // equality with that parameter. If no such name exists, the whole condition yields
            // null and is skipped by the callers.
            if (comparison == null)
            {
                ParameterExpression enumParameter;
                if (dicParamters.TryGetValue(value, out enumParameter))
                    comparison = Expression.Equal(tagValue, enumParameter);
                else
                    return null;
            }
            //Check if the condition is between 2 values
            var conditionBetween = ((RuleExpression)expression).ConditionExpression as IConditionBetween;
            // A between condition adds a second bound taken from ValueBefore and OperatorBefore
            // around the tag.
            if (conditionBetween != null)
            {
                Expression tagCompareBefore = GetExpressionComparison(conditionBetween.ValueBefore, tagValue, computedType, isBasicRule);
                string operatorValueBefore;
                // The bound is written with the value on the left, so "<" and "<=" are mirrored to
                // put the tag first. Example: OperatorBefore "<" with ValueBefore "10" becomes tag
                // > 10. Any other operator text is used unchanged.
                if (conditionBetween.OperatorBefore == "<")
                    operatorValueBefore = ">";
                else if (conditionBetween.OperatorBefore == "<=")
                    operatorValueBefore = ">=";
                else
                    operatorValueBefore = conditionBetween.OperatorBefore;
                var comparisonBefore = GetExpressionOperator(operatorValueBefore, tagValue, tagCompareBefore, isBasicRule);
                // If the lower bound cannot be built, the whole condition is dropped rather than
                // kept with only its upper bound.
                if (comparisonBefore == null)
                    return null;
                // Both bounds are combined with non-short-circuit And, so both comparisons are
                // evaluated.
                comparison = Expression.And(comparisonBefore, comparison);
            }

            return comparison;
        }

        /// <summary>
        /// Resolves the left side of a condition. A property naming a parameter in dicParamters
        /// becomes a member access on that lambda parameter. Anything else becomes a typed constant
        /// built from the text. computedType is set along the way for later parsing of the right
        /// side.
        /// </summary>
        private static Expression GetTagValue(List<Fact> facts, object expression, Dictionary<string, ParameterExpression> dicParamters, List<Type> typesUsed, ref string computedType)
        {
            var tagExpression = ((RuleExpression)expression).Property;
            //Check if it is a valid tag
            if (tagExpression.Contains('@'))
            {
                // For properties containing '@', the Condition picks what replaces the text. "Tag
                // Quality" uses the runtime tag's quality string, "Tag Alarmed" uses the alarm
                // type, and any other condition converts the tag value and looks up its type.
                if (((RuleExpression)expression).Condition == "Tag Quality")
                {
                    // Both the quality and alarm cases force computedType to "Integer" before the
                    // text is replaced, so a runtime tag that is not found keeps that type.
                    computedType = "Integer";
                    var tag = TagManager.GetRuntimeTagFromTagName(tagExpression) as ITag;
                    if (tag != null)
                        tagExpression = tag.Quality.ValueString;
                }
                else if (((RuleExpression)expression).Condition == "Tag Alarmed")
                {
                    computedType = "Integer";
                    var alarmType = RuntimeHelper.GetAlarmType((RuleExpression)expression);
                    if (alarmType != null)
                        tagExpression = alarmType;
                }
                else
                {
                    computedType = RuntimeHelper.GetFactTagType(tagExpression, true);
                    tagExpression = RuntimeHelper.ConvertTagValue(tagExpression);
                }
            }

            var tagName = tagExpression;
            string memberName = "";
            bool isScript = false;

            // A leading '#' marks a script reference. It is stripped before the name is split, and
            // it enables the fact lookup below.
            if (tagExpression.StartsWith('#'))
            {
                tagExpression = tagExpression.Substring(1);
                isScript = true;
            }

            string[] split = null;
            if (tagExpression.Contains('.'))
            {
                // Only the first two segments set tagName and memberName here. Further segments
                // are used only by the script member chain below.
                split = tagExpression.Split('.');

                if (tagName.Length > 0)
                {
                    tagName = split[0];
                    //If already have the member name in the string, not use the default Value
                    memberName = split[1];
                }
            }
            else
                tagName = tagExpression;

            //Verifica se sao variaveis estaticas que nao sao tags (como enumeradores)
            ParameterExpression lambdaParam;
            // The lookup key is the part before the first '.', for example "MyTag" for
            // "#MyTag.Value".
            dicParamters.TryGetValue(tagName, out lambdaParam);

            Expression tagValue;

            // With a matching parameter the left side reads members of the lambda input; otherwise
            // it falls back to parsing the text as a literal constant.
            if (lambdaParam != null)
            {
                //Type must be added to a list of types, which will be used to build the Expression
                var typeParamter = lambdaParam.Type;
                // Each parameter type is recorded once, in order of first use. That order later
                // becomes the lambda's argument order in CreateLambaExpression.
                if (typesUsed != null)
                {
                    if (!typesUsed.Contains(typeParamter)) typesUsed.Add(typeParamter);
                }

                //Expression paramter is obtained from a contexts dictionary
                bool forcePropertyValue = false;
                //Only proceed doing this for a script
                if (isScript)
                {
                    //Look for a Fact with the name
                    var fact = facts.FirstOrDefault(f => f.Name == tagName);
                    // Facts are matched by Name against the segment before the first '.'. Only a
                    // fact of Type "Tag" changes how the member chain and the type are resolved.
                    if (fact != null)
                    {
                        //Check if the fact is a Tag
                        if (fact.Type == "Tag")
                        {
                            var tagNameExpression = fact.Tag;

                            //Add remaining tagExpression after the fact name
                            int index = tagExpression.IndexOf('.');
                            // The text after the fact name is kept. For example, a fact whose Tag
                            // is T with expression "MyTag.Quality" looks up the type of
                            // "T.Quality".
                            if (index >= 0)
                                tagNameExpression += tagExpression.Substring(index);

                            //Get the property of the Tag       
                            computedType = RuntimeHelper.GetFactTagType(tagNameExpression, true);

                            //Necessary to define the member if it's not defined (like #Trigger.Quality)
                            if (string.IsNullOrEmpty(memberName))
                                memberName = "Value";

                            // This flag lets only tag facts walk the further segments of the path
                            // below.
                            forcePropertyValue = true;
                        }
                    }
                }

                //In this case, Evaluation Context should be created first using the Parameters (and Facts)
                //So just get the Parameter from the evaluation context dictionary
                tagValue = Expression.Property(lambdaParam, memberName);

                //If it's a script, it might still have additional member Names (Exemple: #MyTimer.Elapsed.Hours)
                if (forcePropertyValue && split != null && split.Length > 1)
                {
                    //Start from index after first indexer of value (ie. #MyTag.Value)
                    for (int i = 1; i < split.Length; i++)
                    {
                        // Each segment after the second is chained as one more member access. When
                        // the last segment is not Name, Value, Quality or Timestamp, one extra
                        // "Value" member is appended. Example: "#MyTag.Value" splits into [MyTag,
                        // Value], reads param.Value, and appends nothing because the last segment
                        // is "Value".
                        if (split.Length > i + 1)
                        {
                            var childValue = split[i + 1];
                            tagValue = Expression.Property(tagValue, childValue);
                        }
                        else
                        {
                            var childValue = split[i];
                            if (childValue != "Name" && childValue != "Value" && childValue != "Quality" && childValue != "Timestamp")
                                tagValue = Expression.Property(tagValue, "Value");
                        }
                    }
                }

                //Check Length of String
                if (((RuleExpression)expression).Condition == "String Length")
                {
                    //In this case, tagValue is the parameter which stores the string, and the Length is obtained from this parameter length
                    tagValue = Expression.Property(tagValue, "Length");
                    // The lowercase "integer" does not equal EnumTagType.Integer.ToString() under
                    // ordinal ==, so the right-side parser picks its branch from the int type of
                    // Length instead.
                    computedType = "integer";
                }
            }
            else
                tagValue = GetExpressionComparison(tagExpression, ((RuleExpression)expression).Condition, ref computedType);

            // The result is either a member-access chain on a lambda parameter or a constant whose
            // CLR type follows the parsing rules in GetExpressionComparison.
            return tagValue;
        }

        /// <summary>
        /// Parses literal text into a constant. It tries the type named by computedType first, then
        /// falls back through int, localized double, bool and project date-time, and finally uses
        /// the string itself.
        /// </summary>
        private static Expression GetExpressionComparison(object expression, object condition, ref string computedType)
        {
            Expression value = null;
            var val = (string)expression;
            // For "String Length" the constant is the length of the text itself, and computedType
            // is reset to "integer".
            if ((string)condition == "String Length")
            {
                value = Expression.Constant(val.Length);
                computedType = "integer";
                return value;
            }

            // A typed parse that fails leaves value null and drops to the fallback chain. Example:
            // computedType "Integer" with "3.5" fails int.TryParse and may then become the double
            // 3.5, so the constant's type can differ from computedType.
            if (!string.IsNullOrEmpty(computedType))
            {
                if (computedType == EnumTagType.String.ToString())
                {
                    // The String branch returns immediately, so string-typed text is never tried
                    // as a number.
                    return Expression.Constant(val);
                }
                else if (computedType == EnumTagType.Boolean.ToString())
                {
                    // "0" and "1" are mapped to false and true before parsing. Any other text that
                    // bool.TryParse rejects falls to the fallback chain.
                    if (val == "0")
                        val = "false";
                    else if (val == "1")
                        val = "true";
                    if (bool.TryParse(val, out var boolValue))
                        value = Expression.Constant(boolValue);
                }
                else if (computedType == EnumTagType.Integer.ToString())
                {
                    if (int.TryParse(val, out var intValue))
                        value = Expression.Constant(intValue);
                }
                else if (computedType == EnumTagType.Float.ToString())
                {
                    if (double.TryParse(val, out var doubleValue))
                        value = Expression.Constant(doubleValue);
                }
                else if (computedType == EnumTagType.DateTime.ToString())
                {
                    // Dates must match the project's date format and time format joined by one
                    // space, read in the current thread culture.
                    if (DateTime.TryParseExact(val, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture, DateTimeStyles.None, out var dateValue))
                        value = Expression.Constant(dateValue);
                }
            }

            // Example: "42" becomes int 42. "3.5" under a culture with a ',' decimal separator is
            // localized to "3,5" and becomes double 3.5. "true" becomes a bool, and text matching
            // none of these stays a string constant.
            if (value == null)
            {
                if (int.TryParse(val, out var intValue))
                    value = Expression.Constant(intValue);
                else if (double.TryParse(LocalizedCompareString(val), out var doubleValue))
                    value = Expression.Constant(doubleValue);
                else if (bool.TryParse(val, out var boolValue))
                    value = Expression.Constant(boolValue);
                else if (DateTime.TryParseExact(val, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture, DateTimeStyles.None, out var dateValue))
                    value = Expression.Constant(dateValue);
                else
                    value = Expression.Constant(val);
            }
            return value;
        }

        /// <summary>
        /// Builds the right-hand constant so its type fits the left side. The tag expression's CLR
        /// type and computedType choose the branch in a fixed order. When no branch matches, or
        /// parsing throws, it returns null, and the caller falls back to its parameter lookup.
        /// </summary>
        private static Expression GetExpressionComparison(object expression, object tagValue, object computedType, bool isBasicRule)
        {
            var val = (string)expression;
            // Right-hand values that reference a tag with '@' are converted through the runtime
            // helper before any parsing.
            if (val.Contains('@'))
                val = RuntimeHelper.ConvertTagValue(val);

            Expression value = null;
            try
            {
                var tagType = ((Expression)tagValue).Type;
                var enumType = (string)computedType;
                // Guid and short are decided by the CLR type alone and come first. Later branches
                // accept either computedType or the CLR type, so a string computedType yields a
                // string constant even for a numeric tag.
                if (tagType == typeof(Guid))
                {
                    value = Expression.Constant(Guid.Parse(val));
                }
                else if (tagType == typeof(short))
                {
                    value = Expression.Constant(Convert.ToInt16(val));
                }
                else if (enumType == EnumTagType.String.ToString() || tagType == typeof(string))
                {
                    value = Expression.Constant(val);
                }
                else if (enumType == EnumTagType.Boolean.ToString() || tagType == typeof(bool))
                {
                    // "0" or "FALSE" in any case gives false, and "1" gives true. Other text goes
                    // to bool.TryParse.
                    if (val == "0" || val.ToUpper() == "FALSE")
                        val = "false";
                    else if (val == "1")
                        val = "true";
                    bool boolValue;
                    // Text that still cannot be parsed becomes true rather than an error.
                    if (!bool.TryParse(val, out boolValue))
                        boolValue = true;
                    value = Expression.Constant(boolValue);
                }
                else if (enumType == EnumTagType.Integer.ToString() || tagType == typeof(int))
                {
                    try
                    {
                        // Convert.ToInt32 on a string rejects decimals, so "2.5" throws here and
                        // is retried as a double below.
                        value = Expression.Constant(Convert.ToInt32(val));
                    }
                    catch (Exception)
                    {
                        val = LocalizedCompareString(val);
                        double doubleValue;
                        if (!double.TryParse(val, out doubleValue))
                            throw;
                        // Convert.ToInt32(double) rounds to the nearest integer, with ties to
                        // even: "2.5" gives 2 and "3.5" gives 4. If the double parse also fails,
                        // the original exception is rethrown to the outer catch.
                        value = Expression.Constant(Convert.ToInt32(doubleValue));
                    }
                }
                else if (tagType == typeof(decimal))
                {
                    val = LocalizedCompareString(val);
                    // The separator is localized first, so "1.5" and "1,5" both convert under the
                    // current culture.
                    value = Expression.Constant(Convert.ToDecimal(val));
                }
                else if (enumType == EnumTagType.Float.ToString() || tagType == typeof(float) || tagType == typeof(double))
                {
                    val = LocalizedCompareString(val);
                    // A float tag gets a float constant and anything else in this branch gets a
                    // double. Expression comparisons need both operand types to match exactly.
                    if (tagType == typeof(float))
                        value = Expression.Constant(Convert.ToSingle(val));
                    else
                        value = Expression.Constant(Convert.ToDouble(val));
                }
                else if (tagType == typeof(DateTimeOffset))
                {
                    DateTimeOffset dt;
                    // "Now" is read once, when the expression is built, and stored as a constant.
                    // The compiled rule therefore compares against that moment, not the time at
                    // which it runs.
                    if (val == "Now")
                        dt = DateTimeOffset.Now;
                    else
                        dt = DateTimeOffset.ParseExact(val, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture);
                    // Other text must match the project date and time formats joined by a space,
                    // or ParseExact throws and the error is logged.
                    value = Expression.Constant(dt);
                }
                else if (enumType == EnumTagType.DateTime.ToString() || tagType == typeof(DateTime))
                {
                    DateTime dt;
                    if (val == "Now")
                        dt = DateTime.Now;
                    else
                        dt = DateTime.ParseExact(val, ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, Thread.CurrentThread.CurrentCulture);
                    value = Expression.Constant(dt);
                }
            }
            catch (Exception ex)
            {
                // Every parse failure is logged with the value, the tag's CLR type and the
                // exception message. The method then returns whatever value was set, which is null
                // when the failing branch had not assigned it.
                var source = isBasicRule ? RuntimeSource.RuleExecutionBasicRule : RuntimeSource.RuleExecutionAdvancedRule;
                var message = string.Format(ConfigSuite.Internationalization.StringTable.Rbs_Parse_Error, val, ((Expression)tagValue).Type, ex.Message);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, source, message);
            }
            return value;
        }

        /// <summary>
        /// Maps an operator, given as a symbol or as words, to a comparison node. It returns null
        /// for an empty operator or a missing side, and also when the node factory throws, for
        /// example on an int compared with a double, because those factories require matching
        /// operand types.
        /// </summary>
        private static Expression GetExpressionOperator(object operatorValue, object tagValue, object compareValue, bool isBasicRule)
        {
            Expression comparison = null;
            if (string.IsNullOrEmpty((string)operatorValue) || tagValue == null || compareValue == null)
                return comparison;

            var left = (Expression)tagValue;
            var right = (Expression)compareValue;
            try
            {
                // Expression.LessThan and its siblings are not defined for strings, so ordering
                // between two strings goes through string.Compare(a, b) and checks the sign of the
                // result against 0.
                bool bothStrings = left.Type.Name == "String" && right.Type.Name == "String";
                switch ((string)operatorValue)
                {
                    case "<":
                    case "Less Than":
                        if (bothStrings)
                            comparison = Expression.LessThan(Expression.Call(typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) }), left, right), Expression.Constant(0));
                        else
                            comparison = Expression.LessThan(left, right);
                        break;
                    case ">":
                    case "Greater Than":
                        if (bothStrings)
                            comparison = Expression.GreaterThan(Expression.Call(typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) }), left, right), Expression.Constant(0));
                        else
                            comparison = Expression.GreaterThan(left, right);
                        break;
                    case "<=":
                    case "Less or Equals To":
                        if (bothStrings)
                            comparison = Expression.LessThanOrEqual(Expression.Call(typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) }), left, right), Expression.Constant(0));
                        else
                            comparison = Expression.LessThanOrEqual(left, right);
                        break;
                    case ">=":
                    case "Greater or Equals To":
                        if (bothStrings)
                            comparison = Expression.GreaterThanOrEqual(Expression.Call(typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) }), left, right), Expression.Constant(0));
                        else
                            comparison = Expression.GreaterThanOrEqual(left, right);
                        break;
                    case "!=":
                    case "Different Than":
                        // Inequality needs no string special case, because string defines the !=
                        // operator that Expression.NotEqual uses.
                        comparison = Expression.NotEqual(left, right);
                        break;
                    case "Contains":
                        // Contains is resolved by name on the left side's type with the right side
                        // as argument, so it works only where that type has a matching instance
                        // method, such as string.
                        comparison = Expression.Call(left, "Contains", Type.EmptyTypes, right);
                        break;
                    case "Does not Contain":
                        comparison = Expression.Not(Expression.Call(left, "Contains", Type.EmptyTypes, right));
                        break;
                    default:
                        // Any operator text not listed above, for example "=", becomes equality.
                        comparison = Expression.Equal(left, right);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the left expression's text and the error message, and
                // null is returned. The caller then tries to match the value as a parameter name.
                var source = isBasicRule ? RuntimeSource.RuleExecutionBasicRule : RuntimeSource.RuleExecutionAdvancedRule;
                var message = string.Format("Error creating comparison of property '{0}': '{1}'", tagValue, ex.Message);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, source, message);
            }
            return comparison;
        }

        /// <summary>
        /// Rewrites every '.' or ',' to the current culture's decimal separator; null or empty text
        /// returns "". Thousands separators are not kept: under a '.' culture "1,000" becomes
        /// "1.000", which double.TryParse reads as 1.
        /// </summary>
        private static string LocalizedCompareString(object text)
        {
            string value = (string)text;
            if (string.IsNullOrEmpty(value))
                return "";
            // Only cultures whose separator is exactly "," or "." are handled. For any other
            // separator the text is returned unchanged.
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (value.Contains('.'))
                    value = value.Replace('.', ',');
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (value.Contains(','))
                    value = value.Replace(',', '.');
            }
            return value;
        }

        #region Create DelegateType
        /// <summary>
        /// Chooses Func with as many inputs as there are used types, always returning bool, and
        /// keeps the list order as the argument order. Zero types or more than nine return null.
        /// </summary>
        private static Type BuildDelegateType(List<Type> typesUsed)
        {
            switch (typesUsed.Count)
            {
                case 1: return typeof(System.Func<,>).MakeGenericType(typesUsed[0], typeof(bool));
                case 2: return typeof(System.Func<,,>).MakeGenericType(typesUsed[0], typesUsed[1], typeof(bool));
                case 3: return typeof(System.Func<,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typeof(bool));
                case 4: return typeof(System.Func<,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typeof(bool));
                case 5: return typeof(System.Func<,,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typesUsed[4], typeof(bool));
                case 6: return typeof(System.Func<,,,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typesUsed[4], typesUsed[5], typeof(bool));
                case 7: return typeof(System.Func<,,,,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typesUsed[4], typesUsed[5], typesUsed[6], typeof(bool));
                case 8: return typeof(System.Func<,,,,,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typesUsed[4], typesUsed[5], typesUsed[6], typesUsed[7], typeof(bool));
                case 9: return typeof(System.Func<,,,,,,,,,>).MakeGenericType(typesUsed[0], typesUsed[1], typesUsed[2], typesUsed[3], typesUsed[4], typesUsed[5], typesUsed[6], typesUsed[7], typesUsed[8], typeof(bool));
                default: return null;
            }
        }
        #endregion

        #region Methods to Create Action Generic Expression
        /// <summary>
        /// Builds a lambda taking (ctx, T1). Its body calls the public method methodName on the T1
        /// argument with no further arguments. The ctx parameter is declared but never read. A
        /// method that returns a value is allowed, and its result is discarded by the Action.
        /// </summary>
        public static Expression<Action<T, T1>> GetActionExpression1<T, T1>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            // GetMethod looks the method up by name only. An overloaded name makes it throw
            // AmbiguousMatchException, and a missing name gives null, which then makes
            // Expression.Call throw.
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e1Ctx };
            // Parameters are named after their types' simple names. The lambda signature is ctx
            // first, then the target, then the arguments.
            return Expression.Lambda<Action<T, T1>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx);
        }

        /// <summary>
        /// Same pattern as above: the method is called on the T1 argument and receives the T2
        /// argument, so its signature must accept a T2.
        /// </summary>
        public static Expression<Action<T, T1, T2>> GetActionExpression2<T, T1, T2>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx };
            return Expression.Lambda<Action<T, T1, T2>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx);
        }

        /// <summary>
        /// The method on T1 receives the T2 and T3 arguments in that order, and ctx stays unused.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3>> GetActionExpression3<T, T1, T2, T3>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx);
        }

        /// <summary>
        /// The method on T1 receives T2 to T4 in order, so its parameter list must match that count
        /// and order.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3, T4>> GetActionExpression4<T, T1, T2, T3, T4>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            var e4Ctx = Expression.Parameter(typeof(T4), typeof(T4).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx, e4Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3, T4>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx, e4Ctx);
        }

        /// <summary>
        /// The method on T1 receives T2 to T5 in order.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3, T4, T5>> GetActionExpression5<T, T1, T2, T3, T4, T5>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            var e4Ctx = Expression.Parameter(typeof(T4), typeof(T4).Name);
            var e5Ctx = Expression.Parameter(typeof(T5), typeof(T5).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx, e4Ctx, e5Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3, T4, T5>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx, e4Ctx, e5Ctx);
        }

        /// <summary>
        /// The method on T1 receives T2 to T6 in order.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3, T4, T5, T6>> GetActionExpression6<T, T1, T2, T3, T4, T5, T6>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            var e4Ctx = Expression.Parameter(typeof(T4), typeof(T4).Name);
            var e5Ctx = Expression.Parameter(typeof(T5), typeof(T5).Name);
            var e6Ctx = Expression.Parameter(typeof(T6), typeof(T6).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3, T4, T5, T6>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx);
        }

        /// <summary>
        /// The method on T1 receives T2 to T7 in order.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3, T4, T5, T6, T7>> GetActionExpression7<T, T1, T2, T3, T4, T5, T6, T7>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            var e4Ctx = Expression.Parameter(typeof(T4), typeof(T4).Name);
            var e5Ctx = Expression.Parameter(typeof(T5), typeof(T5).Name);
            var e6Ctx = Expression.Parameter(typeof(T6), typeof(T6).Name);
            var e7Ctx = Expression.Parameter(typeof(T7), typeof(T7).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx, e7Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3, T4, T5, T6, T7>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx, e7Ctx);
        }

        /// <summary>
        /// The method on T1 receives T2 to T8 in order. This gives nine lambda parameters including
        /// ctx, the most of any builder here.
        /// </summary>
        public static Expression<Action<T, T1, T2, T3, T4, T5, T6, T7, T8>> GetActionExpression8<T, T1, T2, T3, T4, T5, T6, T7, T8>(string methodName)
        {
            var eCtx = Expression.Parameter(typeof(T), "ctx");
            var e1Ctx = Expression.Parameter(typeof(T1), typeof(T1).Name);
            var e2Ctx = Expression.Parameter(typeof(T2), typeof(T2).Name);
            var e3Ctx = Expression.Parameter(typeof(T3), typeof(T3).Name);
            var e4Ctx = Expression.Parameter(typeof(T4), typeof(T4).Name);
            var e5Ctx = Expression.Parameter(typeof(T5), typeof(T5).Name);
            var e6Ctx = Expression.Parameter(typeof(T6), typeof(T6).Name);
            var e7Ctx = Expression.Parameter(typeof(T7), typeof(T7).Name);
            var e8Ctx = Expression.Parameter(typeof(T8), typeof(T8).Name);
            MethodInfo mi1 = typeof(T1).GetMethod(methodName);
            Expression[] parms = new Expression[] { e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx, e7Ctx, e8Ctx };
            return Expression.Lambda<Action<T, T1, T2, T3, T4, T5, T6, T7, T8>>(Expression.Call(e1Ctx, mi1, parms), eCtx, e1Ctx, e2Ctx, e3Ctx, e4Ctx, e5Ctx, e6Ctx, e7Ctx, e8Ctx);
        }
        #endregion
    }
}
