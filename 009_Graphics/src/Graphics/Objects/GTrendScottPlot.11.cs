using System;
using System.Linq;
using System.Windows;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Graphics.Objects.Trend;
using static Graphics.Objects.Trend.TrendScottPlotObject;
using ScottPlot;
using ScottPlot.Plottables;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public void SetPenMarker(string tagName, int marker)
        {
            // Valid markers are 0 to 2. The range is checked before the plot and tag checks, so an
            // out-of-range value is logged even when no plot exists.
            if (marker < 0 || marker > 2)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.GTrend,
                    string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_MarkerParameter, tagName));
                return;
            }

            if (trendPlot == null)
                return;

            if (string.IsNullOrEmpty(tagName))
                return;

            // Tag match is ordinal and case-sensitive. Only the first pen with this tag changes,
            // and an unknown tag is ignored without a log.
            var pen = trendPlot.Pens.FirstOrDefault(x => x.TrendTag == tagName);
            if (pen != null)
            {
                pen.IndexMarkerType = marker;
            }
        }

#if false // repeat of GTrendScottPlot.10.2.cs
        /// <summary>
        /// Returns false both when the pen is not found and when its legend entry is hidden.
        /// </summary>
        public bool GetPenShowLegend(string tagName)
        {
            var pen = FindPen2(tagName);
            if (pen == null)
                return false;

            return pen.ShowInLegend;
        }

        public void SetPenShowLegend(string tagName, bool showLegend)
        {
            if (trendPlot == null)
                return;

            if(string.IsNullOrEmpty(tagName))
                return;

            var pen = trendPlot.Pens.FirstOrDefault(x => x.TrendTag == tagName);
            if (pen != null)
            {
                pen.ShowInLegend = showLegend;
            }
        }

        public void UpdateStartDate(DateTime date)
        {
            if (trendPlot == null)
                return;

            var thisDate = trendPlot.StartDate;
            if (thisDate.Equals(date))
                return;

            trendPlot?.UpdateStartDate(date);
        }

        public void UpdateEndDate(DateTime date)
        {
            if (trendPlot == null)
                return;

            var thisDate = trendPlot.EndDate;
            if (thisDate.Equals(date))
                return;

            trendPlot?.UpdateEndDate(date);
        }

        public void UpdateDuration(TimeSpan duration)
        {
            if (trendPlot == null)
                return;

            var thisDuration = trendPlot.Duration;
            if (thisDuration.Equals(duration))
                return;

            trendPlot?.UpdateDuration(duration);
        }

        /// <summary>
        /// The int is read as ticks of 100 ns, so 10,000,000 gives one second.
        /// </summary>
        public void UpdateDuration(int duration)
        {
            trendPlot?.UpdateDuration(new TimeSpan(duration));
        }

        public void UpdateDurationEnd(int duration, DateTime date)
        {
            // Same as the full overload with an empty tag and the default interval of 2.
            trendPlot?.UpdateDurationEnd(new TimeSpan(duration), date, "", 2);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date)
        {
            trendPlot?.UpdateDurationEnd(duration, date, "", 2);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
        {
            trendPlot?.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
        }

        /// <summary>
        /// -1 marks "no plot", which keeps it apart from a real zero duration.
        /// </summary>
        public double GetSecondsDuration()
        {
            if (trendPlot == null)
                return -1;

            return trendPlot.GetSecondsDuration();
        }

        public TimeSpan GetTimeSpanDuration()
        {
            if (trendPlot == null)
                return new TimeSpan();

            return trendPlot.GetTimeSpanDuration();
        }

        public DateTime GetStartDateTime()
        {
            // Without a plot this returns DateTime.MinValue.
            if (trendPlot == null)
                return new DateTime();

            return trendPlot.GetStartDateTime();
        }

        public DateTime GetEndDateTime()
        {
            if (trendPlot == null)
                return new DateTime();

            return trendPlot.GetEndDateTime();
        }

        public void ShowSingleScale()
        {
            if (trendDefinitions == null || trendPlot == null)
                return;

            // Returns early when the scale mode already matches, so the rebuild is not repeated.
            // The flag is set before the rebuild call.
            if (trendPlot.IsMultipleScales == false)
                return;

            trendPlot.IsMultipleScales = false;

            trendPlot.ShowSingleScale();
        }

        public void ShowMultipleScales()
        {
            if (trendDefinitions == null || trendPlot == null)
                return;

            if (trendPlot.IsMultipleScales)
                return;

            trendPlot.IsMultipleScales = true;

            trendPlot.ShowMultipleScales();
        }

        public double GetCursorValue(string tagName)
        {
            // NaN marks "no plot". It can't be mistaken for a real reading of zero.
            if (trendPlot == null)
                return double.NaN;

            return trendPlot.GetCursorValue(tagName);
        }

        public DateTime GetCursorDateTime()
        {
            if (trendPlot == null)
                return new DateTime();

            return trendPlot.GetCursorDateTime();
        }
#endif

        public double GetBucketsNumber()
        {
            // Estimates the bucket count before the plot exists. It is 0 without downsampling.
            // Otherwise it is factor × width, e.g. 2 × 800 = 1600, with a width of 1000 when the
            // size is not positive.
            if (trendPlot == null)
            {
                if (!TrendDefinitions.UseDownsampling)
                    return 0;

                if (Size._Width > 0)
                    return TrendDefinitions.SamplingFactor * Size._Width;

                return TrendDefinitions.SamplingFactor * 1000;
            }

            return trendPlot.GetBucketsNumber();
        }

#if false // repeat of GTrendScottPlot.10.2.cs
        public bool LoadConfig(string path)
        {
            if (trendPlot == null)
                return false;

            // The `as` cast passes null when the font brush is not a SolidColorBrush.
            return trendPlot.LoadConfig(path, fontColorBrush.SelectedBrush as System.Windows.Media.SolidColorBrush);
        }

        public bool SaveConfig(string path)
        {
            if (trendPlot == null)
                return false;

            return trendPlot.SaveConfig(path);
        }
#endif
    }
}
