/*
 * Wraps a GTrendScottPlot so that scripts can drive a trend chart. Scripts can control playback,
 * add, style and remove pens, set the time window and scale layout, read cursor values, statistics
 * and SPC figures, export data and load or save configuration. The constructor stores the one
 * wrapped object, and every method forwards to it. Most methods first check that reference for
 * null and then do nothing or return a fallback (false, 0.0, -1.0, NaN, null, or a default date or
 * time span). The AddPen, SetSPC and SetPenSPC overloads fill omitted arguments with fixed values:
 * line style 0, thickness 1.0, color "Black", interpolation on, marker 0, legend shown, SPC lines
 * off and sigma 2.
 */
using System;
using System.Collections.Generic;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Graphics.Objects.ScriptObjects
{
	public class ScriptGTrendScottPlot : ScriptAbstracGObject, IGTrendScottPlot
	{
		/// <summary>
		/// Typed reference to the wrapped trend, assigned only in the constructor; the per-method
		/// null checks keep a wrapper built around null from throwing on those calls.
		/// </summary>
		GTrendScottPlot trend = null;

		/// <summary>
		/// The same object goes to the base class for the common graphic-object behaviour and is
		/// kept here for the trend-specific calls.
		/// </summary>
		public ScriptGTrendScottPlot(GTrendScottPlot gObject) : base(gObject)
		{
			trend = gObject;
		}

		public void Pause()
		{
			if (trend != null)
			{
				trend.Pause();
			}
		}

		public void Play()
		{
			if (trend != null)
			{
				trend.Play();
			}
		}

		public void PlayNow()
		{
			if (trend != null)
			{
				trend.PlayNow();
			}
		}

		/// <summary>
		/// Each AddPen overload ends in the 13-argument trend.AddPen, whose arguments are tag,
		/// description, line style, thickness, color, interpolation, marker, legend, the four SPC
		/// flags (min, max, average, deviation) and the deviation sigma; this one turns all SPC
		/// lines off.
		/// </summary>
		public void AddPen(string tagName, string description)
		{
			if (trend != null)
			{
				trend.AddPen(tagName, description, 0, 1.0, "Black", true, 0, true, false, false, false, false, 2);
			}
		}

        /// <summary>
        /// The single showSpc flag is copied into all four SPC flags, so min, max, average and
        /// deviation lines are shown or hidden together, with sigma fixed at 2.
        /// </summary>
        public void AddPen(string tagName, string description, bool showSpc)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, 0, 1.0, "Black", true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
            }
        }

        public void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, 0, 1.0, "Black", true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// Same defaults as the two-argument overload except the caller's color string, which is
        /// passed through unchanged.
        /// </summary>
        public void AddPen(string tagName, string description, string penColor)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, 0, 1.0, penColor, true, 0, true, false, false, false, false, 2);
            }
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpc)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, 0, 1.0, penColor, true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
            }
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, 0, 1.0, penColor, true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// Full-styling overload with every SPC line off and sigma 2.
        /// </summary>
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend)
		{
			if (trend != null)
			{
				trend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, false, false, false, false, 2);
			}
		}

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc)
        {
            if (trend != null)
            {
                trend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpc, showSpc, showSpc, showSpc, 2);
            }
        }

        public void RemovePen(string tagName)
		{
			if (trend != null)
			{
				trend.RemovePen(tagName);
			}
		}

		public void RemoveAllPens()
		{
			if (trend != null)
			{
				trend.RemoveAllPens();
			}
		}

		public void HidePen(string tagName, bool isHide)
		{
			if (trend != null)
			{
				trend.HidePen(tagName, isHide);
			}
		}

		public void SetPenDescription(string tagName, string description)
		{
			if (trend != null)
			{
				trend.SetPenDescription(tagName, description);
			}
		}

		public void SetPenLineStyle(string tagName, int lineStyle)
		{
			if (trend != null)
			{
				trend.SetPenLineStyle(tagName, lineStyle);
			}
		}

		public void SetPenThickness(string tagName, double thickness)
		{
			if (trend != null)
			{
				trend.SetPenThickness(tagName, thickness);
			}
		}

		public void SetPenColor(string tagName, string penColor)
		{
			if (trend != null)
			{
				trend.SetPenColor(tagName, penColor);
			}
		}

		public void SetPenInterpolated(string tagName, bool interpol)
		{
			if (trend != null)
			{
				trend.SetPenInterpolated(tagName, interpol);
			}
		}

		public void SetPenMin(string tagName, double min)
		{
			if (trend != null)
			{
				trend.SetPenMin(tagName, min);
			}
		}

		public void SetPenMax(string tagName, double max)
		{
			if (trend != null)
			{
				trend.SetPenMax(tagName, max);
			}
		}

		public void SetPenMarker(string tagName, int marker)
		{
			if (trend != null)
			{
				trend.SetPenMarker(tagName, marker);
			}
		}

		public void SetPenShowLegend(string tagName, bool showLegend)
		{
			if (trend != null)
			{
				trend.SetPenShowLegend(tagName, showLegend);
			}
		}

		public void UpdateStartDate(DateTime date)
		{
			if (trend != null)
			{
				trend.UpdateStartDate(date);
			}
		}

		public void UpdateEndDate(DateTime date)
		{
			if (trend != null)
			{
				trend.UpdateEndDate(date);
			}
		}

		public void UpdateDuration(TimeSpan duration)
		{
			if (trend != null)
			{
				trend.UpdateDuration(duration);
			}
		}

		/// <summary>
		/// The integer is taken as seconds, e.g. 3600 becomes a one-hour TimeSpan; the conversion
		/// runs before the null check but nothing is forwarded without a trend.
		/// </summary>
		public void UpdateDuration(int duration)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds((double)duration);
			if (trend != null)
			{
				trend.UpdateDuration(timeSpan);
			}
		}

		/// <summary>
		/// Same seconds conversion as the integer UpdateDuration, e.g. 90 becomes 1 min 30 s, sent
		/// together with the given date.
		/// </summary>
		public void UpdateDurationEnd(int duration, DateTime date)
		{
			TimeSpan duration2 = TimeSpan.FromSeconds((double)duration);
			if (trend != null)
			{
				trend.UpdateDurationEnd(duration2, date);
			}
		}

		public void UpdateDurationEnd(TimeSpan duration, DateTime date)
		{
			if (trend != null)
			{
				trend.UpdateDurationEnd(duration, date);
			}
		}

		/// <summary>
		/// The tag name and interval (default 2) are passed to the trend unchanged.
		/// </summary>
		public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
		{
			if (trend != null)
			{
				trend.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
			}
		}

		/// <summary>
		/// Without a trend this returns -1.0, whereas the other time getters fall back to
		/// default(TimeSpan) or default(DateTime).
		/// </summary>
		public double GetSecondsDuration()
		{
			if (trend == null)
			{
				return -1.0;
			}
			return trend.GetSecondsDuration();
		}

		public TimeSpan GetTimeSpanDuration()
		{
			if (trend == null)
			{
				return default(TimeSpan);
			}
			return trend.GetTimeSpanDuration();
		}

		public DateTime GetStartDateTime()
		{
			if (trend == null)
			{
				return default(DateTime);
			}
			return trend.GetStartDateTime();
		}

		public DateTime GetEndDateTime()
		{
			if (trend == null)
			{
				return default(DateTime);
			}
			return trend.GetEndDateTime();
		}

		public void ShowSingleScale()
		{
			if (trend != null)
			{
				trend.ShowSingleScale();
			}
		}

		public void ShowMultipleScales()
		{
			if (trend != null)
			{
				trend.ShowMultipleScales();
			}
		}

		/// <summary>
		/// NaN is the no-trend result, so callers should test it with double.IsNaN, since NaN never
		/// compares equal to anything.
		/// </summary>
		public double GetCursorValue(string tagName)
		{
			if (trend == null)
			{
				return double.NaN;
			}
			return trend.GetCursorValue(tagName);
		}

		public DateTime GetCursorDateTime()
		{
			if (trend == null)
			{
				return default(DateTime);
			}
			return trend.GetCursorDateTime();
		}

        /// <summary>
        /// The SPC queries call the trend directly with no null check, so they require a wrapped
        /// trend to exist.
        /// </summary>
        public bool HasPenSPCMin(string tagName)
        {
            return trend.HasPenSPCMin(tagName);
        }

        public bool HasPenSPCMax(string tagName)
        {
            return trend.HasPenSPCMax(tagName);
        }

        public bool HasPenSPCAvg(string tagName)
        {
            return trend.HasPenSPCAvg(tagName);
        }

        public bool HasPenSPCDev(string tagName)
        {
            return trend.HasPenSPCDev(tagName);
        }

        public int GetPenSPCDevSigma(string tagName)
        {
            return trend.GetPenSPCDevSigma(tagName);
        }

        public double GetPenSPCMin(string tagName)
        {
            return trend.GetPenSPCMin(tagName);
        }

        public double GetPenSPCMax(string tagName)
        {
            return trend.GetPenSPCMax(tagName);
        }

        public double GetPenSPCAvg(string tagName)
        {
            return trend.GetPenSPCAvg(tagName);
        }

        public double GetPenSPCDev(string tagName)
        {
            return trend.GetPenSPCDev(tagName);
        }

        public double GetPenSPCDevPositive(string tagName)
        {
            return trend.GetPenSPCDevPositive(tagName);
        }

        public double GetPenSPCDevNegative(string tagName)
        {
            return trend.GetPenSPCDevNegative(tagName);
        }

        /// <summary>
        /// Applies to every pen at once; the single flag sets all four SPC lines and sigma 2.
        /// </summary>
        public void SetSPC(bool showSPC)
		{
			if (trend != null)
			{
				trend.SetAllPensSPC(showSPC, showSPC, showSPC, showSPC, 2);
			}
		}

        public void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (trend != null)
            {
                trend.SetAllPensSPC(showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// Goes straight to trend.SetPenSPC with sigma 2, so it does not pass through the sigma
        /// range check in the overload below.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSPC)
		{
			if (trend != null)
			{
				trend.SetPenSPC(tagName, showSPC, showSPC, showSPC, showSPC, 2);
			}
		}

        /// <summary>
        /// Sigma must be 1, 2 or 3; anything else is replaced by 2 before forwarding, e.g. 5 or 0
        /// becomes 2.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                spcDevSigma = 2;

                // The error is logged only when the deviation line is requested, since sigma
                // affects only that line; the message names the sigma parameter and the tag.
                if (showSpcDev)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Control, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_SpcSigmaDeviationParameter, tagName));
                }
            }

            // The sigma correction and logging happen even when there is no trend, but nothing is
            // forwarded then.
            if (trend != null)
            {
                trend.SetPenSPC(tagName, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
            }
        }

        /// <summary>
        /// The null-conditional call yields null, not an empty list, when there is no trend.
        /// </summary>
        public List<List<object>> GetEntireData()
        {
            return trend?.GetEntireData();
        }

        public List<List<object>> GetEntireData(List<string> tags)
        {
            return trend?.GetEntireData(tags);
        }

        /// <summary>
        /// Returns the trend's own success result, or false when no trend is wrapped.
        /// </summary>
        public bool ExportToCsv(string path, bool downloadWeb = false)
        {
            if (trend != null)
            {
                return trend.ExportToCsv(path);
            }
            return false;
        }

        /// <summary>
        /// The tag list is handed to the trend as given; false is returned without a trend.
        /// </summary>
        public bool ExportToCsv(string path, List<string> tags, bool downloadWeb = false)
        {
            if (trend != null)
            {
                return trend.ExportToCsv(path, tags);
            }
            return false;
        }

        /// <summary>
        /// onlyDisplayedData is forwarded unchanged; the 0.0 fallback cannot be told apart from a
        /// real minimum of zero.
        /// </summary>
        public double GetPenMin(string tagName, bool onlyDisplayedData)
		{
			if (trend != null)
			{
				return trend.GetPenMin(tagName, onlyDisplayedData);
			}
			return 0.0;
		}

		public double GetPenMax(string tagName, bool onlyDisplayedData)
		{
			if (trend != null)
			{
				return trend.GetPenMax(tagName, onlyDisplayedData);
			}
			return 0.0;
		}

		public double GetPenAvg(string tagName, bool onlyDisplayedData)
		{
			if (trend != null)
			{
				return trend.GetPenAvg(tagName, onlyDisplayedData);
			}
			return 0.0;
		}

		/// <summary>
		/// The count is returned as a double, with 0.0 when no trend is wrapped.
		/// </summary>
		public double GetPenCount(string tagName, bool onlyDisplayedData)
		{
			if (trend != null)
			{
				return trend.GetPenCount(tagName, onlyDisplayedData);
			}
			return 0.0;
		}

		/// <summary>
		/// The pen property getters from here on call the trend without a null check, so a wrapped
		/// trend must exist.
		/// </summary>
		public string GetPenDescription(string tagName)
		{
			return trend.GetPenDescription(tagName);
		}

		public int GetPenLineStyle(string tagName)
		{
			return trend.GetPenLineStyle(tagName);
		}

		public double GetPenThickness(string tagName)
		{
			return trend.GetPenThickness(tagName);
		}

		public string GetPenColor(string tagName)
		{
			return trend.GetPenColor(tagName);
		}

		public bool GetPenInterpolated(string tagName)
		{
			return trend.GetPenInterpolated(tagName);
		}

		/// <summary>
		/// This overload calls the trend's one-argument GetPenMin, not the statistics overload that
		/// takes onlyDisplayedData; it pairs with SetPenMin.
		/// </summary>
		public double GetPenMin(string tagName)
		{
			return trend.GetPenMin(tagName);
		}

		/// <summary>
		/// The one-argument counterpart of SetPenMax, separate from the statistics overload that
		/// takes onlyDisplayedData.
		/// </summary>
		public double GetPenMax(string tagName)
		{
			return trend.GetPenMax(tagName);
		}

		public int GetPenMarker(string tagName)
		{
			return trend.GetPenMarker(tagName);
		}

		public bool GetPenShowLegend(string tagName)
		{
			return trend.GetPenShowLegend(tagName);
		}

		/// <summary>
		/// The trend's result for loading the file is returned, or false when no trend is wrapped.
		/// </summary>
		public bool LoadConfig(string path)
		{
			if (trend != null)
			{
				return trend.LoadConfig(path);
			}
			return false;
		}

		/// <summary>
		/// Mirrors LoadConfig: the trend's save result, or false when no trend is wrapped.
		/// </summary>
		public bool SaveConfig(string path)
		{
			if (trend != null)
			{
				return trend.SaveConfig(path);
			}
			return false;
		}
	}
}
