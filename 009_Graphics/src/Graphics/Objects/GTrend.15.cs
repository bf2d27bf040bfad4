/*
 * Builds the chart's client-side JavaScript as one string. On page ready it sets up the plotter,
 * runs the generated addInitialPens function, attaches a right-click context menu, optionally
 * starts the cursor and passes the date tags. It then sets the grid background and wires the
 * start-date input to resizeInputTrend. For each initial pen bound to a screen tag, it emits an
 * Expr function that rebuilds the pen when the tag behind that screen tag changes, and registers
 * that function with AddExpressionToList.
 */
using Kernel;
using Kernel.Tag;
using System;
using System.Globalization;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        /// <summary>
        /// Retourne la logique HTML
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                // The object's name serves as both the JavaScript object and the element id
                // prefix, so a trend named "T1" targets "#T1_Chart".
                string div = this.Name.Text;
                string s = "\n\t\t\t$(document).ready($.scoped());";

                // Gestion du StartCursor
                string TrendBegin = "";
                bool StartCursor = TrendDefinitions.StartCursor;
                if (StartCursor)
                {
                    // Put inside the same ready call after initPlotter, so initCursor is emitted
                    // only when StartCursor is set.
                    TrendBegin = ", " + div + ".initCursor()";
                }

                // A date tag is passed only when it starts with "@"; a null value or any other
                // text becomes an empty string argument.
                s += "\n\t\t\t$(document).ready( " + div + ".idPlotter(), addInitialPens" + Name.Text + "(), " + div + ".initPlotter(), $(\"#" + div + "_Chart\").contextMenu('menu', " + div + ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'})" + TrendBegin
                     + ", " + div + ".InitDateTag('" + (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@") ? TrendDefinitions.TagInitialDate : "") + "', '" + (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@") ? TrendDefinitions.TagEndDate : "") + "')"
                     + "); ";

                s += "\n\t\t\t$(document).on(\"click\",function(){ $(\"#" + div + "_Chart\").close; });";

                s += "\n\t\t\t$(\"#" + div + "_addPen\").button().click(function () { $(\"#dialog-form\").dialog(\"open\"); });";
                s += "\n\t\t\t" + div + ".options.grid = { background:\"" + this.PlotAreaBrush.GetSelectedColorHexaWithOpacity() + "\" };";
                // If the plotter already has grid options, the chosen background colour is copied
                // into them as well.
                s += "\n\t\t\tvar _opt = " + div + ".plotter.getOptions();";
                s += "\n\t\t\tif (_opt != undefined && _opt.grid != undefined)";
                s += "\n\t\t\t\t_opt.grid.backgroundColor = " + div + ".options.grid.background;";

                // The ready call above refers to this function by name, so the name must stay
                // Name.Text-based in both places.
                s += "\n\t\t\tfunction addInitialPens" + Name.Text + "(){";
                s += BuildPenScript();
                s += "\n\t\t\t }"; //addInitialPens

                // resize on page load
                s += "\n\t\t\t$(\"#" + div + "_StartDateDuration\")";
                s += "\n\t\t\t// event handler";
                s += "\n\t\t\t.keyup(resizeInputTrend)";
                s += "\n\t\t\t// resize on page load";
                s += "\n\t\t\t.each(resizeInputTrend);";

                // Counts only emitted pens, so skipped pens leave no gaps: with three pens where
                // the second is not a screen tag, the functions are Expr_<Name>_0 and
                // Expr_<Name>_1.
                int iEvent = 0;
                foreach (Graphics.Objects.Trend.Pena pena in TrendDefinitions.InitialPens)
                {
                    bool isScreenTag = false;
                    // A leading "#" marks a screen tag outright; otherwise the tag is prefixed
                    // with "#" and kept only if its first parsed screen tag is valid against the
                    // document's screen tags.
                    if (pena.Tag.StartsWith("#"))
                    {
                        isScreenTag = true;
                    }
                    else
                    {
                        Kernel.Tag.ScreenTagEnumerator e = new ScreenTagEnumerator("#" + pena.Tag);
                        if (e.MoveNext() && e.Current.IsValid(this.ParentDocument.ScreenTags.Dic))
                            isScreenTag = true;
                        e.Dispose();
                        e = null;
                    }

                    // Pens that are not screen tags get no change handler here.
                    if (!isScreenTag) continue;

                    string screenTag = FormatScreenTag(pena.Tag);
                    if (pena.Tag.StartsWith("#"))
                        screenTag = FormatScreenTag(pena.Tag.Substring(1));

                    // Gestion du change
                    s += "\n\t\t\tvar screenTag_" + Name.Text + "_" + iEvent + " = \"undefined\"";
                    s += "\n\t\t\tfunction Expr_" + Name.Text + "_" + iEvent + "()";
                    s += "\n\t\t\t{";
                    s += "\n\t\t\t\tvar tagName = GetTagFromScreenTag('" + screenTag + "');";
                    // The last resolved tag name is cached, so the pen is recreated only when the
                    // screen tag resolves to a different tag.
                    s += "\n\t\t\t\tif(tagName == screenTag_" + Name.Text + "_" + iEvent + ")";
                    s += "\n\t\t\t\t\treturn;";
                    s += "\n\t\t\t\tscreenTag_" + Name.Text + "_" + iEvent + " = tagName;";

                    // Quotes in the description are escaped for the single-quoted literal,
                    // booleans are lowercased into JavaScript literals, and thickness uses
                    // invariant culture so the decimal separator is a point.
                    s += "\n\t\t\t\tPena" + iEvent + " = createPen('" + pena.Tag + "', " + isScreenTag.ToString().ToLower() + ", '" + pena.Description.Replace("'", "\\'")
                    + "', '#" + pena.PenColor.ToString().Substring(3) + "', '" + pena.IndexMarkerType + "', " + pena.Thickness.ToString(CultureInfo.InvariantCulture) + ", " + pena.IsInterpol.ToString().ToLower() + ", "
                    + pena.IndexLineStyle + ", " + pena.ShowInLegend.ToString().ToLower() + ", false, " + pena.SPC_Min.ToString().ToLower() + ", "
                    + pena.SPC_Max.ToString().ToLower() + ", " + pena.SPC_Average.ToString().ToLower() + ", " + pena.SPC_StandardDeviation.ToString().ToLower() + ", "
                    + pena.Spc_StandardDeviationSigma + ");";

                    // ScreenTag
                    s += "\n\t\t\t\tPena" + iEvent + ".screenTag = \"" + (pena.Tag.Contains("#") ? pena.Tag.Substring(1) : pena.Tag) + "\";";

                    s += "\n\t\t\t\t" + Name.Text + ".addPen(Pena" + iEvent + ");";
                    // SPC companion pens created with the main pen are added to the chart as well.
                    s += "\n\t\t\t\tfor(var i=0;i<Pena" + iEvent + ".spcPens.length;i++)";
                    s += "\n\t\t\t\t\t" + Name.Text + ".addPen(Pena" + iEvent + ".spcPens[i]);";
                    s += "\n\t\t\t}";

                    // The function name and the formatted screen tag are joined with "$" into one
                    // registration string.
                    s += "\n\t\t\tAddExpressionToList('Expr_" + Name.Text + "_" + iEvent + "$" + screenTag + "');\n";

                    iEvent++;

                } // END: foreach (Graphics.Objects.Trend.Pena pena in TrendDefinitions.InitialPens)

                return s;
            }
        } // END: HTMLLogics
    } // END: -- GTrend --
}
