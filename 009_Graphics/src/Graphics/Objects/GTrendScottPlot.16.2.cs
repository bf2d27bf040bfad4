/*
 * Generates script text that recreates the trend's initial pens: for each pen it emits a createPen
 * call and registers that pen and its SPC pens on the object named Name.Text, guarded by GetKey
 * when the tag is valid.
 */
using Graphics.Objects.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using Kernel;
using Kernel.Tag;
using System.Drawing;
using System.ComponentModel;
using Graphics.Objects.Trend;

using ScottPlot;
using System.Drawing.Drawing2D;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, INumberOfDecimals
	{
		private string BuildPenScript()
		{
			string temp = "";
			// Numbers the script variables from one, so the third pen becomes Pena3.
			int i = 1;
			bool valid;
			string indent;
			if (TrendDefinitions.InitialPens.Count != 0)
			{
				foreach (Pena pena in TrendDefinitions.InitialPens)
				{
					valid = false;
					// Tags starting with "#" count as valid without a lookup; other tags must
					// resolve as screen tags.
					if (pena.Tag.StartsWith("#"))
						valid = true;
					else
					{
						ScreenTagEnumerator screenTags = new ScreenTagEnumerator("#" + pena.Tag);
						if (screenTags.MoveNext() && screenTags.Current.IsValid(ParentDocument.ScreenTags.Dic))
							valid = true;
						screenTags.Dispose();
					}
					indent = "";
					if (valid)
					{
						string formattedTag = FormatScreenTag(pena.Tag);

						// Strips the "#" so the guard key uses the bare tag.
						if (pena.Tag.StartsWith("#"))
							formattedTag = FormatScreenTag(pena.Tag.Substring(1));
						temp += "\n\t\t\t\tif(GetKey(\"" + formattedTag + "\") >= 0)";
						temp += "\n\t\t\t\t{";
						// Valid pens get one extra tab so their lines sit inside the guard block.
						indent = "\t";
					}
					// Booleans become lowercase script literals, single quotes in the description
					// are escaped, and thickness prints with a dot, e.g. 1.5.
					temp += "\n" + indent + "\t\t\t\tPena" + i + " = createPen('" + pena.Tag + "', " + valid.ToString().ToLower() + ", '" + pena.Description.Replace("'", "\\'") + "', '#" + pena.PenColor.ToString().Substring(3) + "', '" + pena.IndexMarkerType + "', " + pena.Thickness.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + pena.IsInterpol.ToString().ToLower() + ", " + pena.IndexLineStyle + ", " + pena.ShowInLegend.ToString().ToLower() + ", false, " + pena.SPC_Min.ToString().ToLower() + ", " +  pena.SPC_Max.ToString().ToLower() + ", " + pena.SPC_Average.ToString().ToLower() + ", " + pena.SPC_StandardDeviation.ToString().ToLower() + ", " + pena.Spc_StandardDeviationSigma + ");";
					temp += "\n" + indent + "\t\t\t\t" + Name.Text + ".addPen(Pena" + i + ");";
					temp += "\n" + indent + "\t\t\t\tfor(var i=0;i<Pena" + i + ".spcPens.length;i++)";
					temp += "\n" + indent + "\t\t\t\t\t" + Name.Text + ".addPen(Pena" + i + ".spcPens[i]);";
					if (valid)
						temp += "\t\t\t\t}";
					i++;
				}
			}
			// Empty when there are no initial pens.
			return temp;
		}
	}
}
