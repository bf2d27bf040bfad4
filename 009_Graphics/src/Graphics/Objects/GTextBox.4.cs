/*
 * Builds the JavaScript that a text box adds to an HTML page export, appending everything to the
 * base class's HTMLExpressions text. It first gathers dynamic code for background, text color and
 * border color; those calls also collect handler names in eventHandlers. It then emits, as needed,
 * a write-back function for the entered value, a refresh function that shows the expression's
 * value, and refresh functions for optional minimum and maximum limits. The eventHandlersCalled
 * flag ensures the collected handlers are called from at most one document-ready block. The
 * expressionWithoutScreenTag and screenTags outputs of the main parse are overwritten when the min
 * and max expressions are parsed.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Graphics.Objects
{
    public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        public override string HTMLExpressions
        {
            get
            {
                // The expression is wrapped as a JavaScript assignment before parsing; the parse
                // fills expressionWithoutScreenTag and screenTags, which decide below whether
                // refresh code is generated and which screen tags it checks.
                string expr = "var a = " + Expression.Expression + ";";
                string expressions = base.HTMLExpressions;
                string expressionWithoutScreenTag;
                List<string> screenTags;

                expr = ParentDocument.ParseWithScreenTagCalls(expr, out expressionWithoutScreenTag, out screenTags, false, false, true).TrimEnd('\n');

                // The tag type chosen here later selects float or integer formatting for the
                // displayed value and for both limits.
                string tagType = GetTagType(Expression.Expression);
                List<string> eventHandlers = new List<string>();

                // Each brush call may add handler function names to eventHandlers through the ref
                // argument; they are only called once a document-ready block is emitted further
                // down.
                expressions += Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref eventHandlers, null, false, "", "", "", "");
                expressions += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref eventHandlers, null, false, "", "", "", "");
                expressions += BorderBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "border-color", ref eventHandlers, null, false, "", "", "", "");

                bool eventHandlersCalled = false;

                // Write-back code depends on expressionHolder having a logical expression, while
                // the refresh code below depends on Expression.LogicalExpr.
                if (expressionHolder.LogicalExpr != null)
                {
                    if (Expression.AssignValueToFirstTag)
                    {
                        // A leading '#' marks a screen tag; the rest is formatted by
                        // FormatScreenTag, and a null result is skipped by the trim and
                        // concatenated as empty text.
                        if (Expression.Expression.StartsWith("#"))
                        {
                            string screenTag = FormatScreenTag(Expression.Expression.Substring(1));
                            if (screenTag != null)
                            {
                                screenTag = screenTag.Trim();
                            }

                            // The collected handlers are called here, so eventHandlersCalled is
                            // set to keep the later ready blocks from calling them a second time.
                            expressions += "\n" + "\t\t\t$(document).ready(function() {\n";
                            foreach (string eventHandler in eventHandlers)
                            {
                                expressions += "\t\t\t" + eventHandler + "();\n";
                            }
                            expressions += "\t\t\t});\n";

                            // writeScriptTagExpr sends the box's Value property to the screen tag
                            // resolved at run time.
                            expressions += "\n" + "\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
                            expressions += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
                            expressions += "\t\t\t}\n";
                            eventHandlersCalled = true;
                        }
                        else if (expressionWithoutScreenTag != string.Empty)
                        {
                            // The last '$'-separated part holds a tag path and a bit number after
                            // the last ';', e.g. "$a/b/T;3$" gives tagPath "a/b/T", bitNumber 3
                            // and lookup name "T"; int.Parse throws if the text after the last ';'
                            // is not a number.
                            string[] tagParts = expressionWithoutScreenTag.TrimEnd('$').Split('$');
                            string tagPath = tagParts[tagParts.Length - 1];
                            int bitNumber = int.Parse(tagPath.Substring(tagPath.LastIndexOf(";") + 1));
                            tagPath = tagPath.Substring(0, tagPath.LastIndexOf(";"));
                            ITag tag = TagManager.GetITag(tagPath.Substring(tagPath.LastIndexOf("/") + 1));

                            // String tags and unknown tags get no write-back code, and
                            // eventHandlersCalled stays false so the handlers are still called
                            // further down.
                            if (tag != null && tag.Type != EnumTagType.String)
                            {
                                expressions += "\n" + "\t\t\t$(document).ready(function() {\n";

                                string jsTagType;
                                // Integer and Float map to "number", Boolean to "boolean", and
                                // every other type to "object"; the result is stored on the
                                // element's tagType.
                                if (tag.Type == EnumTagType.Integer || tag.Type == EnumTagType.Float)
                                {
                                    jsTagType = "number";
                                }
                                else if (tag.Type == EnumTagType.Boolean)
                                {
                                    jsTagType = "boolean";
                                }
                                else
                                {
                                    jsTagType = "object";
                                }

                                expressions += "\t\t\t\t" + Name.Text + ".tagType = \"" + jsTagType + "\";\n";

                                foreach (string eventHandler in eventHandlers)
                                {
                                    expressions += "\t\t\t" + eventHandler + "();\n";
                                }
                                expressions += "\t\t\t});\n";

                                expressions += "\n" + "\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
                                // The write-back passes the full tag path and bit number so the
                                // value is written to that tag bit.
                                expressions += "\t\t\t\tWriteTag(\"" + tagPath + "\", " + bitNumber.ToString() + ", '" + Name.Text + "', 'Value');\n";
                                expressions += "\t\t\t}\n";
                                eventHandlersCalled = true;
                            }
                        }
                    }
                    else
                    {
                        // Without AssignValueToFirstTag the client is told explicitly not to write
                        // the value back.
                        expressions += "\n" + "\t\t\t" + Name.Text + ".AssignValueToFirstTag = false;\n";
                    }
                }

                if (Expression.LogicalExpr == null)
                {
                    // A missing logical expression leaves the expression attached to this box as
                    // its container.
                    Expression.Container = this;
                }

                if (expressionWithoutScreenTag != string.Empty && Expression.LogicalExpr != null)
                {
                    // Only the right-hand side of the generated function is kept: "var a = x + 1;"
                    // becomes "x + 1", with the trailing semicolons removed.
                    string value = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Expression.LogicalExpr.FunctionName), false, null);
                    value = value.Substring(value.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                    string eventHandlerFunctionName = "Expr_" + Name.Text + "_Text";
                    string expr_onScreen = "\t\t\tfunction " + eventHandlerFunctionName + "()\n\t\t\t{\n";
                    string indent = "";
                    // When screen tags are present, the following lines get one extra tab so they
                    // nest under the checking code emitted here.
                    expr_onScreen += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");
                    string closing = "";

                    if (screenTags.Count > 0)
                    {
                        indent = "\t";
                    }

                    // With value limits enabled, an extra block stores the current value in
                    // previousValue, and closing holds the brace that ends this block after the
                    // function's own brace.
                    if (ScriptValueLimits.Enabled)
                    {
                        StringBuilder previousValue = new StringBuilder();
                        previousValue.AppendLine($"{indent}\t\t\t{{");
                        previousValue.AppendLine($"{indent}\t\t\t\t{Name.Text}.previousValue = {value};");
                        closing = "\n" + indent + "\t\t}";
                        expr_onScreen += previousValue.ToString();
                    }

                    // The raw value is wrapped so its quality can be checked against the tag
                    // expression; Float values are then formatted with NumberOfDecimals and
                    // Integer values with the integer formatter.
                    string displayValue = $"ValueWithLowQuality({value}, '{expressionWithoutScreenTag}')";

                    if (tagType == "Float")
                    {
                        displayValue = ParseTagFloatHtml(displayValue, NumberOfDecimals.Value);
                    }
                    else if (tagType == "Integer")
                    {
                        displayValue = ParseTagIntHtml(displayValue);
                    }

                    // The element's value is set directly by element id, which is why Name.Text
                    // must match the id of the generated input.
                    expr_onScreen += indent + "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + displayValue + ";\n";
                    // The function name and the tag expression are joined by '$' and registered
                    // with AddExpressionToList.
                    expr_onScreen += indent + "\t\t\t}" + closing + "\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(eventHandlerFunctionName + "$" + expressionWithoutScreenTag) + "');\n";
                    expressions += expr_onScreen;
                }

                // Tooltip code is added only when the tooltip refers to tags, but the language
                // code and handler calls are handled whenever a tooltip expression exists.
                if (Tooltip.LogicalExpr != null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        expressions += HTMLToolTipCode;
                    }

                    string languageCode = HTMLLanguageCode;

                    // A ready block is emitted only when there are handlers or language code;
                    // handler calls are skipped if an earlier block already made them.
                    if (eventHandlers.Count > 0 || !string.IsNullOrEmpty(languageCode))
                    {
                        expressions += "\n" + "\t\t\t$(document).ready(function() {\n";

                        if (!string.IsNullOrEmpty(languageCode))
                        {
                            expressions += languageCode;
                        }

                        if (!eventHandlersCalled)
                        {
                            foreach (string eventHandler in eventHandlers)
                            {
                                expressions += "\t\t\t" + eventHandler + "();\n";
                            }
                        }

                        expressions += "\t\t\t});\n";
                    }
                }
                else if (!eventHandlersCalled && eventHandlers.Count > 0)
                {
                    // Without a tooltip expression, handlers not called earlier still need their
                    // own ready block.
                    expressions += "\n" + "\t\t\t$(document).ready(function() {\n";
                    foreach (string eventHandler in eventHandlers)
                    {
                        expressions += "\t\t\t" + eventHandler + "();\n";
                    }
                    expressions += "\t\t\t});\n";
                }

                #region Handling Min and max
                // Only the out values of this parse are used; they replace the main expression's
                // tag data for the minimum function.
                if (ScriptValueLimits.MinExpr.LogicalExpr != null)
                {
                    string minExpr = "var a = " + ScriptValueLimits.MinExpr.Expression + ";";

                    ParentDocument.ParseWithScreenTagCalls(minExpr, out expressionWithoutScreenTag, out screenTags, false, false, true);

                    // As for the main value, only the right-hand side of the generated assignment
                    // is kept.
                    minExpr = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(ScriptValueLimits.MinExpr.FunctionName), false, null);
                    minExpr = minExpr.Substring(minExpr.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                    // Types other than Float and Integer get bare parentheses, so the minimum is
                    // still a grouped JavaScript expression.
                    if (tagType == "Float")
                    {
                        minExpr = ParseTagFloatHtml(minExpr, NumberOfDecimals.Value);
                    }
                    else if (tagType == "Integer")
                    {
                        minExpr = ParseTagIntHtml(minExpr);
                    }
                    else
                    {
                        minExpr = "(" + minExpr + ")";
                    }

                    string eventHandlerFunctionName = "Expr_" + Name.Text + "_LimitMinExpr";
                    string expr_onScreen = "\t\t\tfunction " + eventHandlerFunctionName + "()\n\t\t\t{\n";
                    string indent = "";
                    expr_onScreen += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");

                    if (screenTags.Count > 0)
                    {
                        indent = "\t";
                    }

                    // Each new minimum is stored in valueLimits and the limit status is recomputed
                    // at once.
                    expr_onScreen += indent + "\t\t\t\t" + Name.Text + ".valueLimits.min = " + minExpr + ";\n";
                    expr_onScreen += indent + "\t\t\t\t" + Name.Text + ".updateLimitStatus();\n";
                    // The closing brace here gets no indent or extra closing, since this function
                    // opens no extra block.
                    expr_onScreen += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(eventHandlerFunctionName + "$" + expressionWithoutScreenTag) + "');\n";
                    expressions += expr_onScreen;
                }

                // The maximum is handled like the minimum, with its own parse, formatting and
                // refresh function writing valueLimits.max.
                if (ScriptValueLimits.MaxExpr.LogicalExpr != null)
                {
                    string maxExpr = "var a = " + ScriptValueLimits.MaxExpr.Expression + ";";

                    // This parse again overwrites expressionWithoutScreenTag and screenTags, now
                    // for the maximum expression.
                    ParentDocument.ParseWithScreenTagCalls(maxExpr, out expressionWithoutScreenTag, out screenTags, false, false, true);

                    maxExpr = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(ScriptValueLimits.MaxExpr.FunctionName), false, null);
                    maxExpr = maxExpr.Substring(maxExpr.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                    if (tagType == "Float")
                    {
                        maxExpr = ParseTagFloatHtml(maxExpr, NumberOfDecimals.Value);
                    }
                    else if (tagType == "Integer")
                    {
                        maxExpr = ParseTagIntHtml(maxExpr);
                    }
                    else
                    {
                        maxExpr = "(" + maxExpr + ")";
                    }

                    string eventHandlerFunctionName = "Expr_" + Name.Text + "_LimitMaxExpr";
                    string expr_onScreen = "\t\t\tfunction " + eventHandlerFunctionName + "()\n\t\t\t{\n";
                    string indent = "";
                    expr_onScreen += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");

                    if (screenTags.Count > 0)
                    {
                        indent = "\t";
                    }

                    // Setting the maximum also recomputes the limit status, as for the minimum.
                    expr_onScreen += indent + "\t\t\t\t" + Name.Text + ".valueLimits.max = " + maxExpr + ";\n";
                    expr_onScreen += indent + "\t\t\t\t" + Name.Text + ".updateLimitStatus();\n";
                    expr_onScreen += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(eventHandlerFunctionName + "$" + expressionWithoutScreenTag) + "');\n";
                    expressions += expr_onScreen;
                }
                #endregion

                // The result is the base expressions followed by every block appended above, in
                // the order they were built.
                return expressions;
            }
        }
    }
}
