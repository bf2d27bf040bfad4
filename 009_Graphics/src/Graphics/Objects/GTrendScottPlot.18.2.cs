/*
 * Builds the client-side script text that a trend object adds to its page. The HTMLExpressions
 * getter first writes a document-ready block that calls the object's updateHistory and initScales,
 * and, when language support is on, also sets the element's title from the tooltip text. For each
 * start or end date bound to a tag, it then adds a named function that pushes tag changes into the
 * trend and registers that function with AddExpressionToList. It finishes with a ready block built
 * from HTMLLanguageCode, followed by the base class output.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logging;
using Kernel.Logic;
using Kernel.Objects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {

        #region Properties
        /// <summary>
        /// The result is ordered as the ready block, then any tag date functions, then the language
        /// block, and finally the base class script appended last.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                string toReturn = base.HTMLExpressions;

                // Holds the per-tag date functions; start date is added before end date.
                List<string> expsToReturnInEachOneFunc = new List<string>();
                // Holds only the single document-ready fragment, so it always ends up with exactly
                // one entry.
                List<string> expsToReturnInAnotherOneFunc = new List<string>();

                string newExp = "";
                // Records whether the tooltip ready block already includes the updateHistory and
                // initScales calls, so the plain block below does not repeat them.
                bool readyAdded = false;
                if (Tooltip.LogicalExpr != null)
                {
                    // A tag-driven tooltip uses HTMLToolTipCode; readyAdded stays false, so the
                    // plain ready block is still appended after it.
                    if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                    {
                        newExp += HTMLToolTipCode;
                    }
                    else
                    {
                        if (LanguageHelper.IsLanguageEnabled)
                        {
                            if (!string.IsNullOrEmpty(Tooltip.Expression))
                            {
                                // Name.Text serves as the element id for the title and as the name
                                // of the script object whose methods are called.
                                newExp += "" +
                                    "\n\t\t\t$(document).ready(function() {\n" +
                                    "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true) +
                                    "\t\t\t\t" + Name.Text + ".updateHistory();\n" +
                                    "\t\t\t\t" + Name.Text + ".initScales();\n" +
                                    "\t\t\t});\n";
                                readyAdded = true;
                            }
                        }
                    }
                }
                // Reached when there is no tooltip, when the tooltip is tag-driven, when language
                // support is off, or when the tooltip expression is empty.
                if (!readyAdded)
                {
                    newExp += "" +
                        "\n\t\t\t$(document).ready(function() {\n" +
                        "\t\t\t\t" + Name.Text + ".updateHistory();\n" +
                        "\t\t\t\t" + Name.Text + ".initScales();\n" +
                        "\t\t\t});\n" +
                        "";
                }
                expsToReturnInAnotherOneFunc.Add(newExp);

                if (TrendDefinitions.TagInitialDate != null)
                {
                    // Only values starting with '@' are treated as tag references; any other value
                    // produces no function.
                    if (TrendDefinitions.TagInitialDate.StartsWith('@'.ToString()))
                    {
                        string funcName = ("Expr_" + Name.Text + "_TagInitialDate");
                        string tagName = "";

                        // Parse returns the script expression and reports the referenced tag name
                        // through the out parameter.
                        string tagInitialDateToUpdate = ParentDocument.Parse(TrendDefinitions.TagInitialDate, out tagName, false, false);
                        {
                            // Trailing newlines are removed so the expression can be wrapped in
                            // parentheses and closed with a semicolon on one line.
                            tagInitialDateToUpdate = tagInitialDateToUpdate.TrimEnd('\n');
                        }

                        // Registration key, for example "Expr_Trend1_TagInitialDate$T" for an
                        // object named Trend1 reading tag T.
                        string tagNameFullPath = funcName + "$" + tagName;
                        tagInitialDateToUpdate = "(" + tagInitialDateToUpdate + ");";

                        // The generated function compares the new date's locale string with the
                        // date stored on the start-date element and calls UpdateStartDate only
                        // when they differ. It sets isUpdatingTag to true around that call and
                        // clears it afterwards.
                        string newExpression = "" +
                        "\n\t\t\tfunction " + funcName + "()\n" +
                        "\t\t\t{\n" +
                        "\t\t\t\tvar startDate = " + tagInitialDateToUpdate + "\n" +
                        "\t\t\t\tvar startDateString = startDate.toLocaleString();\n" +
                        "\t\t\t\tvar currentDate = func('#" + Name.Text + "_StartDate').data('date');\n" +
                        "\t\t\t\tif(startDateString !== currentDate){\n" +
                        "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n" +
                        "\t\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate);\n" +
                        "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n" +
                        "\t\t\t\t}\n" +
                        "\t\t\t}\n" +
                        "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(tagNameFullPath) + "');\n" +
                        "";

                        expsToReturnInEachOneFunc.Add(newExpression);
                    }
                }
                if (TrendDefinitions.TagEndDate != null)
                {
                    // Mirrors the start-date handling and targets the end-date element and
                    // UpdateEndDate.
                    if (TrendDefinitions.TagEndDate.StartsWith('@'.ToString()))
                    {
                        string funcName = ("Expr_" + Name.Text + "_TagEndDate");
                        string tagName = "";

                        string tagEndDateToUpdate = ParentDocument.Parse(TrendDefinitions.TagEndDate, out tagName, false, false);
                        {
                            tagEndDateToUpdate = tagEndDateToUpdate.TrimEnd('\n');
                        }

                        string tagNameFullPath = funcName + "$" + tagName;
                        tagEndDateToUpdate = "(" + tagEndDateToUpdate + ");";

                        string newExpression = "" +
                        "\n\t\t\tfunction " + funcName + "()\n" +
                        "\t\t\t{\n" +
                        "\t\t\t\tvar endDate = " + tagEndDateToUpdate + "\n" +
                        "\t\t\t\tvar endDateString = endDate.toLocaleString();\n" +
                        "\t\t\t\tvar currentDate = func('#" + Name.Text + "_EndDate').data('date');\n" +
                        "\t\t\t\tif(endDateString !== currentDate){\n" +
                        "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n" +
                        "\t\t\t\t\t" + Name.Text + ".UpdateEndDate(endDate);\n" +
                        "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n" +
                        "\t\t\t\t}\n" +
                        "\t\t\t}\n" +
                        "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(tagNameFullPath) + "');\n" +
                        "";

                        expsToReturnInEachOneFunc.Add(newExpression);
                    }
                }

                string languageExp = "";
                string languageCode = HTMLLanguageCode;
                // HTMLLanguageCode is empty when language support is off, so no language ready
                // block is emitted in that case.
                if (!string.IsNullOrEmpty(languageCode))
                {
                    languageExp += "" +
                        "\n\t\t\t$(document).ready(function() {\n" +
                        languageCode +
                        "\t\t\t});\n";
                }

                string expsToReturnInEachOneFuncString = "";
                string expsToReturnInAnotherOneFuncString = "";

                // Concatenates the fragments in insertion order, which keeps the start-date
                // function ahead of the end-date function.
                for (int index = 0; index < expsToReturnInEachOneFunc.Count; index++)
                {
                    expsToReturnInEachOneFuncString += expsToReturnInEachOneFunc.ElementAt(index);
                }
                for (int index = 0; index < expsToReturnInAnotherOneFunc.Count; index++)
                {
                    expsToReturnInAnotherOneFuncString += expsToReturnInAnotherOneFunc.ElementAt(index);
                }

                return expsToReturnInAnotherOneFuncString + expsToReturnInEachOneFuncString + languageExp + toReturn;
            }
        }

        /// <summary>
        /// HTML code to update language
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string toReturn = "";

                // Returns one UpdateLanguage call per object when enabled, and an empty string
                // otherwise.
                if (LanguageHelper.IsLanguageEnabled)
                {
                    toReturn += "\t\t\t\t" + Name.Text + ".UpdateLanguage();\n";
                }

                return toReturn;
            }
        }
        #endregion
    }
}
