using System.Collections.ObjectModel;
using System.Globalization;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
{
    #region HTML

    public override string HTMLLogics
    {
        get
        {
            string name = Name.Text;
            string text2 = "\n\t\t\t$(document).ready($.scoped());";
            string text = "";
            if (TrendDefinitions.StartCursor)
            {
                text = ", " + name + ".initCursor()";
            }
            string initialDate = (TrendDefinitions.TagInitialDate != null && TrendDefinitions.TagInitialDate.StartsWith("@")) ? TrendDefinitions.TagInitialDate : "";
            string endDate = (TrendDefinitions.TagEndDate != null && TrendDefinitions.TagEndDate.StartsWith("@")) ? TrendDefinitions.TagEndDate : "";
            string arg = ", " + name + ".InitDateTag('" + initialDate + "', '" + endDate + "')";
            text2 += "\n\t\t\t$(document).ready( " + name + ".idPlotter(), addInitialPens" + Name.Text + "(), " + name + ".initPlotter(), $(\"#" + name + "_Chart\").contextMenu('menu', " + name + ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'})" + text + arg + "); ";
            text2 = text2 + "\n\t\t\t$(document).on(\"click\",function(){ $(\"#" + name + "_Chart\").close; });";
            text2 += $"\n\t\t\t$(\"#{name}_addPen\").button().click(function () {{ $(\"#dialog-form\").dialog(\"open\"); }});";
            text2 += $"\n\t\t\t{name}.options.grid = {{ background:\"{PlotAreaBrush.GetSelectedColorHexaWithOpacity(null, null, null)}\" }};";
            text2 += $"\n\t\t\tvar _opt = {name}.plotter.getOptions();";
            text2 = text2 + "\n\t\t\tif (_opt != undefined && _opt.grid != undefined)\n\t\t\t\t_opt.grid.backgroundColor = " + name + ".options.grid.background;";
            text2 += "\n\t\t\tfunction addInitialPens" + Name.Text + "(){";
            text2 += BuildPenScript();
            text2 += "\n\t\t\t }";
            text2 += $"\n\t\t\t$(\"#{name}_StartDateDuration\")";
            text2 += "\n\t\t\t// event handler";
            text2 += "\n\t\t\t.keyup(resizeInputTrend)";
            text2 += "\n\t\t\t// resize on page load";
            text2 += "\n\t\t\t.each(resizeInputTrend);";
            int num = 0;
            foreach (Pena item in (Collection<Pena>)TrendDefinitions.InitialPens)
            {
                bool flag = false;
                if (item.Tag.StartsWith("#"))
                {
                    flag = true;
                }
                else
                {
                    using ScreenTagEnumerator screenTagEnumerator = new ScreenTagEnumerator("#" + item.Tag);
                    if (screenTagEnumerator.MoveNext() && screenTagEnumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    continue;
                }
                string value = FormatScreenTag(item.Tag);
                if (item.Tag.StartsWith("#"))
                {
                    value = FormatScreenTag(item.Tag.Substring(1));
                }
                text2 += $"\n\t\t\tvar screenTag_{Name.Text}_{num} = \"undefined\"";
                text2 += $"\n\t\t\tfunction Expr_{Name.Text}_{num}()";
                text2 += "\n\t\t\t{";
                text2 = text2 + "\n\t\t\t\tvar tagName = GetTagFromScreenTag('" + value + "');";
                text2 = text2 + "\n\t\t\t\tif(tagName == screenTag_" + Name.Text + "_" + num + ")";
                text2 += "\n\t\t\t\t\treturn;";
                text2 = text2 + "\n\t\t\t\tscreenTag_" + Name.Text + "_" + num + " = tagName;";
                text2 = text2 + "\n\t\t\t\tPena" + num + " = createPen('" + item.Tag + "', " + flag.ToString().ToLower() + ", '" + item.Description.Replace("'", "\\'") + "', '#" + item.PenColor.ToString().Substring(3) + "', '" + item.IndexMarkerType + "', " + item.Thickness.ToString(CultureInfo.InvariantCulture) + ", " + item.IsInterpol.ToString().ToLower() + ", " + item.IndexLineStyle + ", " + item.ShowInLegend.ToString().ToLower() + ", false, " + item.SPC_Min.ToString().ToLower() + ", " + item.SPC_Max.ToString().ToLower() + ", " + item.SPC_Average.ToString().ToLower() + ", " + item.SPC_StandardDeviation.ToString().ToLower() + ", " + item.Spc_StandardDeviationSigma + ");";
                text2 = text2 + "\n\t\t\t\tPena" + num + ".screenTag = \"" + ((!item.Tag.Contains("#")) ? item.Tag : item.Tag.Substring(1)) + "\";";
                text2 = text2 + "\n\t\t\t\t" + Name.Text + ".addPen(Pena" + num + ");";
                text2 = text2 + "\n\t\t\t\tfor(var i=0;i<Pena" + num + ".spcPens.length;i++)";
                text2 = text2 + "\n\t\t\t\t\t" + Name.Text + ".addPen(Pena" + num + ".spcPens[i]);";
                text2 = text2 + "\n\t\t\t}";
                text2 += "\n\t\t\tAddExpressionToList('Expr_" + Name.Text + "_" + num + "$" + value + "');\n";
                num++;
            }
            return text2;
        }
    }

    #endregion
}
