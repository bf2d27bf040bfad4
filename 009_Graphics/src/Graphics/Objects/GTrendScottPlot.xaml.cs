/*
 * Builds the script text that creates the trend's pens from the initial pen definitions and adds
 * them to the trend object named by Name.Text. Each pen becomes a createPen call stored in a
 * numbered variable, followed by addPen calls for the pen and for each of its spcPens. Pens tied
 * to screen tags are wrapped in a GetKey check, so the script adds them only when that key lookup
 * returns zero or more.
 */
using Graphics.Objects.Trend;
using System;
#pragma warning disable CS1591

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        string TrendDefinition()
        {
            string dfn = "";
            int i = 1;
            // With no initial pens the method returns an empty string.
            if (TrendDefinitions.InitialPens.Count > 0)
            {
                foreach (Pena pen in TrendDefinitions.InitialPens)
                {
                    bool multiPen = false;
                    if (pen.Tag.StartsWith("#"))
                    {
                        multiPen = true;
                    }
                    else
                    {
                        // Only the first enumerated screen tag is tested against the document's
                        // screen tag dictionary.
                        var enumerator = new Kernel.Tag.ScreenTagEnumerator("#" + pen.Tag);
                        if (enumerator.MoveNext() && enumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                            multiPen = true;
                        enumerator.Dispose();
                    }
                    string lf = "";
                    if (multiPen)
                    {
                        string scrtag;
                        // The leading "#" is removed before formatting, so both tag forms produce
                        // the same GetKey argument.
                        if (pen.Tag.StartsWith("#"))
                            scrtag = FormatScreenTag(pen.Tag.Substring(1));
                        else
                            scrtag = FormatScreenTag(pen.Tag);
                        dfn += "\n\t\t\t\tif(GetKey(\"" + scrtag + "\") >= 0)";
                        dfn += "\n\t\t\t\t{";
                        // This extra tab indents the pen lines one level inside the emitted if
                        // block.
                        lf = "\t";
                    }
                    // Single quotes in the description are escaped with a backslash. Substring(3)
                    // drops the first three characters of the color string. Thickness uses the
                    // invariant culture, so 1.5 is always written as "1.5".
                    dfn += "\n" + lf + "\t\t\t\tPena" + i + " = createPen('" + pen.Tag
                        + "', " + multiPen.ToString().ToLower() + ", '" +
                        pen.Description.Replace("'", "\\'")
                        + "', '#" + pen.PenColor.ToString().Substring(3) + "', '" + pen.IndexMarkerType + "', "
                        + pen.Thickness.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + pen.IsInterpol.ToString().ToLower() + ", "
                        + pen.IndexLineStyle + ", " + pen.ShowInLegend.ToString().ToLower() + ", false, "
                        + pen.SPC_Min.ToString().ToLower() + ", " + pen.SPC_Max.ToString().ToLower() + ", "
                        + pen.SPC_Average.ToString().ToLower() + ", " + pen.SPC_StandardDeviation.ToString().ToLower() + ", "
                        + pen.Spc_StandardDeviationSigma + ");";
                    dfn += "\n" + lf + "\t\t\t\t" + Name.Text + ".addPen(Pena" + i + ");";
                    dfn += "\n" + lf + "\t\t\t\tfor(var i=0;i<Pena" + i + ".spcPens.length;i++)";
                    dfn += "\n" + lf + "\t\t\t\t\t" + Name.Text + ".addPen(Pena" + i + ".spcPens[i]);";
                    if (multiPen)
                        dfn += "\t\t\t\t}";
                    // The counter gives each pen its own variable name, Pena1, Pena2 and so on.
                    i++;
                }
            }
            return dfn;
        }
    }
}
