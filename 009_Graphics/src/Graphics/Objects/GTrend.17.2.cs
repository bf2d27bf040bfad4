/*
 * Builds a script text that creates one pen per initial trend pen and adds it, with its SPC
 * companion pens, to the chart object named by Name.Text. Pens are numbered Pena1, Pena2 and so on
 * in list order. A pen counts as enabled when its tag starts with "#" or resolves to a valid
 * screen tag. Enabled pens are wrapped in an if(GetKey(...) >= 0) block, and the others are
 * emitted unconditionally with enabled set to false.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        private string BuildPenScript()
        {
            var str = "";

            var penNumber = 1;
            // With no initial pens the method returns an empty string.
            if (TrendDefinitions.InitialPens.Count > 0)
            {
                foreach (var pen in TrendDefinitions.InitialPens)
                {
                    var enabled = false;

                    // Tags already prefixed with "#" are enabled without checking them against the
                    // screen tags.
                    if (pen.Tag.StartsWith("#"))
                    {
                        enabled = true;
                    }
                    else
                    {
                        // Only the first enumerated tag is checked against the document's screen
                        // tag dictionary.
                        var enumerator = new Kernel.Tag.ScreenTagEnumerator($"#{pen.Tag}");
                        if (enumerator.MoveNext() && enumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                        {
                            enabled = true;
                        }
                        enumerator.Dispose();
                    }

                    var indent = "";

                    if (enabled)
                    {
                        var tag = FormatScreenTag(pen.Tag);
                        if (pen.Tag.StartsWith("#"))
                        {
                            // The leading "#" is stripped before formatting.
                            tag = FormatScreenTag(pen.Tag.Substring(1));
                        }

                        str = $"{str}\n\t\t\t\tif(GetKey(\"{tag}\") >= 0)";
                        str = $"{str}\n\t\t\t\t{{";
                        indent = "\t";
                    }

                    // Quotes in the description are escaped for the quoted literal. Substring(3)
                    // drops the first three characters of the color string, so "#FF112233" becomes
                    // "#112233". Thickness uses the invariant culture so it always has a "."
                    // decimal point.
                    str = $"{str}\n{indent}\t\t\t\tPena{penNumber.ToString()} = createPen('{pen.Tag}', {enabled.ToString().ToLower()}, '{pen.Description.Replace("'", "\\'")}', '#{pen.PenColor.ToString().Substring(3)}', '{(int)pen.IndexMarkerType}', {Convert.ToString(pen.Thickness, System.Globalization.CultureInfo.InvariantCulture)}, {pen.IsInterpol.ToString().ToLower()}, {(int)pen.IndexLineStyle}, {pen.ShowInLegend.ToString().ToLower()}, false, {pen.SPC_Min.ToString().ToLower()}, {pen.SPC_Max.ToString().ToLower()}, {pen.SPC_Average.ToString().ToLower()}, {pen.SPC_StandardDeviation.ToString().ToLower()}, {(int)pen.Spc_StandardDeviationSigma});";

                    str = $"{str}\n{indent}\t\t\t\t{Name.Text}.addPen(Pena{penNumber.ToString()});";
                    str = $"{str}\n{indent}\t\t\t\tfor(var i=0;i<Pena{penNumber.ToString()}.spcPens.length;i++)";
                    str = $"{str}\n{indent}\t\t\t\t\t{Name.Text}.addPen(Pena{penNumber.ToString()}.spcPens[i]);";

                    if (enabled)
                    {
                        // Closes the GetKey block opened for enabled pens.
                        str = $"{str}\t\t\t\t}}";
                    }

                    penNumber++;
                }
            }

            return str;
        }
    }
}
