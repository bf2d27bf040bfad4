/*
 * Exposes the trend control's plot object to callers: pen legend visibility, the time window
 * (start, end, duration), single or multiple scales, cursor readings, saving and loading
 * configuration, and per-pen SPC flags. Most methods first check plotObject for null and then
 * either do nothing or return a fallback (false, -1, NaN, a default DateTime or TimeSpan) before
 * delegating to it. Pens are looked up in three ways: through FindPen, by exact tag equality, and
 * through FindPenByTag's case-insensitive match on the normalized name.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public bool GetPenShowLegend(string tagName)
        {
            var pen = this.FindPen(tagName);
            // A pen that FindPen can't find reports false, the same as a pen that is hidden from
            // the legend.
            if (pen == null)
            {
                return false;
            }

            return pen.ShowInLegend;
        }

        public void SetPenShowLegend(string tagName, bool showLegend)
        {
            if (this.plotObject is null || string.IsNullOrEmpty(tagName))
            {
                return;
            }

            var filename = tagName;
            // Here the pen's Tag must equal the given name exactly, case included, unlike
            // FindPenByTag, which normalizes both sides.
            var pen = this.plotObject.Pens.FirstOrDefault(p => p.Tag.Equals(filename));
            if (pen != null)
            {
                pen.ShowInLegend = showLegend;
            }
        }

        public void UpdateStartDate(DateTime date)
        {
            // trendDate is a nullable DateTime, so with no plot object Equals returns false and
            // the null-conditional call below does nothing; with a plot, an unchanged date skips
            // the update.
            var trendDate = this.plotObject?.StartDate;
            if (trendDate.Equals(date))
            {
                return;
            }

            this.plotObject?.UpdateStartDate(date);
        }

        public void UpdateEndDate(DateTime date)
        {
            var trendDate = this.plotObject?.EndDate;
            if (trendDate.Equals(date))
            {
                return;
            }

            this.plotObject?.UpdateEndDate(date);
        }

        public void UpdateDuration(TimeSpan duration)
        {
            // With no plot object, trendDuration is null, Equals returns false, and the call below
            // does nothing.
            var trendDuration = this.plotObject?.Duration;
            if (trendDuration.Equals(duration))
            {
                return;
            }

            this.plotObject?.UpdateDuration(duration);
        }

        public void UpdateDuration(int duration)
        {
            // The int is taken as ticks of 100 ns, so 10,000,000 gives one second; unlike the
            // TimeSpan overload, this one always updates without comparing to the current
            // duration.
            TimeSpan temp = new TimeSpan(duration);
            this.plotObject?.UpdateDuration(temp);
        }

        public void UpdateDurationEnd(int duration, DateTime date)
        {
            TimeSpan temp = new TimeSpan(duration);
            this.plotObject?.UpdateDurationEnd(temp, date);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date)
        {
            this.plotObject?.UpdateDurationEnd(duration, date);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
        {
            this.plotObject?.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
        }

        public double GetSecondsDuration()
        {
            if (this.plotObject is null)
            {
                // -1 is returned when there is no plot object, so callers can tell it apart from a
                // real duration.
                return -1;
            }

            return this.plotObject.GetSecondsDuration();
        }

        public TimeSpan GetTimeSpanDuration()
        {
            if (this.plotObject is null)
            {
                // Zero-length span when there is no plot.
                return new TimeSpan();
            }

            return this.plotObject.GetTimeSpanDuration();
        }

        public DateTime GetStartDateTime()
        {
            if (this.plotObject is null)
            {
                // DateTime.MinValue when there is no plot.
                return new DateTime();
            }

            return this.plotObject.GetStartDateTime();
        }

        public DateTime GetEndDateTime()
        {
            if (this.plotObject is null)
            {
                return new DateTime();
            }

            return this.plotObject.GetEndDateTime();
        }

        public void ShowSingleScale()
        {
            // Returns early if already on a single scale or if definitions or plot are missing;
            // the flag is cleared before the plot redraws its axes.
            if (this.trendDefinitions is null || this.plotObject is null || !this.plotObject.IsMultipleScales)
            {
                return;
            }

            this.plotObject.IsMultipleScales = false;

            this.plotObject.ShowSingleScale();
        }

        public void ShowMultipleScales()
        {
            // Acts only when the plot currently shows a single scale and both definitions and plot
            // exist.
            if (this.trendDefinitions is not null && this.plotObject is not null && !this.plotObject.IsMultipleScales)
            {
                this.plotObject.IsMultipleScales = true;

                this.plotObject.ShowMultipleScales();
            }
        }

        public double GetCursorValue(string tagName)
        {
            if (this.plotObject is null)
            {
                // NaN means no plot object, so no cursor value can be read.
                return double.NaN;
            }

            return this.plotObject.GetCursorValue(tagName);
        }

        public DateTime GetCursorDateTime()
        {
            if (this.plotObject == null)
            {
                return new DateTime();
            }

            return this.plotObject.GetCursorDateTime();
        }

        public bool LoadConfig(string path)
        {
            if (this.plotObject is null)
            {
                // false means no plot object; otherwise the plot's own result is passed through.
                return false;
            }

            return this.plotObject.LoadConfig(path);
        }

        public bool SaveConfig(string path)
        {
            if (this.plotObject is null)
            {
                return false;
            }

            return this.plotObject.SaveConfig(path);
        }

        private Pena FindPenByTag(string tagName)
        {
            if (string.IsNullOrEmpty(tagName))
            {
                return null;
            }

            if (this.plotObject is null)
            {
                return null;
            }

            // Both the query and each pen tag are reduced with Paths.GetNameFromPath and
            // uppercased, so the match ignores case and compares only what that helper returns;
            // the first matching pen wins.
            tagName = Paths.GetNameFromPath(tagName).ToUpper();
            foreach (var p in this.plotObject.Pens)
            {
                var penTag = p.Tag;
                if (string.IsNullOrEmpty(penTag))
                {
                    // Pens with no tag can never match and are skipped.
                    continue;
                }

                penTag = Paths.GetNameFromPath(penTag).ToUpper();
                if (penTag.Equals(tagName))
                {
                    return p;
                }
            }

            return null;
        }

        public bool HasPenSPCMin(string tagName)
        {
            // An unknown or empty tag, or a missing plot, gives false rather than an error.
            var pen = this.FindPenByTag(tagName);
            if (pen != null)
            {
                return pen.SPC_Min;
            }

            return false;
        }

        public bool HasPenSPCMax(string tagName)
        {
            var pen = this.FindPenByTag(tagName);
            if (pen != null)
            {
                return pen.SPC_Max;
            }

            return false;
        }
    }
}
