/*
 * Builds, as one string, the client-side JavaScript for a trend chart named by Name.Text. It emits
 * a document-ready chain of chart setup calls, click and context-menu bindings, and the grid
 * background colour. It then appends the tag-localization script and an addInitialPens function
 * whose body comes from BuildPenScript. Last, each initial pen whose tag passes validation gets an
 * Expr_ function that re-creates the pen when its screen tag resolves to a new tag name. Each such
 * function is registered through AddExpressionToList.
 */
using System;
using System.ComponentModel;
using Editors.PropertyObjects;
using Graphics.DataSources;
using Graphics.Dialogs;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Graphics.Tags.SPC;
using Graphics.Objects.Data;
using ConfigSuite.AttributeHelper;
using System.Collections.Generic;
using Graphics.Compilation;
using Graphics.Objects.Actions;
using Graphics.Objects.Buttons;
using System.Windows;
using System.Linq;
using Graphics.Objects.Properties;
using Microsoft.VisualBasic;
using System.Text.Json;
using ScottPlot;
using ScottPlot.Palettes;
using System.Drawing;
using AlarmsEditor;
using ScottPlot.PlotStyles;
using Memento;


namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Public Members
        public override string HTMLLogics
        {
            get
            {
                var strResult = "";

                var strTrendId = "";

                var strFontColor = "";
                var strGridColor = "";

                strTrendId = Name.Text;

                strResult = "\n\t\t\t$(document).ready($.scoped());";

                // The cursor initialisation call is appended to the ready chain only when
                // StartCursor is set; otherwise an empty string is appended.
                var strCursor = TrendDefinitions.StartCursor ? ", " + strTrendId + ".initCursor()" : "";

                // Only tags that begin with '@' are passed on, without the '@'; a null tag or any
                // other text becomes ''. For example, TagInitialDate "@Start" and TagEndDate "End"
                // give InitDateTag('Start', '').
                var strInitDates = ", " + strTrendId + ".InitDateTag('" +
                    (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@") ? TrendDefinitions.TagInitialDate.Substring(1) : "") +
                    "', '" +
                    (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@") ? TrendDefinitions.TagEndDate.Substring(1) : "") +
                    "')";

                strGridColor = "\"" + GridColor.GetSelectedColorHexaWithOpacity() + "\"";
                strFontColor = "\"" + FontColor.GetSelectedColorHexaWithOpacity() + "\"";

                // The ResizePenArea call is prepended only when the pen area is hidden; when
                // ShowPenArea is true this adds nothing.
                var strPenArea = TrendDefinitions.ShowPenArea ? "" : Name.Text + ".ResizePenArea(), ";

                // The emitted call order is fixed: idPlotter with the refresh time, the pen setup,
                // brushes from the grid and font colours, plotter, scales, the right-click context
                // menu on the _Chart element, then the optional cursor and the date tags.
                strResult += "\n\t\t\t$(document).ready( " + strPenArea + strTrendId + ".idPlotter(" + refreshTime.Value +
                    "), addInitialPens" + Name.Text + "(), " + strTrendId + ".InitBrushes(" + strGridColor + ", " + strFontColor +
                    "), " + strTrendId + ".initPlotter(), " + strTrendId + ".initScales(), $(\"#" + strTrendId +
                    "_Chart\").contextMenu('menu', " + strTrendId + ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'})" +
                    strCursor + strInitDates + "); ";

                strResult += "\n\t\t\t$(document).on(\"click\",function(){ $(\"#" + strTrendId + "_Chart\").close; });";
                strResult += "\n\t\t\t$(\"#" + strTrendId + "_addPen\").button().click(function () { const trendId = $(this).attr(\"trend-id\"); $(\"#dialog-form\").data(\"trend-id\", trendId).dialog(\"open\"); });";
                strResult += "\n\t\t\t" + strTrendId + ".options.grid = { background:\"" + PlotAreaBrush.GetSelectedColorHexaWithOpacity() + "\" };";

                strResult += "\n\t\t\tvar _opt;";

                // The configured background is copied into the live plotter options only if the
                // plotter already exists and its options carry a grid object.
                strResult += "\n\t\t\tif(" + strTrendId + ".plotter != undefined)";

                strResult += "\n\t\t\t\t_opt = " + strTrendId + ".plotter.getOptions();";

                strResult += "\n\t\t\tif (_opt != undefined && _opt.grid != undefined)";
                strResult += "\n\t\t\t\t_opt.grid.backgroundColor = " + strTrendId + ".options.grid.background;";

                strResult += ChangeTagsLocalization();

                strResult += "\n\t\t\t";

                // A paused trend still gets one draw call once the document is ready.
                if (trendDefinitions.StartPaused)
                {
                    strResult += "\n\t\t\t$(document).ready(function(){ " + Name.Text + ".plotter.draw(); });\n";
                }

                strResult += "\n\t\t\tfunction addInitialPens" + Name.Text + "(){";
                strResult += BuildPenScript();
                strResult += "\n\t\t\t }";

                strResult += "\n\t\t\t$(\"#" + strTrendId + "_StartDateDuration\")";
                strResult += "\n\t\t\t// event handler";
                strResult += "\n\t\t\t.keyup(" + strTrendId + ".ResizeInputTrend)";
                strResult += "\n\t\t\t// resize on page load";
                strResult += "\n\t\t\t.each(" + strTrendId + ".ResizeInputTrend);";

                // The index grows only for pens that pass validation, so skipped pens leave no
                // gaps in the generated ids. For example, pens A (valid), B (invalid) and C
                // (valid) become Expr_<name>_0 and Expr_<name>_1.
                int nPenIndex = 0;

                // The enumerator is walked by hand so the finally block below disposes it even if
                // string building throws.
                System.Collections.Generic.IEnumerator<Pena> enumerator = TrendDefinitions.InitialPens.GetEnumerator();

                try
                {
                    while (enumerator.MoveNext())
                    {
                        Pena pena = enumerator.Current;

                        bool bIsValid = false;

                        // A tag that already starts with '#' is accepted without any lookup.
                        if (pena.Tag.StartsWith("#"))
                        {
                            bIsValid = true;
                        }
                        else
                        {
                            // Any other tag is prefixed with '#', and only its first parsed screen
                            // tag is checked against the parent document's screen-tag dictionary.
                            ScreenTagEnumerator enumerator1 = new ScreenTagEnumerator("#" + pena.Tag);

                            try
                            {
                                if (enumerator1.MoveNext() && enumerator1.Current.IsValid(ParentDocument.ScreenTags.Dic))
                                {
                                    bIsValid = true;
                                }
                            }
                            finally
                            {
                                enumerator1?.Dispose();
                            }
                        }

                        if (!bIsValid)
                        {
                            continue;
                        }

                        // For '#' tags the localized form is built from the tag without its
                        // leading '#'.
                        string strLocalizedTag = FormatScreenTag(pena.Tag);

                        if (pena.Tag.StartsWith("#"))
                        {
                            strLocalizedTag = FormatScreenTag(pena.Tag.Substring(1));
                        }

                        string strPenId = Name.Text + "_" + nPenIndex;

                        // screenTag_<id> holds the tag name resolved on the last run. Expr_<id>
                        // returns early while the name is unchanged; otherwise it removes the old
                        // pen and builds a new one.
                        strResult += "\n\t\t\tvar screenTag_" + strPenId + " = \"undefined\"";
                        strResult += "\n\t\t\tfunction Expr_" + strPenId + "()";
                        strResult += "\t\t\t\t{";
                        strResult += "\n\t\t\t\tvar tagName = GetTagFromScreenTag('" + strLocalizedTag + "');";
                        strResult += "\n\t\t\t\tif(tagName == screenTag_" + strPenId + ")";
                        strResult += "\n\t\t\t\t\treturn;";
                        strResult += "\n\t\t\t\tif(screenTag_" + strPenId + " !== undefined)\n";
                        strResult += "\n\t\t\t\t" + Name.Text + ".RemovePen(screenTag_" + strPenId + ", '" + Name.Text + "' + screenTag_" + strPenId + ");\n";
                        strResult += "\n\t\t\t\tscreenTag_" + Name.Text + "_" + nPenIndex + " = tagName;";

                        // Every argument is emitted as a JavaScript literal. Booleans are lowered
                        // to true or false, single quotes in the description are escaped, and
                        // thickness uses the invariant culture so it always has a '.' decimal
                        // point. The colour is the text of PenColor.ToString() minus its first
                        // three characters. bIsValid is always true at this point.
                        strResult += "\n\t\t\t\tPena" + nPenIndex + " = createPen('" + pena.Tag + "', " +
                            bIsValid.ToString().ToLower() + ", '" + pena.Description.Replace("'", "\\'") + "', '#" +
                            pena.PenColor.ToString().Substring(3) + "', '" + pena.IndexMarkerType + "', " + pena.Thickness.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " +
                            pena.IsInterpol.ToString().ToLower() + ", " + pena.IndexLineStyle + ", " +
                            pena.ShowInLegend.ToString().ToLower() + ", false, " + pena.SPC_Min.ToString().ToLower() + ", " +
                            pena.SPC_Max.ToString().ToLower() + ", " + pena.SPC_Average.ToString().ToLower() + ", " +
                            pena.SPC_StandardDeviation.ToString().ToLower() + ", " + pena.Spc_StandardDeviationSigma +
                            ");";

                        // When the tag contains '#', its first character is dropped.
                        string screenTag = pena.Tag.Contains("#") ? pena.Tag.Substring(1) : pena.Tag;

                        strResult += "\n\t\t\t\tPena" + nPenIndex + ".screenTag = \"" + screenTag + "\";";

                        strResult += "\n\t\t\t\t" + Name.Text + ".addPen(Pena" + nPenIndex + ");";

                        // SPC pens created with the main pen are added after it, one by one.
                        strResult += "\n\t\t\t\tfor(var i=0;i<Pena" + nPenIndex + ".spcPens.length;i++)";
                        strResult += "\n\t\t\t\t\t" + Name.Text + ".addPen(Pena" + nPenIndex + ".spcPens[i]);";

                        // Scales are re-initialised for the new tag only after a 1000 ms delay.
                        strResult += "\n\t\t\t\tsetTimeout(function () {";
                        strResult += "\n\t\t\t\t\tvar pens = [];";
                        strResult += "\n\t\t\t\t\tpens.push(tagName);";
                        strResult += "\n\t\t\t\t\t" + Name.Text + ".initScales(pens);";
                        strResult += "\n\t\t\t\t}, 1000);";
                        strResult += "\n\t\t\t}";

                        // The registered name joins the Expr_ function name and the localized tag
                        // with '$'.
                        strResult += "\n\t\t\tAddExpressionToList('Expr_" + Name.Text + "_" + nPenIndex + "$" + strLocalizedTag + "');\n";

                        nPenIndex = nPenIndex + 1;
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }

                return strResult;
            }
        }
        #endregion Public Members
    }
}
