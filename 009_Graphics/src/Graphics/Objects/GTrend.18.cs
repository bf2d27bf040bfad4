/*
 * Builds the browser script that an HTML export emits for a trend object, and reports whether the
 * trend or its parts are in error. HTMLExpressions assembles, in order, the document-ready startup
 * code, functions that drive the start and end dates from tag expressions, a Y-axis scale toggle,
 * and language updates, then appends the base class script. HTMLLanguageCode supplies that
 * language block. UpdateLanguageExpression registers pen descriptions in the language dictionary
 * before the base registration runs.
 */
using System;
using System.Linq;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay.Internationalization;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        #region Properties

        public override string HTMLExpressions
        {
            get
            {
                // The base script is read first but appended last, so everything generated here
                // comes before it in the output.
                string expr = base.HTMLExpressions;
                string s = "";
                bool readyAdded = false;

                // The tag-expression tooltip branch leaves readyAdded false, so the plain ready
                // block below is still emitted after HTMLToolTipCode.
                if (Tooltip.LogicalExpr is not null && ((Kernel.Logic.ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                {
                    s += HTMLToolTipCode;
                }
                else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !String.IsNullOrEmpty(Tooltip.Expression))
                {
                    s += "\n\t\t\t$(document).ready(function() {\n";
                    s += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    s += "\t\t\t\t" + Name.Text + ".updateHistory();\n";
                    s += "\t\t\t\t" + Name.Text + ".autoScale();\n";
                    s += "\t\t\t});\n";
                    // Marks that updateHistory and autoScale are already inside this ready block,
                    // so the block below is skipped and they are emitted once.
                    readyAdded = true;
                }

                if (!readyAdded)
                {
                    s += "\n\t\t\t$(document).ready(function() {\n";
                    s += "\t\t\t\t" + Name.Text + ".updateHistory();\n";
                    s += "\t\t\t\t" + Name.Text + ".autoScale();\n";
                    s += "\t\t\t});\n";
                }

                // Only values starting with "@" count as tag expressions here; null or any other
                // text generates no start-date function.
                if (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@"))
                {
                    string exprName = "Expr_" + Name.Text + "_TagInitialDate";
                    // Parse returns the script for the expression and an id through exprId; the
                    // trailing newline is trimmed so the script fits inside the parentheses below.
                    // newExpr joins the function name and that id with "$".
                    string exprInitialDate = ParentDocument.Parse(TrendDefinitions.TagInitialDate, out string exprId, false, false).TrimEnd('\n');
                    string newExpr = exprName + "$" + exprId;

                    s += "\n" + "\t\t\tfunction " + exprName + "()\n" + "\t\t\t{\n";
                    s += "\t\t\t\tvar startDate = (" + exprInitialDate + ");\n";

                    //Dynamically populates start date and refreshes it when needed
                    s = s + "\t\t\t\tvar startDateString = startDate.toLocaleString();\n";
                    s = s + "\t\t\t\tvar currentDate = func('#" + Name.Text + "_StartDate').data('date');\n";
                    // The date shown in the control's data('date') is compared with the
                    // expression's locale string, and isUpdatingTag is true only around the update
                    // made when they differ.
                    s = s + "\t\t\t\tif(startDateString !== currentDate){\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate);\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n";
                    s = s + "\t\t\t\t}\n";
                    s = s + "\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate)\n";
                    // The generated function is registered by name through AddExpressionToList,
                    // after ParseAddExpressionTags processes the name-and-id string.
                    s = s + "\t\t\t}\n" + "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(newExpr) + "');\n";
                }
                // Same rule as the start date: only an end date starting with "@" produces a
                // function.
                if (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@"))
                {
                    string exprName = "Expr_" + Name.Text + "_TagEndDate";
                    string exprEndDate = ParentDocument.Parse(TrendDefinitions.TagEndDate, out string exprId, false, false).TrimEnd('\n');
                    string newExpr = exprName + "$" + exprId;

                    s += "\n" + "\t\t\tfunction " + exprName + "()\n" + "\t\t\t{\n";
                    // Holds the end-date value despite the startDate name; the function mirrors
                    // the start-date one but targets the _EndDate control and UpdateEndDate.
                    s += "\t\t\t\tvar startDate = (" + exprEndDate + ");\n";

                    s = s + "\t\t\t\tvar startDateString = startDate.toLocaleString();\n";
                    s = s + "\t\t\t\tvar currentDate = func('#" + Name.Text + "_EndDate').data('date');\n";
                    s = s + "\t\t\t\tif(startDateString !== currentDate){\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".UpdateEndDate(startDate);\n";
                    s = s + "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n";
                    s = s + "\t\t\t\t}\n";
                    s = s + "\t\t\t\t" + Name.Text + ".UpdateEndDate(startDate)\n";
                    s = s + "\t\t\t}\n" + "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(newExpr) + "');\n";
                }

                string trendName = Name.Text;
                // The generated function reads showYAxisProp before calling showYAxis, picking the
                // icon and the localized title from that earlier state.
                s += "\tfunction " + trendName + "_ChangeScaleIcon()\n";
                s += "\t{\n";
                s += "\t\tvar button = document.getElementById('" + trendName + "_showYAxis');\n";
                s += "\t\tif(" + trendName + ".showYAxisProp) {\n";
                s += "\t\t\tbutton.style.backgroundImage = \"url(./htmlImages/MultiScales.png)\";\n";
                s += "\t\t\tbutton.title = \"" + StringTable.Trend_Menu_MultipleScales + "\";\n";
                s += "\t\t}\n";
                s += "\t\telse {\n";
                s += "\t\t\tbutton.style.backgroundImage = \"url(./htmlImages/SingleScale.png)\";\n";
                s += "\t\t\tbutton.title = \"" + StringTable.Trend_Menu_SingleScale + "\";\n";
                s += "\t\t}\n";
                s += "\t\t" + trendName + ".showYAxis();\n";
                s += "\t}\n";

                string languageCode = HTMLLanguageCode;
                // Empty when language support is disabled, so no extra ready block is written.
                if (!String.IsNullOrEmpty(languageCode))
                {
                    s += "\n\t\t\t$(document).ready(function() {\n";
                    s += languageCode;
                    s += "\t\t\t});\n";
                }

                s += expr;
                return s;
            }
        }


        public override string getIndex()
        {
            // Returns the fixed key "trend" for this object type.
            return "trend";
        }
        public override string HTMLLanguageCode
        {
            get
            {
                string s = "";
                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                    s += "\t\t\t\t" + Name.Text + ".UpdateLanguage();\n";

                return s;
            }
        }

        public override void UpdateLanguageExpression()
        {
            #region Pens

            if (LanguageHelper.IsLanguageEnabled)//este codigo nao tem de estar sempre a percorrer visto que na grande maioria dos casos nos trends a lingua nao vai ser usada
                foreach (Pena pen in TrendDefinitions.InitialPens)
                {
                    if (!LanguageHelper.IsLanguageEnabled)
                        continue;

                    // Null or empty descriptions are skipped, as are descriptions containing '@'
                    // or '#'; only the remaining plain text is added to the language dictionary.
                    if (!string.IsNullOrEmpty(pen.Description))
                    {
                        if (pen.Description.Contains('@'))
                            continue;
                        else if (pen.Description.Contains('#'))
                            continue;

                        LanguageHelper.UpdateLanguageDictionary(pen.Description);
                    }
                }

            #endregion

            // Runs whether or not language support is enabled, after any pen descriptions have
            // been registered.
            base.UpdateLanguageExpression();
        }


        public override bool HasError
        {
            get
            {
                // The trend is in error if the base object, its trend definitions, or any of the
                // background, plot-area or toolbar brushes reports an error; evaluation stops at
                // the first true.
                return base.HasError || trendDefinitions.HasError || backgroundBrush.HasError || plotAreaBrush.HasError || toolbarBrush.HasError;
            }
        }

        #endregion
    }
}
