using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics.Objects;
public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
{
#if false // repeat of GTrend.5.2.cs
	/// <summary>
	/// Returns 0.0 both when the pen is missing and when standard deviation is off, so zero alone
	/// doesn't show a failure.
	/// </summary>
	public double GetPenSPCDevPositive(string tagName)
	{
		Pena pena = FindPen(tagName);
		if (pena == null)
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RunTime, string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation));
			return 0.0;
		}
		if (!pena.SPC_StandardDeviation)
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RunTime, string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation));
			return 0.0;
		}
		return pena.SpcDevPosValue;
	}

	public double GetPenSPCDevNegative(string tagName)
	{
		Pena pena = FindPen(tagName);
		if (pena == null)
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RunTime, string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation));
			return 0.0;
		}
		if (!pena.SPC_StandardDeviation)
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RunTime, string.Format(StringTable.Pen_SPC_NotConfigured, tagName, StringTable.SPC_StandardDeviation));
			return 0.0;
		}
		return pena.SpcDevNegValue;
	}

	/// <summary>
	/// Returns the first pen whose tag matches, ignoring case, or null.
	/// </summary>
	private Pena FindPen(string str)
	{
		if (str == null)
		{
			return null;
		}
		foreach (IPena pen in suiteTrend.trendObject.Penas)
		{
			Pena result = (Pena)pen;
			if (result.Tag.ToUpper().Equals(str.ToUpper()))
			{
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// The tag match here is exact and case-sensitive, unlike FindPen and RemovePen. When no pen
	/// has this tag, the flag goes to SetPenProperty instead of the chart.
	/// </summary>
	public void HidePen(string tagName, bool isHide)
	{
		if (tagName == null)
		{
			return;
		}
		IPena iPena = suiteTrend.trendObject.Penas.FirstOrDefault((IPena p) => p.Tag == tagName);
		if (iPena == null)
		{
			SetPenProperty(tagName, "isHide", isHide);
		}
		else
		{
			suiteTrend.trendObject.HidePen(iPena, isHide);
		}
	}

	public void RemovePen(string tagName)
	{
		if (tagName == null)
		{
			return;
		}
		// Matches are collected first because removing inside this loop would change the
		// collection being enumerated. Every pen whose tag matches, ignoring case, is removed.
		List<IPena> list = new List<IPena>();
		foreach (Pena pena in suiteTrend.trendObject.Penas)
		{
			if (pena.Tag.ToUpper().Equals(tagName.ToUpper()))
			{
				list.Add(pena);
			}
		}
		foreach (Pena item in list)
		{
			suiteTrend.trendObject.RemovePen(item);
		}
	}
#endif

	public void RemoveAllPens()
	{
		List<IPena> list = new List<IPena>();
		foreach (Pena pen in suiteTrend.trendObject.Penas)
		{
			list.Add(pen);
		}
		foreach (Pena item in list)
		{
			suiteTrend.trendObject.RemovePen(item);
		}
	}

	/// <summary>
	/// Before the chart loads, the date is kept in a field; afterwards it goes straight to the live
	/// trend.
	/// </summary>
	public void UpdateInitialDate(DateTime date)
	{
		if (!suiteTrend.IsLoaded)
		{
			initialDate = date;
		}
		else
		{
			suiteTrend.trendObject.InitialDate = date;
		}
	}

	public void UpdateEndDate(DateTime date)
	{
		if (!suiteTrend.IsLoaded)
		{
			endDate = date;
		}
		else
		{
			suiteTrend.trendObject.EndDate = date;
		}
	}

	public void UpdateDuration(TimeSpan duration)
	{
		if (!suiteTrend.IsLoaded)
		{
			this.duration = duration;
		}
		else
		{
			suiteTrend.trendObject.Duration = duration;
		}
	}

	/// <summary>
	/// legendText and interval are stored whether or not the chart has loaded; duration and end
	/// date are applied the same way as in UpdateDuration and UpdateEndDate.
	/// </summary>
	public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag = "", int interval = 2)
	{
		legendText = isPreparedPensTag;
		this.interval = interval;
		if (suiteTrend.IsLoaded)
		{
			suiteTrend.trendObject.Duration = duration;
			suiteTrend.trendObject.EndDate = date;
			return;
		}
		this.duration = duration;
		endDate = date;
	}

	/// <summary>
	/// Both the stored definition and the live trend are updated, then the viewport redraws its
	/// scales.
	/// </summary>
	public void ShowSingleScale()
	{
		trendDefinitions.ShowMultipleScales = false;
		suiteTrend.trendObject.ShowMultipleScales = false;
        suiteTrend.trendObject.Plotter.Viewport.UpdateMultipleScales();
	}

	public void ShowMultipleScales()
	{
		trendDefinitions.ShowMultipleScales = true;
		suiteTrend.trendObject.ShowMultipleScales = true;
        suiteTrend.trendObject.Plotter.Viewport.UpdateMultipleScales();
	}
}
