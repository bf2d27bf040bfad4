/*
 * Builds a script fragment that creates one pen per initial trend pen with createPen and adds it,
 * plus each of its spcPens, to the object named by Name.Text. A pen counted as a screen tag is
 * only added when GetKey finds its formatted key at run time.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Tag;

namespace Graphics.Objects;

public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
{
	/// <summary>
	/// Returns an empty string when there are no initial pens; otherwise each generated line starts
	/// with a newline and tab indentation.
	/// </summary>
	private string BuildPenScript()
	{
		var text = "";
		if (TrendDefinitions.InitialPens.Count > 0)
		{
			// Numbers the script variables Pena0, Pena1 and so on in list order, so each pen gets
			// its own name.
			var num = 0;
			foreach (var pena in TrendDefinitions.InitialPens)
			{
				// Set for a screen tag: a leading '#', or a name the enumerator finds valid in this document.
				var flag = false;
				string text2;
				if (!pena.Tag.StartsWith("#"))
				{
					// The enumerator gets the tag with a '#' prepended, so an unprefixed name can
					// still match a screen tag.
					var screenTagEnumerator = new ScreenTagEnumerator("#" + pena.Tag);
					text2 = FormatScreenTag(pena.Tag);
					using (screenTagEnumerator)
					{
						while (screenTagEnumerator.MoveNext())
						{
							if (screenTagEnumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
							{
								flag = true;
								break;
							}
						}
					}
				}
				else
				{
					// A tag with a leading '#' is a screen tag; the key passed to GetKey omits the '#'.
					flag = true;
					text2 = FormatScreenTag(pena.Tag.Substring(1));
				}

				// Single quotes in the description are escaped so the quoted literal stays intact.
				// The first three characters of the colour text are dropped before '#' is
				// prepended. Thickness uses the invariant culture, so the decimal separator is
				// always '.'.
				text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "Pena" + num + " = createPen('" + pena.Tag + "', " + flag.ToString().ToLower() + ", '" + pena.Description.Replace("'", "\\'") + "', '#" + pena.PenColor.ToString().Substring(3) + "', '" + pena.IndexMarkerType + "', " + pena.Thickness.ToString(CultureInfo.InvariantCulture) + ", " + pena.IsInterpol.ToString().ToLower() + ", " + pena.IndexLineStyle + ", " + pena.ShowInLegend.ToString().ToLower() + ", false, " + pena.SPC_Min.ToString().ToLower() + ", " + pena.SPC_Max.ToString().ToLower() + ", " + pena.SPC_Average.ToString().ToLower() + ", " + pena.SPC_StandardDeviation.ToString().ToLower() + ", " + pena.Spc_StandardDeviationSigma + ");";
				if (flag)
				{
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "if(GetKey(\"" + text2 + "\") >= 0)";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "{";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "\t" + "\t" + Name.Text + ".addPen(Pena" + num + ");";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "\t" + "\t" + "for(var i=0;i<Pena" + num + ".spcPens.length;i++)";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "\t" + "\t" + "\t" + Name.Text + ".addPen(Pena" + num + ".spcPens[i]);";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "}";
				}
				else
				{
					// Non-screen-tag pens are added unconditionally, with no GetKey check.
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + Name.Text + ".addPen(Pena" + num + ");";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "for(var i=0;i<Pena" + num + ".spcPens.length;i++)";
					text = text + "\n" + "\t" + "\t" + "\t" + "\t" + "\t" + Name.Text + ".addPen(Pena" + num + ".spcPens[i]);";
				}

				num++;
			}
		}

		return text;
	}
}
