/*
 * Builds, as one string, the client-side jQuery script that sets up a web trend chart named after
 * the control's Name text. A ready handler runs the setup calls in a fixed order: plotter id and
 * refresh time, initial pens, brushes, plotter, scales and context menu. Grid and autocomplete
 * setup, the addInitialPens function and the input-resize handlers follow. For each initial pen
 * that resolves to a screen-tag expression, it emits an Expr_ function and registers it with
 * AddExpressionToList, so the pen is swapped whenever the expression resolves to another tag.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Memento;
using System.Windows;

namespace Graphics.Objects
{
    /// <summary>
    /// Displays a trend on a web client
    /// </summary>
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region Methods 
        
        /// <summary>
        /// Html logic
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string id_Control = Name.Text;
                string rString = "\n\t\t\t$(document).ready($.scoped());";
                string optPlotterConfiguration = "";
                string plotterInitScales = "";
                string inputTrend = "";

                if (TrendDefinitions.StartCursor)
                {
                    optPlotterConfiguration = ", " + id_Control + ".initCursor()";
                }

                // Only tag settings beginning with "@" are passed on, minus that prefix; anything
                // else becomes an empty string, so "@StartTag" and "Start" give 'StartTag' and ''.
                inputTrend = ", " + id_Control + ".InitDateTag('" + (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@") ? TrendDefinitions.TagInitialDate.Substring(1) : "") + "', '" + (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@") ? TrendDefinitions.TagEndDate.Substring(1) : "") + "')";

                string gridColor = "\"" + GridColor.GetSelectedColorHexaWithOpacity() + "\"";
                string fontColor = "\"" + FontColor.GetSelectedColorHexaWithOpacity() + "\"";

                #region Tags

                // Hiding the pen area puts ResizePenArea first in the ready call, ahead of plotter
                // creation.
                if (!TrendDefinitions.ShowPenArea)
                {
                    plotterInitScales = Name.Text + ".ResizePenArea(), ";
                }

                #endregion

                // The arguments of this ready call run left to right, so the plotter id and
                // refresh time are set before pens, brushes, plotter and scales. The
                // addInitialPens function it calls is a function declaration added later in this
                // script.
                rString += "\n\t\t\t$(document).ready( " + plotterInitScales + id_Control + ".idPlotter(" + refreshTime.Value + "), addInitialPens" + Name.Text + "(), " + id_Control + ".InitBrushes(" + gridColor + ", " + fontColor + "), " + id_Control + ".initPlotter(), " + id_Control + ".initScales(), $(\"#" + id_Control + "_Chart\").contextMenu('menu', " + id_Control + ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'})" + optPlotterConfiguration + inputTrend + "); ";

                rString += "\n\t\t\t$(document).on(\"click\",function(){ $(\"#" + id_Control + "_Chart\").close; });";
                rString += "\n\t\t\t$(\"#" + id_Control + "_addPen\").button().click(function () { const trendId = $(this).attr(\"trend-id\"); $(\"#dialog-form\").data(\"trend-id\", trendId).dialog(\"open\"); });";

                // The background goes into the control's options for later plotter creation, and
                // the script below also copies it into the current plotter's grid options if a
                // plotter already exists.
                rString += "\n\t\t\t" + id_Control + ".options.grid = { background:\"" + PlotAreaBrush.GetSelectedColorHexaWithOpacity() + "\" };";
                rString += "\n\t\t\tvar _opt;";
                rString += "\n\t\t\tif(" + id_Control + ".plotter != undefined)";
                rString += "\n\t\t\t\t_opt = " + id_Control + ".plotter.getOptions();";
                rString += "\n\t\t\tif (_opt != undefined && _opt.grid != undefined)";
                rString += "\n\t\t\t\t_opt.grid.backgroundColor = " + id_Control + ".options.grid.background;";

                rString += BuildAutocompleteScript();
                rString += "\n\t\t\t";

                // A paused start still draws the plotter once when the document is ready.
                if (trendDefinitions.StartPaused)
                {
                    rString += "\n\t\t\t$(document).ready(function(){ " + Name.Text + ".plotter.draw(); });\n";
                }

                // The function name carries the control name, so several trend controls on one
                // page each get their own function.
                rString += "\n\t\t\tfunction addInitialPens" + Name.Text + "(){";
                rString += BuildAddInitialPensScript();
                rString += "\n\t\t\t }";

                #region event handler

                // The start-date/duration input is resized on every keyup and once for each
                // matched element at load.
                rString += "\n\t\t\t$(\"#" + id_Control + "_StartDateDuration\")";
                rString += "\n\t\t\t// event handler";
                rString += "\n\t\t\t.keyup(" + id_Control + ".ResizeInputTrend)";
                rString += "\n\t\t\t// resize on page load";
                rString += "\n\t\t\t.each(" + id_Control + ".ResizeInputTrend);";

                #endregion event handler

                #region Pens

                // j is only incremented for pens that pass the expression check, so Pena and Expr_
                // indices run 0, 1, 2… over those pens alone.
                int j = 0;
                foreach (Pena pen in TrendDefinitions.InitialPens)
                {
                    bool isExpression = false;

                    // A tag counts as an expression if it starts with "#", or if "#" plus the tag
                    // yields a first screen tag that is valid in the parent document's screen-tag
                    // dictionary.
                    if (pen.Tag.StartsWith("#"))
                    {
                        isExpression = true;
                    }
                    else
                    {
                        Kernel.Tag.ScreenTagEnumerator enumerator = new Kernel.Tag.ScreenTagEnumerator("#" + pen.Tag);
                        if (enumerator.MoveNext() && enumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                        {
                            isExpression = true;
                        }
                        enumerator.Dispose();
                    }

                    if (!isExpression)
                        continue;

                    string screenTag;

                    if (pen.Tag.StartsWith("#"))
                        screenTag = FormatScreenTag(pen.Tag.Substring(1));
                    else
                        screenTag = FormatScreenTag(pen.Tag);

                    string tagname = $"{Name.Text}_{j}";

                    // Holds the tag name the expression resolved to last time; it starts as the
                    // string "undefined".
                    rString += "\n\t\t\tvar screenTag_" + tagname + " = \"undefined\"";
                    rString += $"\n\t\t\tfunction Expr_{tagname}()";
                    rString += "\t\t\t\t{";
                    rString += $"\n\t\t\t\tvar tagName = GetTagFromScreenTag('{screenTag}');";
                    // When the expression resolves to the tag already shown, nothing changes.
                    // Otherwise the earlier pen is removed, the new name is stored, and a pen for
                    // the new tag is created.
                    rString += $"\n\t\t\t\tif(tagName == screenTag_{tagname})";
                    rString += "\n\t\t\t\t\treturn;";
                    rString += $"\n\t\t\t\tif(screenTag_{tagname} !== undefined)\n";
                    rString += $"\n\t\t\t\t{Name.Text}.RemovePen(screenTag_{tagname}, '{Name.Text}' + screenTag_{tagname});\n";
                    rString += $"\n\t\t\t\tscreenTag_{Name.Text}_{j} = tagName;";
                    // The description has its single quotes escaped to fit the quoted JS literal.
                    // The thickness uses the invariant culture so the decimal separator is always
                    // ".". Booleans are lowercased into JS literals.
                    rString += "\n\t\t\t\tPena" + j + " = createPen('" + pen.Tag + "', " + isExpression.ToString().ToLower() + ", '" + pen.Description.Replace("'", "\\'") + "', '#" + pen.PenColor.ToString().Substring(3) + "', '" + pen.IndexMarkerType + "', " + pen.Thickness.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + pen.IsInterpol.ToString().ToLower() + ", " + pen.IndexLineStyle + ", " + pen.ShowInLegend.ToString().ToLower() + ", false, " + pen.SPC_Min.ToString().ToLower() + ", " + pen.SPC_Max.ToString().ToLower() + ", " + pen.SPC_Average.ToString().ToLower() + ", " + pen.SPC_StandardDeviation.ToString().ToLower() + ", " + pen.Spc_StandardDeviationSigma + ");";
                    rString += "\n\t\t\t\tPena" + j + ".screenTag = \"" + (pen.Tag.Contains("#") ? pen.Tag.Substring(1) : pen.Tag) + "\";";
                    rString += "\n\t\t\t\t" + Name.Text + ".addPen(Pena" + j + ");";
                    // Each SPC pen built by createPen is also added as a separate pen on the
                    // plotter.
                    rString += $"\n\t\t\t\tfor(var i=0;i<Pena{j}.spcPens.length;i++)";
                    rString += $"\n\t\t\t\t\t{Name.Text}.addPen(Pena{j}.spcPens[i]);";
                    // After one second the scales are rebuilt for the newly resolved tag only.
                    rString += "\n\t\t\t\tsetTimeout(function () {";
                    rString += "\n\t\t\t\t\tvar pens = [];";
                    rString += "\n\t\t\t\t\tpens.push(tagName);";
                    rString += $"\n\t\t\t\t\t{Name.Text}.initScales(pens);";
                    rString += "\n\t\t\t\t}, 1000);";
                    rString += "\n\t\t\t}";
                    // The registered entry joins the function name and the formatted screen tag
                    // with "$", e.g. Expr_Trend1_0$ plus that screen tag.
                    rString += $"\n\t\t\tAddExpressionToList('Expr_{Name.Text}_{j}${screenTag}');\n";

                    j++;
                }

                #endregion

                return rString;
            }
        }

        #endregion Methods
    }
}
