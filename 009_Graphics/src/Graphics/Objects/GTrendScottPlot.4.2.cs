/*
 * Initializes a trend plot: it applies the display options, fetches history for the initial pens
 * over the initial duration ending now, and sets each pen's Y range from its tag type and limits.
 * Each pen is then seeded with its current value. After that it sets play or pause, the cursor and
 * the refresh timer. Last, it sets the visible time window, either from the start/end date tags or
 * date text, or ending at the current time.
 */
using Editors.Interfaces;
using Editors.ObjectEditor.Common;
using Editors.PropertyObjects;
using Editors.Security;
using Graphics.Events.EventArgs;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.History;
using Kernel.InteractionUser;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            TimeSpan duration = trendDefinitions.InitialDuration;

            // The display flags are loaded before any pen is added, so pens are added to an
            // already configured plot.
            plotObject.LoadInfos(trendDefinitions.ShowMultipleScales, TrendDefinitions.ShowToolbar, TrendDefinitions.ShowTimestampArea, TrendDefinitions.ShowPenArea);

            DateTime? startDate = null;
            DateTime endDate;
            HistoryItem[] initialData = null;

            endDate = DateTime.Now;

            List<string> tags = TrendDefinitions.InitialPens.Select(p => p.OriginalTag).ToList();
            // With no initial pens, no history is requested, and the play state, cursor, timer and
            // time window are still set below.
            if (tags.Count > 0)
            {
                initialData = Kernel.AppClient.HistoryClientHelper.getTagsHistory(tags, endDate - duration, endDate, 1);
                Kernel.AppClient.HistoryClientHelper.Close();

                // A null history result becomes an empty array, so AddPen always receives an
                // array.
                if (initialData == null)
                {
                    initialData = new HistoryItem[0];
                }

                foreach (Pena pena in TrendDefinitions.InitialPens)
                {
                    string currentTagType = Kernel.Tag.ViewerTagManager.GetTagType(pena.OriginalTag);

                    // The range -0.2 to 1.2 pads the values 0 and 1, so they do not sit on the
                    // plot's edges.
                    if (currentTagType == "Boolean")
                    {
                        pena.InitialMin = -0.2;
                        pena.InitialMax = 1.2;
                    }
                    else
                    if (currentTagType == "Integer" || currentTagType == "Float")
                    {
                        double min;

                        // The min and max are applied separately, and only when their text parses
                        // as a double; otherwise the pen keeps its existing InitialMin or
                        // InitialMax.
                        if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, MemberType.min, false).Value.ToString(), out min))
                        {
                            pena.InitialMin = min;
                        }

                        double max;

                        if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, MemberType.max, false).Value.ToString(), out max))
                        {
                            pena.InitialMax = max;
                        }
                    }

                    plotObject.AddPen(pena, initialData);

                    pena.NumberOfDecimals = NumberOfDecimals.Value;

                    ITagProperty currentTagProperty = pena.getPenaTagProperty();

                    if (currentTagProperty != null)
                    {
                        // The tag's live value is added as a point at the current time, so the pen
                        // has a point at the right edge beyond the fetched history.
                        pena.AddRealPoint(DateTime.Now.ToOADate(), currentTagProperty.ValueReal);
                    }

                    pena.IsCached = false;
                }
            }

            if (TrendDefinitions.StartPaused)
            {
                Pause();
            }
            else
            {
                Play();
            }

            if (trendDefinitions.StartCursor)
            {
                // The cursor offset is one ninetieth of the initial duration; for example, a
                // 90-minute duration gives a one-minute offset.
                plotObject.SetCursor(TrendDefinitions.InitialDuration.Divide(90));
            }
            else
            {
                plotObject.RemoveCursor();
            }

            plotObject.InitTimerAddFakePoints(refreshTime.Value);

            if (!string.IsNullOrEmpty(plotObject.TagInitialDate) || !string.IsNullOrEmpty(plotObject.TagEndDate))
            {
                bool isStartTime = false;

                // When both date tags exist, the window is anchored at the start whenever the
                // start tag's value differs from initialDateValue. If only the end tag differs, or
                // neither does, the window is anchored at the end.
                if (initialDateTag != null && endDateTag2 != null)
                {
                    bool isStartChanged = false;
                    bool isEndChanged = false;

                    if (initialDateValue != initialDateTag.ValueDateTime)
                    {
                        isStartChanged = true;
                    }

                    if (endDateValue != endDateTag2.ValueDateTime)
                    {
                        isEndChanged = true;
                    }

                    if (isStartChanged && isEndChanged)
                    {
                        isStartTime = true;
                    }
                    else if (isStartChanged)
                    {
                        isStartTime = true;
                    }
                }
                else if (initialDateTag != null || (endDateTag2 == null && string.IsNullOrEmpty(plotObject.TagEndDate)))
                {
                    // With only a start tag or start date text, the window always begins at that start.
                    isStartTime = true;
                }

                if (isStartTime)
                {
                    if (initialDateTag != null)
                    {
                        startDate = initialDateTag.ValueDateTime;
                    }
                    else if (!plotObject.TagInitialDate.StartsWith('#'))
                    {
                        string dateFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
                        // ParseExact throws a FormatException if the text does not match the
                        // project's date-time format.
                        startDate = DateTime.ParseExact(plotObject.TagInitialDate, dateFormat, Thread.CurrentThread.CurrentCulture);
                    }
                }
                else
                {
                    if (endDateTag2 != null)
                    {
                        // The window is anchored at the end, so the start is the end minus the
                        // duration. For example, an end of 12:00 and a one-hour duration give a
                        // window from 11:00 to 12:00.
                        startDate = endDateTag2.ValueDateTime - TrendDefinitions.InitialDuration;
                    }
                    else if (!plotObject.TagEndDate.StartsWith('#'))
                    {
                        string dateFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
                        startDate = DateTime.ParseExact(plotObject.TagEndDate, dateFormat, Thread.CurrentThread.CurrentCulture) - TrendDefinitions.InitialDuration;
                    }
                }

                // If no start date was found, for example with '#'-prefixed text, the time window
                // and axis limits are left unchanged.
                if (startDate.HasValue)
                {
                    plotObject.UpdateTime(startDate.Value + duration, duration, "", 2);
                    plotObject.SetLimitsX(startDate.Value.ToOADate(), (startDate.Value + duration).ToOADate());
                    plotObject.SetLimitsY();
                }
            }
            else
            {
                // The current time is read again here, so the window ends after the history fetch
                // and pen setup rather than when they began.
                endDate = DateTime.Now;
                plotObject.UpdateTime(endDate, duration, "", 2);
                plotObject.SetLimitsX((endDate - duration).ToOADate(), endDate.ToOADate());
                plotObject.SetLimitsY();
            }
        }
    }
}
