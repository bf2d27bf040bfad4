/*
 * Builds the browser script that an HTML export emits for a trend, and keeps pen descriptions in
 * step with the language dictionary. HTMLExpressions puts the script together in order: the load
 * handler, with or without a tooltip, then optional functions that watch start and end date tags,
 * then a scale-icon function, then the language block from HTMLLanguageCode. The base class's
 * script goes last. The error check and the validation both combine the base result with the trend
 * definitions and the brushes.
 */
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Microsoft.Research.DynamicDataDisplay.Internationalization;
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region HTML Layout

        public override string HTMLExpressions
        {
            get
            {

                // The base script is read first but appended at the end, so the trend's own
                // functions come before it in the output.
                String baseCode = base.HTMLExpressions;
                String sb = "";
                bool HasTooltip = false;

                // A tag-expression tooltip only adds HTMLToolTipCode and leaves HasTooltip false.
                // The plain-text tooltip branch sets the title inside its own ready handler.
                if (Tooltip.LogicalExpr != null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        sb += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !String.IsNullOrEmpty(Tooltip.Expression))
                    {
                        sb += "\n\t\t\t$(document).ready(function() {\n";
                        sb += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        sb += "\t\t\t\t" + Name.Text + ".updateHistory();\n";
                        sb += "\t\t\t\t" + Name.Text + ".autoScale();\n";
                        sb += "\t\t\t});\n";
                        // The ready handler above already calls updateHistory and autoScale, so
                        // this flag stops the default handler below from calling them a second
                        // time.
                        HasTooltip = true;
                    }
                }

                // This runs whenever the plain-text tooltip branch did not, including the
                // tag-expression case, so the page calls updateHistory and autoScale exactly once
                // on load.
                if (HasTooltip == false)
                {
                    sb += "\n\t\t\t$(document).ready(function() {\n" +
                    "\t\t\t\t" + Name.Text + ".updateHistory();\n" +
                    "\t\t\t\t" + Name.Text + ".autoScale();\n" +
                    "\t\t\t});\n";
                }

                // Only a value starting with "@" counts as a tag expression; any other value
                // produces no watcher function. Parse returns the script for the value and reports
                // the tags it reads through initialTags.
                if (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@"))
                {
                    String initialFunction = "Expr_" + Name.Text + "_TagInitialDate";
                    String initialTags;
                    String initialDate = ParentDocument.Parse(TrendDefinitions.TagInitialDate, out initialTags, false, false).TrimEnd('\n');
                    // The function name and its tags are joined with "$" for AddExpressionToList.
                    // For a trend named Trend1 the name is Expr_Trend1_TagInitialDate, followed by
                    // "$" and the parsed tags.
                    String initialExpression = initialFunction + "$" + initialTags;
                    initialDate = "(" + initialDate + ");";

                    // The generated function compares startDate.toLocaleString() with the date
                    // stored on the #Name_StartDate element. When they differ, UpdateStartDate
                    // runs while isUpdatingTag is true.
                    String initialCode = "\n\t\t\tfunction " + initialFunction + "()\n\t\t\t{\n" +
                    "\t\t\t\tvar startDate = " + initialDate + "\n" +
                    "\t\t\t\tvar startDateString = startDate.toLocaleString();\n" +
                    "\t\t\t\tvar currentDate = func('#" + Name.Text + "_StartDate').data('date');\n" +
                    "\t\t\t\tif(startDateString !== currentDate){\n" +
                    "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n" +
                    "\t\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate);\n" +
                    "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n" +
                    "\t\t\t\t}\n" +
                    "\t\t\t\t" + Name.Text + ".UpdateStartDate(startDate)\n";
                    initialCode += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(initialExpression) + "');\n";

                    sb += initialCode;
                }

                // Mirrors the start-date block for the end date, using #Name_EndDate and
                // UpdateEndDate. The script variable keeps the name startDate.
                if (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@"))
                {
                    String endFunction = "Expr_" + Name.Text + "_TagEndDate";
                    String endTags;
                    String endDate = ParentDocument.Parse(TrendDefinitions.TagEndDate, out endTags, false, false).TrimEnd('\n');
                    String endExpression = endFunction + "$" + endTags;
                    endDate = "(" + endDate + ");";

                    String endCode = "\n\t\t\tfunction " + endFunction + "()\n\t\t\t{\n" +
                    "\t\t\t\tvar startDate = " + endDate + "\n" +
                    "\t\t\t\tvar startDateString = startDate.toLocaleString();\n" +
                    "\t\t\t\tvar currentDate = func('#" + Name.Text + "_EndDate').data('date');\n" +
                    "\t\t\t\tif(startDateString !== currentDate){\n" +
                    "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = true;\n" +
                    "\t\t\t\t\t" + Name.Text + ".UpdateEndDate(startDate);\n" +
                    "\t\t\t\t\t" + Name.Text + ".isUpdatingTag = false;\n" +
                    "\t\t\t\t}\n" +
                    "\t\t\t\t" + Name.Text + ".UpdateEndDate(startDate)\n";
                    endCode += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(endExpression) + "');\n";

                    sb += endCode;
                }

                String trendName = Name.Text;
                // Emits a global function named after the trend, for example
                // Trend1_ChangeScaleIcon. It sets the button image and the localized title from
                // the current showYAxisProp value, then calls showYAxis.
                sb += "\tfunction " + trendName + "_ChangeScaleIcon()\n" +
                "\t{\n" +
                "\t\tvar button = document.getElementById('" + trendName + "_showYAxis');\n" +
                "\t\tif(" + trendName + ".showYAxisProp) {\n" +
                "\t\t\tbutton.style.backgroundImage = \"url(./htmlImages/MultiScales.png)\";\n" +
                "\t\t\tbutton.title = \"" + StringTable.Trend_Menu_MultipleScales + "\";\n" +
                "\t\t}\n" +
                "\t\telse {\n" +
                "\t\t\tbutton.style.backgroundImage = \"url(./htmlImages/SingleScale.png)\";\n" +
                "\t\t\tbutton.title = \"" + StringTable.Trend_Menu_SingleScale + "\";\n" +
                "\t\t}\n" +
                "\t\t" + trendName + ".showYAxis();\n" +
                "\t}\n";

                String languageCode = HTMLLanguageCode;

                // The language ready block is added only when HTMLLanguageCode returns text, which
                // happens only while languages are enabled.
                if (!String.IsNullOrEmpty(languageCode))
                {
                    sb += "\n\t\t\t$(document).ready(function() {\n" +
                    languageCode +
                    "\t\t\t});\n";
                }

                return sb + baseCode;
            }

        }

        public override string HTMLLanguageCode
        {
            get
            {
                // Returns a single UpdateLanguage call when languages are enabled, and an empty
                // string otherwise. HTMLExpressions wraps this text in a ready handler.
                String sb = "";

                Boolean isEnabled = LanguageHelper.IsLanguageEnabled;

                if (isEnabled)
                    sb += "\t\t\t\t" + Name.Text + ".UpdateLanguage();\n";

                return sb;
            }
        }

        public override void UpdateLanguageExpression()
        {
            GTrend trend = this;
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // Pen descriptions that are empty, contain '@' (tag expressions) or contain '#'
                // are skipped. Every other description is added to the language dictionary.
                foreach (Pena initialPen in trend.TrendDefinitions.InitialPens)
                {
                    if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled || string.IsNullOrEmpty(initialPen.Description))
                    {
                        continue;
                    }

                    if (initialPen.Description.Contains('@'))
                    {
                        continue;
                    }
                    else if (!initialPen.Description.Contains('#'))
                    {
                        Kernel.Helpers.LanguageHelper.UpdateLanguageDictionary(initialPen.Description);
                    }
                }
            }

            // The base update runs whether or not languages are enabled.
            base.UpdateLanguageExpression();
        }

        public override string getIndex()
        {
            // Returns the fixed key "trend" for every trend instance.
            return "trend";
        }

        #endregion

        public override bool HasError
        {
            get
            {
                // The trend reports an error if the base object, the trend definitions or any of
                // the three brushes reports one.
                return base.HasError || trendDefinitions.HasError || backgroundBrush.HasError || plotAreaBrush.HasError || toolbarBrush.HasError;
            }
        }

        public override void UpdateLanguageChanged()
        {
            GTrend trend = this;
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
            {
                // Each pen description is replaced in place by its value from the language
                // dictionary. The base update runs only inside this enabled branch.
                foreach (Pena initialPen in trend.TrendDefinitions.InitialPens)
                    initialPen.Description = Kernel.Helpers.LanguageHelper.GetLanguageValue(initialPen.Description);
                base.UpdateLanguageChanged();
            }
        }

        public override bool Validate(ref List<MessageData> errors, String fileName = "", string filePath = "")
        {
            // The non-short-circuit & makes every Validate call run, so all of them add their
            // messages to errors even after an earlier one fails. Each message is labelled with
            // its section name and the trend's name.
            bool returnValue = base.Validate(ref errors, fileName) &
                                trendDefinitions.Validate("", ref errors, "Trend Configuration", Name.Text, fileName) &
                                backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName)
                               & plotAreaBrush.Validate("", ref errors, "PlotAreaBrush", Name.Text, fileName);

            return returnValue;
        }

    }
}
