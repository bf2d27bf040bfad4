/*
 * Generates the client-side JavaScript that drives a symbol on the exported web page. It appends
 * to the base class's expression script a fill-colour function and a background-colour function
 * when their expressions parse to tag code or are marked dynamic, and registers tag-driven ones
 * with AddExpressionToList. When a symbol is selected in Config, it also produces the symbol file
 * and a document-ready block that either runs those functions or lays the symbol out statically,
 * then adds tooltip script. HTMLExpressions delegates to GetHTMLExpressions with a null web path,
 * while HTMLLanguageCode separately emits the translated title for tooltips without tag
 * expressions.
 */
using System.IO;
using Kernel.Helpers;
using Kernel.Logic;

namespace Graphics.Objects
{
    public partial class GSymbol : AbstractGObjectWithActionRotatable
    {
        /// <summary>
        /// Returns the base script plus the generated code; webPath is only forwarded to
        /// TryGenerateSymbol. Fill colour is handled before background because both share
        /// parsedCode, which each Parse call overwrites.
        /// </summary>
        public string GetHTMLExpressions(string webPath)
        {
            // Reads the base class property, not this class's override, so calling this from
            // HTMLExpressions does not recurse.
            string codeHTMLScript = base.HTMLExpressions;
            string indent = "\t\t";
            string parsedCode;

            // The expression is wrapped as a JavaScript assignment so Parse sees a whole
            // statement; when FillColor.Expression is null the text becomes "var a = ;". Only the
            // out value parsedCode is used afterwards.
            string jsCode = "var a = " + FillColor.Expression?.Expression + ";";

            bool hasBackgroundColorExpression = BackgroundColor.Expression != null &&
                                                !string.IsNullOrWhiteSpace(BackgroundColor.Expression.Expression);

            bool hasFillColorExpression = FillColor.Expression != null &&
                                          !string.IsNullOrWhiteSpace(FillColor.Expression.Expression);

            ParentDocument.Parse(jsCode, out parsedCode, false, false);

            // A fill function is written when the expression has text and either Parse found tag
            // code or the colour is marked dynamic; with neither, no fill script or ready call is
            // produced.
            bool generateFillColorCode = hasFillColorExpression &&
                                         (!string.IsNullOrWhiteSpace(parsedCode) || FillColor.IsDynamic);

            if (generateFillColorCode)
            {
                if (FillColor.Expression.LogicalExpr == null)
                {
                    // The container is set only when no logical expression exists yet; the next
                    // statement re-reads LogicalExpr to choose between the generated function and
                    // an empty string literal.
                    FillColor.Expression.Container = this;
                }

                string functionCode = FillColor.Expression.LogicalExpr != null
                      ? ParentDocument.GetJsCodeByFunctionName(
                          GenerateCsToJsFunctionName(
                              ((ILogicalUnit)FillColor.Expression.LogicalExpr).FunctionName),
                          false, null) : "\"\"";

                // Keeps only the right-hand side of the generated assignment, so "var x = f(t);"
                // becomes "f(t)". The fallback literal has no '=', so IndexOf gives -1, the cut
                // starts at 0, and the two quote characters stay whole.
                functionCode = functionCode.Substring(functionCode.IndexOf('=') + 1).Trim().TrimEnd(';');

                string functionName = "Expr_" + Name.Text + "_Fillcolor";

                codeHTMLScript += "\n";
                codeHTMLScript += indent + "function " + functionName + "()\n";
                codeHTMLScript += indent + "{\n";

                // Tag-driven branch: the value is computed from functionCode, and
                // changeSymbolFillcolor<Name> is called only when that value is not undefined.
                if (!string.IsNullOrWhiteSpace(parsedCode))
                {
                    codeHTMLScript += indent + "\tvar exprFillColor_" + Name.Text + " = " + functionCode + ";\n";
                    codeHTMLScript += indent + "\tif(exprFillColor_" + Name.Text + " !== undefined) {\n";

                    // When the code reads tags through ScriptTagValues, a copy of it is rewritten
                    // to use ReadTag and used as a fallback when the cached value is "----" or
                    // null; the copy already written above keeps the cache lookup.
                    if (functionCode.Contains("ScriptTagValues[GetKey("))
                    {
                        int tagIndex = functionCode.IndexOf("ScriptTagValues[GetKey(");

                        while (tagIndex >= 0)
                        {
                            int quoteIndex = functionCode.IndexOf("\"", tagIndex);
                            if (quoteIndex >= 0)
                            {
                                // The closing bracket is searched after the first tag terminator
                                // past the opening quote, so a ']' inside the quoted key is passed
                                // over.
                                int endIndex = functionCode.IndexOf("]", functionCode.IndexOfAny(Constants.TagTerminators, quoteIndex + 1));
                                if (endIndex >= 0)
                                {
                                    // Offset 16 is the length of "ScriptTagValues[", so the slice
                                    // starts at "GetKey(" and stops before ']':
                                    // ScriptTagValues[GetKey("T;0")] becomes
                                    // ReadTag(GetKey("T;0")).
                                    string readTagCode = "ReadTag(" + functionCode.Substring(tagIndex + 16, endIndex - (tagIndex + 16)) + ")";
                                    // Removes the whole lookup including its ']' and inserts the
                                    // ReadTag call at the same position.
                                    functionCode = functionCode.Remove(tagIndex, endIndex + 1 - tagIndex);
                                    functionCode = functionCode.Insert(tagIndex, readTagCode);
                                }
                            }

                            // Searching again from tagIndex + 2 moves past the match just handled,
                            // whether or not it was replaced, so each pass advances and the loop
                            // ends.
                            tagIndex = functionCode.IndexOf("ScriptTagValues[GetKey(", tagIndex + 2);
                        }

                        codeHTMLScript += indent + "\t\tif(exprFillColor_" + Name.Text + " === \"----\" || exprFillColor_" + Name.Text + " === null) {\n";
                        codeHTMLScript += indent + "\t\t\tvar tagRealValue_" + Name.Text + " = (" + functionCode.Trim() + ");\n";
                        codeHTMLScript += indent + "\t\t\tif(tagRealValue_" + Name.Text + " !== null) \n";
                        codeHTMLScript += indent + "\t\t\t\texprFillColor_" + Name.Text + " = tagRealValue_" + Name.Text + ";\n";
                        codeHTMLScript += indent + "\t\t}\n";
                    }

                    codeHTMLScript += indent + "\t\tchangeSymbolFillcolor" + Name.Text + "(";
                    codeHTMLScript += "exprFillColor_" + Name.Text + ".toString());\n";
                    codeHTMLScript += indent + "\t}\n";
                }
                else if (FillColor.IsDynamic)
                {
                    // With no tag code, the raw expression text itself is placed inside the
                    // generated JavaScript as the colour value.
                    string fillExpression = FillColor.Expression.Expression;

                    if (fillExpression.StartsWith('#'))
                    {
                        // A leading '#' marks a screen tag: "#Level" becomes a ScriptTagValues
                        // lookup keyed by GetTagFromScreenTag of FormatScreenTag("Level") plus
                        // ";0".
                        fillExpression = "ScriptTagValues[GetKey(GetTagFromScreenTag('" + FormatScreenTag(fillExpression.Substring(1)) + "') + \";0\")]";
                    }

                    codeHTMLScript += indent + "\tchangeSymbolFillcolor" + Name.Text + "((" + fillExpression + ").toString());\n";
                }

                codeHTMLScript += indent + "}\n";

                // Only functions whose expression parsed to tag code are registered, as
                // name$parsedCode passed through ParseAddExpressionTags; the trailing true is the
                // one difference from the background registration below.
                if (parsedCode != string.Empty)
                {
                    codeHTMLScript += indent + "AddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName + "$" + parsedCode) + "', true);\n";
                }
            }

            jsCode = "var a = " + BackgroundColor.Expression?.Expression + ";";
            // This Parse overwrites parsedCode, so every fill-colour decision above must already
            // be made.
            jsCode = ParentDocument.Parse(jsCode, out parsedCode, false, false).TrimEnd('\n');

            // Same rule as for the fill colour: text in the expression plus either tag code or the
            // dynamic flag.
            bool generateBackgroundColorCode = hasBackgroundColorExpression &&
                                               (!string.IsNullOrWhiteSpace(parsedCode) || BackgroundColor.IsDynamic);

            if (generateBackgroundColorCode)
            {
                // Unlike the fill branch, the LogicalExpr set-up and function extraction happen
                // only for tag-driven background expressions.
                if (parsedCode != string.Empty)
                {
                    if (BackgroundColor.Expression.LogicalExpr == null)
                    {
                        BackgroundColor.Expression.Container = this;
                    }

                    string backgroundColorCode = BackgroundColor.Expression.LogicalExpr != null
                      ? ParentDocument.GetJsCodeByFunctionName(
                      GenerateCsToJsFunctionName(
                          ((ILogicalUnit)BackgroundColor.Expression.LogicalExpr).FunctionName),
                      false, null) : "\"\"";

                    backgroundColorCode = backgroundColorCode.Substring(backgroundColorCode.IndexOf('=') + 1).Trim().TrimEnd(';');

                    string backgroundFunctionName = "Expr_" + Name.Text + "_BackgroundColor";

                    codeHTMLScript += indent + "function " + backgroundFunctionName + "()\n";
                    codeHTMLScript += indent + "{\n";
                    codeHTMLScript += indent + "\tvar exprBackgroundColor_" + Name.Text + " = " + backgroundColorCode + ";\n";
                    codeHTMLScript += indent + "\tif(exprBackgroundColor_" + Name.Text + " !== undefined)\n";
                    codeHTMLScript += indent + "\t\tchangeSymbolBackgroundColor" + Name.Text + "(";
                    codeHTMLScript += "exprBackgroundColor_" + Name.Text + ".toString());\n";
                    codeHTMLScript += indent + "}\n";
                    codeHTMLScript += indent + "AddExpressionToList('" + ParentDocument.ParseAddExpressionTags(backgroundFunctionName + "$" + parsedCode) + "');\n";
                }
                else if (BackgroundColor.IsDynamic)
                {
                    // The dynamic branch without tag code is written into its own background
                    // function and passes the expression as the colour.
                    string backgroundExpression = BackgroundColor.Expression.Expression;

                    // Same screen-tag rewrite as in the fill branch, e.g. "#Level" becomes a
                    // ScriptTagValues lookup.
                    if (backgroundExpression.StartsWith('#'))
                    {
                        backgroundExpression = "ScriptTagValues[GetKey(GetTagFromScreenTag('" + FormatScreenTag(backgroundExpression.Substring(1)) + "') + \";0\")]";
                    }

                    codeHTMLScript += indent + "function Expr_" + Name.Text + "_BackgroundColor()\n";
                    codeHTMLScript += indent + "{\n";
                    codeHTMLScript += indent + "\tchangeSymbolBackgroundColor" + Name.Text + "((" + backgroundExpression + ").toString());\n";
                    codeHTMLScript += indent + "}\n";
                }
            }

            // The symbol file and ready block are produced only when a symbol title is configured;
            // otherwise only the colour functions and tooltip code are returned.
            if (!string.IsNullOrEmpty(Config.SelectedSymbolTitle))
            {
                // Joins category and file name with a backslash, e.g. category Pumps and a path
                // ending in pump.svg give Pumps\pump.svg; the updateLayout call below turns it
                // into Pumps/pump.svg.
                string webSymbolAbsPath = Config.SelectedSymbolCategory + @"\" + Path.GetFileName(Config.SelectedSymbolPath);
                TryGenerateSymbol(Config.SelectedSymbolTitle, webSymbolAbsPath, fillBrush.SelectedBrush.ToString(), backgroundBrush.SelectedBrush.ToString(),
                    colorModeCombo.SelectedIndex, flipCombo.SelectedIndex, stretchCombo.SelectedIndex, webPath);

                codeHTMLScript += "\n" + indent + "$(document).ready(function() {\n";

                // When any colour function exists, the ready block runs those functions and does
                // not call updateLayout; otherwise updateLayout applies the static colours with
                // the colour mode, flip and stretch indices.
                if (generateBackgroundColorCode || generateFillColorCode)
                {
                    if (generateFillColorCode)
                    {
                        codeHTMLScript += indent + "\tExpr_" + Name.Text + "_Fillcolor();\n";
                    }

                    if (generateBackgroundColorCode)
                    {
                        codeHTMLScript += indent + "\tExpr_" + Name.Text + "_BackgroundColor();\n";
                    }
                }
                else
                {
                    codeHTMLScript += indent + "\t" + Name.Text + ".updateLayout(\"" + Config.SelectedSymbolTitle + "\", \"" + webSymbolAbsPath.Replace(@"\", @"/") + "\", \"" + FillColor.SelectedBrush.ToString() + "\", \"" + backgroundBrush.SelectedBrush.ToString() + "\", " + colorModeCombo.SelectedIndex + ", " + flipCombo.SelectedIndex + ", " + Stretch.SelectedIndex + ");\n";
                }

                codeHTMLScript += indent + "});\n";
            }

            // Tooltip script is added only when a logical expression already exists;
            // HTMLLanguageCode below creates one on demand instead.
            if (((ILogicalUnit)Tooltip.LogicalExpr) != null)
            {
                if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                {
                    // Dynamic Tooltip
                    codeHTMLScript += HTMLToolTipCode;
                }
                else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    codeHTMLScript += "\n\t\t\t$(document).ready(function() {\n";
                    // Backslashes are escaped before quotes so the backslash added for a quote is
                    // not doubled: it's becomes it\'s inside the single-quoted JavaScript string.
                    codeHTMLScript += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = GetLanguageValue('" + Tooltip.Expression.Replace("\\", "\\\\").Replace("'", "\\'") + "');\n";
                    codeHTMLScript += "\t\t\t});\n";
                }
            }

            return codeHTMLScript;
        }

        public override string HTMLExpressions
        {
            get
            {
                // Passes a null web path, which GetHTMLExpressions forwards only to
                // TryGenerateSymbol.
                return GetHTMLExpressions(null);
            }
        }

        /// <summary>
        /// Yields the title assignment for language switching, or an empty string when languages
        /// are off, the tooltip is empty, or the tooltip holds a tag expression.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string generatedCode = "";
                string tagName = Name.Text;

                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    if (Tooltip.LogicalExpr == null)
                    {
                        // Builds the logical expression from the tooltip text so HasTagExpression
                        // can be read below.
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                    }

                    // Tooltips with tag expressions are left to HTMLToolTipCode, which
                    // GetHTMLExpressions appends.
                    if (!((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                    {
                        generatedCode += "\t\t\t\tdocument.getElementById('" + tagName + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }
                }

                return generatedCode;
            }
        }
    }
}
