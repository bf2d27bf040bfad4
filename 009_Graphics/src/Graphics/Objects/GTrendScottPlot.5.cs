/*
 * Builds the trend's starting state. It applies the display options to the plot, then loads
 * history for the initial pens over the initial duration ending now. Each pen gets a Y range from
 * its tag type, its history and its live value, and is marked not cached. Next it sets play or
 * pause, the cursor and the filler-point timer. Last, it sets the visible time window, which ends
 * now unless a date tag or date string gives a start.
 */
using Graphics.Objects.Trend;
using Kernel.AppClient;
using Kernel.History;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            TimeSpan duration = trendDefinitions.InitialDuration;

            trendPlot.LoadInfos(trendDefinitions.ShowMultipleScales, TrendDefinitions.ShowToolbar, TrendDefinitions.ShowTimestampArea, TrendDefinitions.ShowPenArea,
                    TrendDefinitions.LockYAxis, TrendDefinitions.ShowTooltip, TrendDefinitions.LegendPosition);

            // Obtains present time for data search time interval
            DateTime dateEnd = DateTime.Now;

            // Trend pens reference tags list acquisition
            List<string> referencedTags = TrendDefinitions.InitialPens.Select(x => x.OriginalTag).ToList();

            // With no pens, no history is requested and the pen setup below is skipped.
            if (referencedTags.Count > 0)
            {
                // Obtains data from data server
                HistoryItem[] historyValues = HistoryClientHelper.getTagsHistory(referencedTags, dateEnd - duration, dateEnd, 1, trendPlot.GetBucketsNumber());
                HistoryClientHelper.Close();
                // A null result becomes an empty array, so AddPen always receives an array.
                if (historyValues == null)
                    historyValues = new HistoryItem[0];

                foreach (Pena p in TrendDefinitions.InitialPens)
                {
                    string tagType = ViewerTagManager.GetTagType(p.OriginalTag);
                    // Boolean pens span -0.2 to 1.2, so values 0 and 1 sit 0.2 inside the axis
                    // edges.
                    if (tagType == "Boolean")
                    {
                        p.InitialMin = -0.2;
                        p.InitialMax = 1.2;
                    }
                    else if (tagType == "Integer" || tagType == "Float")
                    {
                        // Each limit is set only if tag properties 9 and 10 parse as doubles;
                        // otherwise the pen keeps its configured limit.
                        if (double.TryParse(ViewerTagManager.GetTagProperty(p.OriginalTag, 9, false).Value.ToString(), out double value))
                            p.InitialMin = value;

                        if (double.TryParse(ViewerTagManager.GetTagProperty(p.OriginalTag, 10, false).Value.ToString(), out double value2))
                            p.InitialMax = value2;
                    }

                    trendPlot.AddPen(p, historyValues);
                    p.NumberOfDecimals = NumberOfDecimals.Value;
                    ITagProperty propVal = p.getPenaTagProperty();
                    if (propVal is not null)
                    {
                        // Appends the tag's current value at the present moment, so the line
                        // reaches now even when history ends earlier.
                        p.AddRealPoint(DateTime.Now.ToOADate(), propVal.ValueReal);
                    }
                    p.IsCached = false;
                }
            }

            if (TrendDefinitions.StartPaused)
                Pause();
            else
                Play();

            // The cursor offset is the initial duration divided by 90; a 90-minute window gives 1
            // minute.
            if (trendDefinitions.StartCursor)
                trendPlot.SetCursor(TrendDefinitions.InitialDuration.Divide(90d));
            else
                trendPlot.RemoveCursor();

            trendPlot.InitTimerAddFakePoints(refreshTime.Value);

            string tagInitialDate = trendPlot.TagInitialDate;
            string tagEndDate = trendPlot.TagEndDate;
            // With neither date string set, the window ends now: a 1-hour duration at 10:00 shows
            // 9:00 to 10:00.
            if (string.IsNullOrEmpty(tagInitialDate) && string.IsNullOrEmpty(tagEndDate))
            {
                DateTime now = DateTime.Now;
                trendPlot.UpdateTime(now, duration, "", 2);
                trendPlot.SetLimitsX((now - duration).ToOADate(), now.ToOADate());
                trendPlot.SetLimitsY();
                return;
            }

            DateTime? startDate = null;
            bool useInitialDate = false;
            if (initialDateTag is not null)
            {
                if (endDateTag is null)
                {
                    useInitialDate = true;
                }
                else
                {
                    // The initial date tag wins whenever its value differs from its cached value,
                    // whether or not the end date also changed. If only the end date changed, or
                    // neither did, the end tag sets the window.
                    bool initialDateChanged = initialValueCache != initialDateTag.ValueDateTime;
                    bool endDateChanged = endValueCache != endDateTag.ValueDateTime;
                    if (initialDateChanged && endDateChanged)
                        useInitialDate = true;
                    else if (initialDateChanged)
                        useInitialDate = true;
                }
            }

            if (useInitialDate)
            {
                startDate = initialDateTag.ValueDateTime;
            }
            else if (endDateTag is not null)
            {
                // An end tag at 12:00 with a 30-minute initial duration gives a start of 11:30.
                startDate = endDateTag.ValueDateTime - TrendDefinitions.InitialDuration;
            }
            else if (!string.IsNullOrEmpty(tagEndDate) && !tagEndDate.StartsWith('#'))
            {
                var format = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                startDate = DateTime.ParseExact(tagEndDate, format, Thread.CurrentThread.CurrentCulture) - TrendDefinitions.InitialDuration;
            }
            else if (!string.IsNullOrEmpty(tagInitialDate) && !tagInitialDate.StartsWith('#'))
            {
                var format = ProjectSettingsHandler.DateTimeFormatWithSeparator;
                startDate = DateTime.ParseExact(tagInitialDate, format, Thread.CurrentThread.CurrentCulture);
            }

            // If no source gives a start, the time and axis limits are left as they were.
            if (!startDate.HasValue)
                return;

            trendPlot.UpdateTime(startDate.Value + duration, duration, "", 2);
            trendPlot.SetLimitsX(startDate.Value.ToOADate(), (startDate.Value + duration).ToOADate());
            trendPlot.SetLimitsY();
        }
    }
}
