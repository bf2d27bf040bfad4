/*
 * Lets scripts drive a trend chart through a GTrendScottPlot. Scripts can pause and resume it,
 * add, remove and style pens keyed by tag name, move the time window, read the cursor, SPC and
 * statistics values, export data to CSV, and load or save a configuration. Every method forwards
 * to the one wrapped object passed to the constructor. Most of them first check that reference for
 * null and, if it is null, do nothing or return a fixed fallback such as -1, NaN, 0, false, null
 * or default. The SPC members and the single-argument pen getters have no such check, so a null
 * wrapped object reaches the caller as a NullReferenceException.
 */
using Kernel.Helpers;
using Kernel.Messages;
using Graphics.Objects;
using ConfigSuite;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using System;
namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Script-facing wrapper that also implements IGTrendScottPlot. It adds no state of its own
    /// beyond a typed reference to the chart, so the chart is always the single source of truth.
    /// </summary>
    public class ScriptGTrendScottPlot : ScriptAbstracGObject, IGTrendScottPlot
    {
        #region Private Fields

        /// <summary>
        /// Typed reference to the same object the base class receives. It lets the chart-specific
        /// calls below be made without casting the base object. It is never reassigned after
        /// construction.
        /// </summary>
        private GTrendScottPlot mGTrendScottPlot;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGTrendScottPlot"/> class.
        /// </summary>
        public ScriptGTrendScottPlot(GTrendScottPlot gObject)
            : base(gObject)
        {
            // The constructor does not reject null. A null gObject yields a wrapper whose guarded
            // methods silently do nothing and whose unguarded methods throw.
            mGTrendScottPlot = gObject;
        }

        #endregion Public Constructors

        /// <summary>
        /// Pause, Play and PlayNow only forward to the chart. What each one does to the live update
        /// loop is decided by GTrendScottPlot.
        /// </summary>
        public void Pause()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.Pause();
        }

        public void Play()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.Play();
        }

        public void PlayNow()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.PlayNow();
        }

        /// <summary>
        /// Shortest overload. Every argument not given is filled in: line style 0, thickness 1,
        /// colour "Black", interpolation on, marker 0, legend shown, all four SPC overlays off and
        /// sigma 2.
        /// </summary>
        public void AddPen(string tagName, string description)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, "Black", true, 0, true, false, false, false, false, 2);
        }

        /// <summary>
        /// A single showSpc flag is copied into all four SPC flags (min, max, avg, dev). For
        /// example, AddPen("T1", "Temp", true) turns on every SPC overlay with sigma 2.
        /// </summary>
        public void AddPen(string tagName, string description, bool showSpc)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, "Black", true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
        }

        /// <summary>
        /// Keeps the default look of the pen but lets each SPC overlay and the sigma be chosen on
        /// its own. The sigma is forwarded without the 1..3 check that SetPenSPC applies.
        /// </summary>
        public void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, "Black", true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Same defaults as the two-argument overload, but the caller supplies the colour string.
        /// The string is passed on unchanged, so parsing and validating it is up to the chart.
        /// </summary>
        public void AddPen(string tagName, string description, string penColor)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, penColor, true, 0, true, false, false, false, false, 2);
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpc)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, penColor, true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, 0, 1, penColor, true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// The caller sets the full look of the pen, while SPC stays off with sigma 2.
        /// </summary>
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, false, false, false, false, 2);
        }


        /// <summary>
        /// Full overload. The chart's AddPen receives this exact argument list, and every other
        /// AddPen overload above reduces to it with some values fixed.
        /// </summary>
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }


        /// <summary>
        /// Full look of the pen plus one showSpc flag fanned out to all four SPC flags, with sigma
        /// fixed at 2.
        /// </summary>
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpc, showSpc, showSpc, showSpc, 2);
        }

        /// <summary>
        /// Pens are found by tag name, so tagName must match the name used when the pen was added.
        /// What happens for an unknown tag is left to the chart.
        /// </summary>
        public void RemovePen(string tagName)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.RemovePen(tagName);
        }

        /// <summary>
        /// Forwards to the chart's RemoveAllPens, which takes no tag name.
        /// </summary>
        public void RemoveAllPens()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.RemoveAllPens();
        }


        /// <summary>
        /// Hiding is a toggle keyed by tag: true hides the pen and false shows it again. The pen
        /// itself is not removed.
        /// </summary>
        public void HidePen(string tagName, bool isHide)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.HidePen(tagName, isHide);
        }


        /// <summary>
        /// The SetPen* methods below each change one property of an existing pen by tag name. They
        /// are null-guarded the same way and forward the value unchanged.
        /// </summary>
        public void SetPenDescription(string tagName, string description)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenDescription(tagName, description);
        }

        public void SetPenLineStyle(string tagName, int lineStyle)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenLineStyle(tagName, lineStyle);
        }

        public void SetPenThickness(string tagName, double thickness)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenThickness(tagName, thickness);
        }

        public void SetPenColor(string tagName, string penColor)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenColor(tagName, penColor);
        }

        public void SetPenInterpolated(string tagName, bool interpol)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenInterpolated(tagName, interpol);
        }

        /// <summary>
        /// SetPenMin and SetPenMax set a single pen's own bounds. They differ from GetPenMin(tag,
        /// bool) further down, which returns statistics of the data.
        /// </summary>
        public void SetPenMin(string tagName, double min)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenMin(tagName, min);
        }

        public void SetPenMax(string tagName, double max)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenMax(tagName, max);
        }

        public void SetPenMarker(string tagName, int marker)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenMarker(tagName, marker);
        }


        public void SetPenShowLegend(string tagName, bool showLegend)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.SetPenShowLegend(tagName, showLegend);
        }

        /// <summary>
        /// UpdateStartDate, UpdateEndDate and UpdateDuration move the displayed time window. How
        /// the other end of the window adjusts is decided by the chart.
        /// </summary>
        public void UpdateStartDate(DateTime date)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.UpdateStartDate(date);
        }

        public void UpdateEndDate(DateTime date)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.UpdateEndDate(date);
        }

        public void UpdateDuration(TimeSpan duration)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.UpdateDuration(duration);
        }

        /// <summary>
        /// Integer overload, where the duration is in seconds. The conversion runs before the null
        /// check, so it happens even when nothing is forwarded. For example, 3600 becomes a
        /// one-hour TimeSpan, and a negative value becomes a negative TimeSpan.
        /// </summary>
        public void UpdateDuration(int duration)
        {
            var time = TimeSpan.FromSeconds(duration);

            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.UpdateDuration(time);
        }

        /// <summary>
        /// Seconds-based form of UpdateDurationEnd. For example, 900 with an end date of 12:15
        /// gives a 15-minute span for the chart to place against that date.
        /// </summary>
        public void UpdateDurationEnd(int duration, DateTime date)
        {
            var time = TimeSpan.FromSeconds(duration);

            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.UpdateDurationEnd(time, date);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }
            mGTrendScottPlot.UpdateDurationEnd(duration, date);
        }

        /// <summary>
        /// The interval defaults to 2 when it is omitted, and both isPreparedPensTag and interval
        /// are passed on untouched.
        /// </summary>
        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
        }

        /// <summary>
        /// Returns -1 when there is no chart. Otherwise it returns whatever duration in seconds the
        /// chart reports.
        /// </summary>
        public double GetSecondsDuration()
        {
            if (mGTrendScottPlot == null)
            {
                return -1;
            }

            return mGTrendScottPlot.GetSecondsDuration();
        }

        /// <summary>
        /// When there is no chart, GetTimeSpanDuration returns TimeSpan.Zero, and the two DateTime
        /// getters below return DateTime.MinValue.
        /// </summary>
        public TimeSpan GetTimeSpanDuration()
        {
            if (mGTrendScottPlot == null)
            {
                return default;
            }

            return mGTrendScottPlot.GetTimeSpanDuration();
        }

        public DateTime GetStartDateTime()
        {
            if (mGTrendScottPlot == null)
            {
                return default;
            }

            return mGTrendScottPlot.GetStartDateTime();
        }

        public DateTime GetEndDateTime()
        {
            if (mGTrendScottPlot == null)
            {
                return default;
            }

            return mGTrendScottPlot.GetEndDateTime();
        }

        public void ShowSingleScale()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.ShowSingleScale();
        }

        public void ShowMultipleScales()
        {
            if (mGTrendScottPlot == null)
            {
                return;
            }

            mGTrendScottPlot.ShowMultipleScales();
        }

        /// <summary>
        /// Returns NaN rather than 0 when there is no chart, so a missing chart is never mistaken
        /// for a real cursor reading of zero.
        /// </summary>
        public double GetCursorValue(string tagName)
        {
            if (mGTrendScottPlot == null)
            {
                return double.NaN;
            }

            return mGTrendScottPlot.GetCursorValue(tagName);
        }

        public DateTime GetCursorDateTime()
        {
            if (mGTrendScottPlot == null)
            {
                return default;
            }

            return mGTrendScottPlot.GetCursorDateTime();
        }

        /// <summary>
        /// The HasPenSPC* and GetPenSPC* members from here onward dereference the chart directly,
        /// with no null guard.
        /// </summary>
        public bool HasPenSPCMin(string tagName)
        {
            return mGTrendScottPlot.HasPenSPCMin(tagName);
        }

        public bool HasPenSPCMax(string tagName)
        {
            return mGTrendScottPlot.HasPenSPCMax(tagName);
        }
        public bool HasPenSPCAvg(string tagName)
        {
            return mGTrendScottPlot.HasPenSPCAvg(tagName);
        }
        public bool HasPenSPCDev(string tagName)
        {
            return mGTrendScottPlot.HasPenSPCDev(tagName);
        }
        public int GetPenSPCDevSigma(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCDevSigma(tagName);
        }

        public double GetPenSPCMin(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCMin(tagName);
        }

        public double GetPenSPCMax(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCMax(tagName);
        }

        public double GetPenSPCAvg(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCAvg(tagName);
        }

        public double GetPenSPCDev(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCDev(tagName);
        }

        public double GetPenSPCDevPositive(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCDevPositive(tagName);
        }

        public double GetPenSPCDevNegative(string tagName)
        {
            return mGTrendScottPlot.GetPenSPCDevNegative(tagName);
        }

        /// <summary>
        /// Applies one flag to every SPC overlay of every pen, with sigma fixed at 2.
        /// </summary>
        public void SetSPC(bool showSPC)
        {
            mGTrendScottPlot.SetAllPensSPC(showSPC, showSPC, showSPC, showSPC, 2);
        }

        /// <summary>
        /// Sets the SPC overlays for all pens at once. Unlike SetPenSPC, it forwards spcDevSigma
        /// without any range check.
        /// </summary>
        public void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            mGTrendScottPlot.SetAllPensSPC(showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Calls the chart directly rather than the validating overload below. This is harmless
        /// because the sigma is fixed at 2, which is already in range.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSPC)
        {
            mGTrendScottPlot.SetPenSPC(tagName, showSPC, showSPC, showSPC, showSPC, 2);
        }

        /// <summary>
        /// Clamps an out-of-range sigma to 2 before forwarding. A warning is logged only when the
        /// deviation overlay is requested. For example, sigma 5 with showSpcDev true logs a warning
        /// and sends 2, while sigma 0 with showSpcDev false silently sends 2.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                if (showSpcDev)
                {
                    // The localized message is filled with the parameter name and the tag, so the
                    // log shows which pen received the bad sigma.
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Trend, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_SpcSigmaDeviationParameter, tagName));
                }
                spcDevSigma = 2;
            }

            mGTrendScottPlot.SetPenSPC(tagName, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// The null-conditional operator makes this return null when there is no chart, so callers
        /// must handle a null list as well as an empty one.
        /// </summary>
        public List<List<object>> GetEntireData()
        {
            return mGTrendScottPlot?.GetEntireData();
        }

        /// <summary>
        /// Same shape as the overload above, limited to the given tags. Filtering and handling of
        /// unknown tags are up to the chart.
        /// </summary>
        public List<List<object>> GetEntireData(List<string> tags)
        {
            return mGTrendScottPlot?.GetEntireData(tags);
        }

        /// <summary>
        /// Returns false when there is no chart. Otherwise the result is whatever the chart's
        /// export reports.
        /// </summary>
        public bool ExportToCsv(string path, bool downloadWeb = false)
        {
            if (mGTrendScottPlot == null)
            {
                return false;
            }

            return mGTrendScottPlot.ExportToCsv(path);
        }

        public bool ExportToCsv(string path, List<string> tags, bool downloadWeb = false)
        {
            // Short-circuit evaluation returns false without calling the export when the chart is
            // null.
            return mGTrendScottPlot != null && mGTrendScottPlot.ExportToCsv(path, tags);
        }

        /// <summary>
        /// GetPenMin, GetPenMax, GetPenAvg and GetPenCount return 0 when there is no chart.
        /// onlyDisplayedData is passed through to choose between the visible window and all held
        /// data.
        /// </summary>
        public double GetPenMin(string tagName, bool onlyDisplayedData)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.GetPenMin(tagName, onlyDisplayedData);
            }

            return 0;
        }

        public double GetPenMax(string tagName, bool onlyDisplayedData)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.GetPenMax(tagName, onlyDisplayedData);
            }
            return 0;
        }

        public double GetPenAvg(string tagName, bool onlyDisplayedData)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.GetPenAvg(tagName, onlyDisplayedData);
            }

            return 0;
        }

        /// <summary>
        /// The count is returned as a double because that is the type this member passes on from
        /// the chart.
        /// </summary>
        public double GetPenCount(string tagName, bool onlyDisplayedData)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.GetPenCount(tagName, onlyDisplayedData);
            }

            return 0;
        }

        /// <summary>
        /// The GetPen* property getters from here onward have no null guard and read back the
        /// values set through the matching SetPen* methods.
        /// </summary>
        public string GetPenDescription(string tagName)
        {
            return mGTrendScottPlot.GetPenDescription(tagName);
        }

        public int GetPenLineStyle(string tagName)
        {
            return mGTrendScottPlot.GetPenLineStyle(tagName);
        }

        public double GetPenThickness(string tagName)
        {
            return mGTrendScottPlot.GetPenThickness(tagName);
        }

        public string GetPenColor(string tagName)
        {
            return mGTrendScottPlot.GetPenColor(tagName);
        }

        public bool GetPenInterpolated(string tagName)
        {
            return mGTrendScottPlot.GetPenInterpolated(tagName);
        }

        /// <summary>
        /// The single-argument GetPenMin and GetPenMax call different chart overloads from the
        /// statistics versions above, and likewise have no null guard.
        /// </summary>
        public double GetPenMin(string tagName)
        {
            return mGTrendScottPlot.GetPenMin(tagName);
        }

        public double GetPenMax(string tagName)
        {
            return mGTrendScottPlot.GetPenMax(tagName);
        }

        public int GetPenMarker(string tagName)
        {
            return mGTrendScottPlot.GetPenMarker(tagName);
        }

        public bool GetPenShowLegend(string tagName)
        {
            return mGTrendScottPlot.GetPenShowLegend(tagName);
        }

        /// <summary>
        /// LoadConfig and SaveConfig both return false when there is no chart. Otherwise they
        /// return the chart's own success flag for the given path.
        /// </summary>
        public bool LoadConfig(string path)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.LoadConfig(path);
            }
            return false;
        }

        public bool SaveConfig(string path)
        {
            if (mGTrendScottPlot != null)
            {
                return mGTrendScottPlot.SaveConfig(path);
            }
            return false;
        }
    }
}
