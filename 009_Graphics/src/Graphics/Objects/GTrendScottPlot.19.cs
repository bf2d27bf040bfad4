/*
 * Builds the JavaScript that a trend chart adds to its HTML page, ahead of the script from the
 * base class. HTMLExpressions writes a document-ready block that calls updateHistory and
 * initScales on the chart, and sets a translated tooltip there when language support is on. It
 * writes one function each for a start or end date bound to a tag expression. Each function is
 * registered with AddExpressionToList. It ends with a ready block holding the language refresh
 * from HTMLLanguageCode, which is empty when language support is off.
 */
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System.Windows;
using Graphics.Objects.Properties;
using System.Windows.Media;
using Microsoft.Win32;
using SYROZA.SymbolFactory.API;
using Brushes = System.Windows.Media.Brushes;
using Kernel.Logic;
using Kernel.Helpers;
using System.Web;
using System;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Html code and events

        public override string HTMLExpressions
        {
            get
            {
                // The base class's script is kept and appended last, so every block generated
                // below comes before it in the page.
                string text = base.HTMLExpressions;

                string negativeCode = "";

                // Records whether the tooltip branch already wrote the ready block with
                // updateHistory and initScales, so the default block below is not added a second
                // time.
                bool createReady = false;

                if (Tooltip.LogicalExpr != null)
                {
                    // A tag-driven tooltip uses HTMLToolTipCode and leaves createReady false, so
                    // the chart still gets the default ready block.
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        negativeCode += HTMLToolTipCode;
                    }
                    else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        negativeCode += "\n\t\t\t$(document).ready(function() {\n";
                        negativeCode += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        negativeCode += "\t\t\t\t" + Name.Text + ".updateHistory();\n";
                        negativeCode += "\t\t\t\t" + Name.Text + ".initScales();\n";
                        negativeCode += "\t\t\t});\n";

                        createReady = true;
                    }
                }

                if (!createReady)
                {
                    negativeCode += "\n\t\t\t$(document).ready(function() {\n";
                    negativeCode += "\t\t\t\t" + Name.Text + ".updateHistory();\n";
                    negativeCode += "\t\t\t\t" + Name.Text + ".initScales();\n";
                    negativeCode += "\t\t\t});\n";
                }

                string expression; string expressionCode;
                string tags;

                // Only a date that starts with "@" becomes a generated function; a null date or a
                // fixed date adds nothing here.
                if (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@"))
                {
                    expression = "Expr_" + Name.Text + "_TagInitialDate";
                    // Parse returns the JavaScript text of the expression and puts its tags in the
                    // out argument. Trailing newlines are trimmed so the text fits inside the
                    // parentheses of expressionCode.
                    string initialExpression = ParentDocument.Parse(TrendDefinitions.TagInitialDate, out tags, false, false).TrimEnd('\n');
                    // Joins the function name and its tags with "$", for example
                    // "Expr_Trend1_TagInitialDate$" followed by the tag list, and passes the
                    // result to ParseAddExpressionTags for registration.
                    string expressionTags = expression + "$" + tags;
                    expressionCode = "(" + initialExpression + ");";
                    string initialExpressionString = "\n\t\t\tfunction " + expression + "()\n\t\t\t{\n";
                    initialExpressionString += "\t\t\t\tvar startDate = " + expressionCode + "\n";
                    initialExpressionString += "\t\t\t\tvar startDateString = startDate.toLocaleString();\n";
                    initialExpressionString += "\t\t\t\tvar currentDate = func('#" + Name.Text + "_StartDate').data('date');\n";
                    // The new date's locale string is compared with the date stored on the
                    // start-date element. UpdateStartDate runs only when they differ, with
                    // isUpdatingTag set to true for the length of that call.
                    initialExpressionString += "\t\t\t\tif(startDateString !== currentDate){\n";
                    initialExpressionString += "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n";
                    initialExpressionString += "\t\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate);\n";
                    initialExpressionString += "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n";
                    initialExpressionString += "\t\t\t\t}\n";
                    initialExpressionString += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";

                    negativeCode += initialExpressionString;
                }

                // This mirrors the start-date block for the end date, using the _EndDate element
                // and UpdateEndDate.
                if (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@"))
                {
                    expression = "Expr_" + Name.Text + "_TagEndDate";
                    string finalExpression =
                        ParentDocument.Parse(TrendDefinitions.TagEndDate, out tags, false, false).TrimEnd('\n');
                    string expressionTags = expression + "$" + tags;
                    expressionCode = "(" + finalExpression + ");";
                    string finalExpressionString = "\n\t\t\tfunction " + expression + "()\n\t\t\t{\n";
                    finalExpressionString += "\t\t\t\tvar endDate = " + expressionCode + "\n";
                    finalExpressionString += "\t\t\t\tvar endDateString = endDate.toLocaleString();\n";
                    finalExpressionString += "\t\t\t\tvar currentDate = func('#" + Name.Text + "_EndDate').data('date');\n";
                    finalExpressionString += "\t\t\t\tif(endDateString !== currentDate){\n";
                    finalExpressionString += "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n";
                    finalExpressionString += "\t\t\t\t\t" + Name.Text + ".UpdateEndDate(endDate);\n";
                    finalExpressionString += "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n";
                    finalExpressionString += "\t\t\t\t}\n";
                    finalExpressionString += "\t\t\t}\n\t\t\tAddExpressionToList('" +
                                             ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";

                    negativeCode += finalExpressionString;
                }

                _ = Name.Text;

                string languageCode = HTMLLanguageCode;
                // An empty language code adds no ready block at all, so no empty handler is
                // written.
                if (!string.IsNullOrEmpty(languageCode))
                {
                    negativeCode += "\n\t\t\t$(document).ready(function() {\n";
                    negativeCode += languageCode;
                    negativeCode += "\t\t\t});\n";
                }

                return negativeCode + text;
            }
        }
        public override string HTMLLanguageCode
        {
            get
            {
                string code = "";
                // With language support off this returns an empty string. HTMLExpressions then
                // leaves out its language block.
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    var _ = Name.Text;
                    {
                        // Each chart instance gets one UpdateLanguage call, indented to sit inside
                        // the ready block that HTMLExpressions wraps around it.
                        code += "\t\t\t\t" + Name.Text + ".UpdateLanguage();\n";
                    }
                }
                return code;
            }
        }

        #endregion
    }
}
