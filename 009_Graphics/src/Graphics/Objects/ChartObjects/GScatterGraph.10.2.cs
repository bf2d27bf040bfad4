/*
 * Builds a scatter graph's HTML expression text from the base graph's text, appending a newline
 * only when historical data is on and the start-date selector index is 1.
 */
using ConfigSuite;
using ConfigSuite.Interfaces;
using Kernel;
using System;
using System.Linq;
using System.Runtime.Serialization;
using WPFHelpers;

namespace Graphics.Objects.ChartObjects;
[DataContract(Name = "GScatterGraph", Namespace = "Graphics.Objects.ChartObjects")]
[AttributeHelper.AttributeDisplayName("DisplayName_GScatterGraph")]
public class GScatterGraph : GAbstractGraph
{
	public override string HTMLExpressions
	{
		get
		{
			string text = base.HTMLExpressions;
			// Only the start-date branch sets this, so an end index of 1 alone adds no newline.
			bool flag = false;
			if (Config.HistoricalData.Value)
			{
				if (Config.HistoricalDataDates.IndexCBStart == 1)
				{
					flag = true;
					string text2 = Config.HistoricalDataDates.TagNameStartDate;
					if (text2.StartsWith("@"))
					{
						text2.Append('#');
					}
					if (text2.StartsWith('#'))
					{
						// Strips one leading '#', e.g. "#T1" becomes "T1".
						text2 = text2.Substring(1);
					}
				}
				if (Config.HistoricalDataDates.IndexCBEnd == 1)
				{
					string text3 = Config.HistoricalDataDates.TagNameEndDate;
					if (text3.StartsWith("@"))
					{
						text3 += "#";
					}
					if (text3.StartsWith('#'))
					{
						text3 = text3.Substring(1);
					}
				}
			}
			if (flag)
			{
				text += "\n";
			}
			return text;
		}
	}
}
