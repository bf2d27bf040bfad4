/*
 * Generates the per-symbol JavaScript for the web export: functions that recolour the symbol's
 * fill and background from tag expressions, a document-ready block that draws the symbol, and
 * tooltip text. GetHTMLExpressions appends to the base class output, and the HTMLExpressions
 * property calls it with a null web path. The colour and tooltip steps each depend on
 * ParentDocument, which parses expressions, supplies the generated JavaScript bodies and registers
 * expression functions with their screen tags. HTMLLanguageCode separately emits a translated
 * tooltip assignment when language support is on.
 */
using System;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        #region Methods

        public string GetHTMLExpressions(string webPath)
        {
            // Generated code is appended to the base class output, so base expressions come first
            // in the page script.
            string html = base.HTMLExpressions;

            string startTag = "\t\t";
            string expression;
            string functionName;

            string screenTag;

            // The colour expression is wrapped as a JavaScript statement only so Parse can report
            // the screen tag it references; the parsed text itself is discarded here.
            expression = "var a = " + FillColor.Expression?.Expression + ";";

            bool isBackgroundColorSet = BackgroundColor.Expression != null && !string.IsNullOrWhiteSpace(BackgroundColor.Expression.Expression);
            bool isFillColorSet = FillColor.Expression != null && !string.IsNullOrWhiteSpace(FillColor.Expression.Expression);

            ParentDocument.Parse(expression, out screenTag, false, false);

            // The fill counts as dynamic when it has an expression that either references a screen
            // tag or is flagged dynamic; otherwise no fill function is emitted.
            bool isFillColorDynamic = isFillColorSet && (!string.IsNullOrWhiteSpace(screenTag) || FillColor.IsDynamic);

            if (isFillColorDynamic)
            {
                // Setting Container is done before LogicalExpr is read again, and the second check
                // still falls back to an empty string literal if it stays null.
                if (FillColor.Expression.LogicalExpr == null)
                    FillColor.Expression.Container = this;

                if (FillColor.Expression.LogicalExpr != null)
                {
                    var functionname = GenerateCsToJsFunctionName(FillColor.Expression.LogicalExpr.FunctionName);
                    expression = ParentDocument.GetJsCodeByFunctionName(functionname);
                }
                else
                {
                    expression = "\"\"";
                }

                // Keeps only the right-hand side of the generated assignment without its
                // semicolon, e.g. "var x = Foo(1);" becomes "Foo(1)"; with no '=' IndexOf gives
                // -1, so the whole text is kept.
                expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });
                functionName = "Expr_" + Name.Text + "_Fillcolor";
                html += "\n";
                html += startTag + "function " + functionName + "()\n";
                html += startTag + "{\n";

                // With a screen tag, the function reads the current value and applies it only when
                // the expression yields something other than undefined.
                if (!string.IsNullOrWhiteSpace(screenTag))
                {
                    html += startTag + "\tvar exprFillColor_" + Name.Text + " = " + expression + ";\n";
                    html += startTag + "\tif(exprFillColor_" + Name.Text + " !== undefined) {\n";

                    // Each ScriptTagValues[GetKey(...)] lookup is rewritten into a
                    // ReadTag(GetKey(...)) call, used as a fallback when the cached value is
                    // missing.
                    if (expression.Contains("ScriptTagValues[GetKey("))
                    {
                        int pos = expression.IndexOf("ScriptTagValues[GetKey(");

                        while (pos >= 0)
                        {
                            // The closing bracket is searched after a tag terminator that follows
                            // the opening quote, so a ']' inside the quoted key is not taken as
                            // the end.
                            int iQuote = expression.IndexOf("\"", pos);
                            if (iQuote >= 0)
                            {
                                int iLast = expression.IndexOf("]", expression.IndexOfAny(Kernel.Helpers.Constants.TagTerminators, iQuote + 1));
                                if (iLast >= 0)
                                {
                                    // Offset 16 skips the length of "ScriptTagValues[", so
                                    // ScriptTagValues[GetKey("T;0")] becomes
                                    // ReadTag(GetKey("T;0")).
                                    var exr = "ReadTag(" + expression.Substring(pos + 16, (iLast - (pos + 16))) + ")";
                                    expression = expression.Remove(pos, (iLast + 1) - pos);
                                    expression = expression.Insert(pos, exr);
                                }
                            }

                            // Searching from pos + 2 moves past the replacement just inserted at
                            // pos, so the loop finds the next occurrence instead of the same one.
                            pos = expression.IndexOf("ScriptTagValues[GetKey(", pos + 2);
                        }

                        // The "----" or null value is treated as no value yet, and the ReadTag
                        // result replaces it only when it is not null.
                        html += startTag + "\t\tif(exprFillColor_" + Name.Text + " === \"----\" || exprFillColor_" + Name.Text + " === null) {\n";
                        html += startTag + "\t\t\tvar tagRealValue_" + Name.Text + " = (" + expression.Trim() + ");\n";
                        html += startTag + "\t\t\tif(tagRealValue_" + Name.Text + " !== null) \n";
                        html += startTag + "\t\t\t\texprFillColor_" + Name.Text + " = tagRealValue_" + Name.Text + ";\n";
                        html += startTag + "\t\t}\n";
                    }

                    html += startTag + "\t\tchangeSymbolFillcolor" + Name.Text + "(";
                    html += "exprFillColor_" + Name.Text + ".toString());\n";
                    html += startTag + "\t}\n";
                }
                else if (FillColor.IsDynamic)
                {
                    // Without a screen tag the raw expression is used directly, and a leading '#'
                    // marks a screen tag name that is turned into a ScriptTagValues lookup for its
                    // ";0" key.
                    string symbolfillcolor = FillColor.Expression.Expression;

                    if (symbolfillcolor.StartsWith('#'))
                        symbolfillcolor = "ScriptTagValues[GetKey(GetTagFromScreenTag('" + FormatScreenTag(symbolfillcolor.Substring(1)) + "') + \";0\")]";

                    html += startTag + "\tchangeSymbolFillcolor" + Name.Text + "((" + symbolfillcolor + ").toString());\n";
                }

                html += startTag + "}\n";

                // Only a function with a screen tag is registered, so a dynamic expression without
                // one runs just from the document-ready block.
                if (screenTag != string.Empty)
                    html += startTag + "AddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + screenTag) + "', true);\n";
            }

            expression = "var a = " + BackgroundColor.Expression?.Expression + ";";
            expression = ParentDocument.Parse(expression, out screenTag, false, false).TrimEnd('\n');

            // Background colour follows the same dynamic rule as the fill, using the screen tag
            // from this second parse.
            bool isBackgroundColorDynamic = isBackgroundColorSet && (!string.IsNullOrWhiteSpace(screenTag) || BackgroundColor.IsDynamic);

            if (isBackgroundColorDynamic)
            {
                // Unlike the fill branch, this one does no ReadTag rewriting and registers without
                // the second argument.
                if (screenTag != string.Empty)
                {
                    if (BackgroundColor.Expression.LogicalExpr == null)
                        BackgroundColor.Expression.Container = this;

                    if (BackgroundColor.Expression.LogicalExpr != null)
                    {
                        var functionname = GenerateCsToJsFunctionName(BackgroundColor.Expression.LogicalExpr.FunctionName);
                        expression = ParentDocument.GetJsCodeByFunctionName(functionname);
                    }
                    else
                    {
                        expression = "\"\"";
                    }
                    expression = expression.Substring(expression.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                    functionName = "Expr_" + Name.Text + "_BackgroundColor";
                    html += startTag + "function " + functionName + "()\n";
                    html += startTag + "{\n";
                    html += startTag + "\tvar exprBackgroundColor_" + Name.Text + " = " + expression + ";\n";
                    html += startTag + "\tif(exprBackgroundColor_" + Name.Text + " !== undefined)\n";
                    html += startTag + "\t\tchangeSymbolBackgroundColor" + Name.Text + "(";
                    html += "exprBackgroundColor_" + Name.Text + ".toString());\n";
                    html += startTag + "}\n";
                    html += startTag + "AddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + screenTag) + "');\n";
                }
                else if (BackgroundColor.IsDynamic)
                {
                    // The '#' prefix is handled the same way as for the fill colour.
                    string symbolbackgroundcolor = BackgroundColor.Expression.Expression;

                    if (symbolbackgroundcolor.StartsWith('#'))
                        symbolbackgroundcolor = "ScriptTagValues[GetKey(GetTagFromScreenTag('" + FormatScreenTag(symbolbackgroundcolor.Substring(1)) + "') + \";0\")]";

                    // This function is not registered with AddExpressionToList, so it runs only
                    // from the document-ready block.
                    functionName = "Expr_" + Name.Text + "_BackgroundColor";
                    html += startTag + "function " + functionName + "()\n";
                    html += startTag + "{\n";
                    html += startTag + "\tchangeSymbolBackgroundColor" + Name.Text + "(";
                    html += "(" + symbolbackgroundcolor + ").toString());\n";
                    html += startTag + "}\n";
                }
            }

            // Symbol drawing is emitted only when a symbol title is selected; the path is the
            // category joined with the file name of the selected symbol.
            if (!string.IsNullOrEmpty(Config.SelectedSymbolTitle))
            {
                string symbolPath = Config.SelectedSymbolCategory + "\\" + System.IO.Path.GetFileName(Config.SelectedSymbolPath);

                TryGenerateSymbol(Config.SelectedSymbolTitle, symbolPath, fillBrush.SelectedBrush.ToString(), backgroundBrush.SelectedBrush.ToString(), colorMode.SelectedIndex, flipCombo.SelectedIndex, stretchSymbolCombo.SelectedIndex, webPath);
                html += "\n" + startTag + "$(document).ready(function() {\n";

                // Dynamic colour functions draw the symbol with their current values, so
                // updateLayout with the static brushes is emitted only when neither colour is
                // dynamic.
                if (isBackgroundColorDynamic | isFillColorDynamic)
                {
                    if (isFillColorDynamic)
                        html += startTag + "\tExpr_" + Name.Text + "_Fillcolor();\n";

                    if (isBackgroundColorDynamic)
                        html += startTag + "\tExpr_" + Name.Text + "_BackgroundColor();\n";
                }
                else
                {
                    // Backslashes in the symbol path are turned into forward slashes for use in
                    // the page.
                    html += startTag + "\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + symbolPath.Replace("\\", "/") + "\", \"" + FillColor.SelectedBrush.ToString() + "\", \"" + backgroundBrush.SelectedBrush.ToString() + "\", " + colorMode.SelectedIndex.ToString() + ", " + flipCombo.SelectedIndex.ToString() + ", " + Stretch.SelectedIndex.ToString() + ");\n";
                }

                html += startTag + "});\n";
            }

            // A tooltip bound to a tag uses HTMLToolTipCode; a plain text tooltip is translated on
            // page load only when language support is on.
            if (Tooltip.LogicalExpr != null)
            {
                if (Tooltip.LogicalExpr.HasTagExpression)
                {
                    html += HTMLToolTipCode;
                }
                else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    html += "\n\t\t\t$(document).ready(function() {\n";
                    // Backslashes and single quotes are escaped so the text fits inside a
                    // single-quoted JavaScript string, e.g. It's becomes It\'s.
                    html += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = GetLanguageValue('" + Tooltip.Expression.Replace("\\", "\\\\").Replace("'", "\\'") + "');\n";
                    html += "\t\t\t});\n";
                }
            }

            return html;
        }
        #endregion

        public override string HTMLExpressions
        {
            get
            {
                // No web path is passed, which TryGenerateSymbol receives as null.
                return GetHTMLExpressions(null);
            }
        }

        public override string HTMLLanguageCode
        {
            get
            {
                string name = Name.Text;
                string html = "";
                string screenTag = Tooltip.Expression;
                // Without tooltip text or language support there is nothing to translate, so an
                // empty string is returned.
                if ((string.IsNullOrEmpty(screenTag)) || (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled))
                {
                    return html;
                }

                // The language expression is built on demand before HasTagExpression is read.
                if (Tooltip.LogicalExpr == null)
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                // Tag-based tooltips are left to GetHTMLExpressions; only plain text gets its
                // translated value assigned to the element's title here.
                if (!Tooltip.LogicalExpr.HasTagExpression)
                    html += "\t\t\t\tdocument.getElementById('" + name + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);

                return html;
            }
        }
    }
}
