/*
 * Part of a WPF user control around a ScottPlot chart named Trend. It relabels bottom-axis ticks
 * as dates in the project's date and time formats. It routes plot-control callbacks to scrolling,
 * refreshing, image saving, clipboard copying, cursor handling and fixed-length time windows
 * ending now. It looks up the date pickers' inner text boxes lazily to focus them. Nested helpers
 * supply a name comparer, cached selectors and predicates over pens and history items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using Kernel;
using Memento;
using Microsoft.Win32;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using WPFHelpers;
using Colors = ScottPlot.Colors;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Tick positions are read as OLE Automation dates. A position with fractional part .5 is
        /// noon of its day. Each tick is rebuilt at the same position with the date on one line and
        /// the time on the next, and written back into the array read from the tick generator.
        /// </summary>
        private void FormatDateTicks(object? s, RenderPack a)
        {
            // Without a current project setting there are no formats, so the generated labels stay
            // as they are.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting == null)
                return;
            string label = "";
            Tick[] ticks = this.Trend.Plot.Axes.Bottom.TickGenerator.Ticks;
            for (int index = 0; index < ticks.Length; ++index)
            {
                try
                {
                    // FromOADate throws for positions outside its range. The empty catch then
                    // leaves that tick's label unchanged and goes on to the next tick.
                    DateTime dateTime = DateTime.FromOADate(ticks[index].Position);
                    label = dateTime.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.DateFormat + "\n" + ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.TimeFormat);
                    ticks[index] = new Tick(ticks[index].Position, label);
                }
                catch { }
            }
        }

        private void OnPlotChanged(IPlotControl? plotControl)
        {
            ScrollTimeWindow();
        }

        private void OnPlotRefreshed(IPlotControl? plotControl)
        {
            UpdatePlot();
        }

        private void OnSaveImageRequested(IPlotControl? plotControl)
        {
            // If the plot's menu is not a WpfPlotMenu, the save dialog is not opened.
            ScottPlot.WPF.WpfPlotMenu? wpfPlotMenu = ((ScottPlot.WPF.WpfPlotBase)this.Trend).Menu as ScottPlot.WPF.WpfPlotMenu;
            if (wpfPlotMenu == null)
                return;
            wpfPlotMenu.OpenSaveImageDialog(plotControl);
        }

        private void OnPlotInteraction(IPlotControl? plotControl)
        {
            CopyImageToClipboardSafe(plotControl);
        }

        private void OnPlotReady(IPlotControl? plotControl)
        {
            UpdateCursorFromTag(plotControl as WpfPlot);
        }

        private void OnRemoveCursorRequested(IPlotControl? plotControl)
        {
            RemoveCursor();
        }

        /// <summary>
        /// Each Schedule handler ignores its argument and passes a window length (30 seconds, 30
        /// minutes, 1 hour, 1 day or 7 days) ending at the current time, with the same remaining
        /// arguments.
        /// </summary>
        private void ScheduleThirtySecondUpdate(IPlotControl? plotControl)
        {
            TimeSpan ts = TimeSpan.FromSeconds(30.0);
            UpdateDurationEnd(ts, DateTime.Now, "", 2);
        }

        private void ScheduleThirtyMinuteUpdate(IPlotControl? plotControl)
        {
            TimeSpan ts = TimeSpan.FromMinutes(30.0);
            UpdateDurationEnd(ts, DateTime.Now, "", 2);
        }

        private void ScheduleHourlyUpdate(IPlotControl? plotControl)
        {
            TimeSpan ts = TimeSpan.FromHours(1.0);
            UpdateDurationEnd(ts, DateTime.Now, "", 2);
        }

        private void ScheduleDailyUpdate(IPlotControl? plotControl)
        {
            TimeSpan ts = TimeSpan.FromDays(1.0);
            UpdateDurationEnd(ts, DateTime.Now, "", 2);
        }

        private void ScheduleWeeklyUpdate(IPlotControl? plotControl)
        {
            TimeSpan ts = TimeSpan.FromDays(7.0);
            UpdateDurationEnd(ts, DateTime.Now, "", 2);
        }

        private bool MatchesCursorColor(PropertyInfo property)
        {
            // Compares the string forms of the property's value on this control and of
            // cursorColor. A property whose value is null makes this throw.
            return property.GetValue(this, (object[]?)null)!.ToString()!.Equals(this.cursorColor.ToString());
        }

        /// <summary>
        /// The text box found in the picker's visual tree is cached. A failed lookup stays null, so
        /// the next call searches again.
        /// </summary>
        private void FocusStartDateTextBox()
        {
            if (this.startDateTextBox == null)
                this.startDateTextBox = WPFHelper.FindVisualChild<TextBox>(this.oStartDataTimePicker);
            TextBox? textBox = this.startDateTextBox;
            if (textBox == null)
                return;
            textBox.Focus();
        }

        private void FocusEndDateTextBox()
        {
            if (this.endDateTextBox == null)
                this.endDateTextBox = WPFHelper.FindVisualChild<TextBox>(this.oEndDataTimePicker);
            TextBox? textBox = this.endDateTextBox;
            if (textBox == null)
                return;
            textBox.Focus();
        }

        /// <summary>
        /// Orders properties by Name using string.CompareTo. A null side, or the same instance on
        /// both sides, counts as equal.
        /// </summary>
        private sealed class PropertyNameComparer : IComparer<PropertyInfo>
        {
            public int Compare(PropertyInfo? left, PropertyInfo? right)
            {
                if (left != null && right != null && left != right)
                    return left.Name.CompareTo(right.Name);
                return 0;
            }
        }

        /// <summary>
        /// Holds static delegate slots and a shared instance whose methods each return one member
        /// of their input. SelectPairKey and SelectPairDate both return the pair's Key.
        /// </summary>
        [Serializable]
        private sealed class DelegateCache
        {
            public static Func<Pena, string>? TagSelector;
            public static Func<Kernel.History.HistoryItem, DateTime>? TimestampSelector;
            public static Func<KeyValuePair<DateTime, string>, DateTime>? PairKeySelector;
            public static Func<KeyValuePair<DateTime, string>, DateTime>? PairDateSelector;
            public static Func<KeyValuePair<DateTime, string>, string>? PairValueSelector;
            public static readonly TrendScottPlotObject.DelegateCache Instance = new TrendScottPlotObject.DelegateCache();

            public string SelectTag(Pena C)
            {
                return C.Tag;
            }

            public DateTime SelectTimestamp(Kernel.History.HistoryItem h)
            {
                return h.Timestamp;
            }

            public DateTime SelectPairKey(KeyValuePair<DateTime, string> pair)
            {
                return pair.Key;
            }

            public DateTime SelectPairDate(KeyValuePair<DateTime, string> pair)
            {
                return pair.Key;
            }

            public string SelectPairValue(KeyValuePair<DateTime, string> pair)
            {
                return pair.Value;
            }
        }

        private sealed class DescriptionFilter
        {
            public string TargetDescription;
            public Func<Pena, bool>? DescriptionMatcher;

            public bool MatchesDescription(Pena pen)
            {
                // Case-insensitive invariant-culture match. Description must be non-null, or the
                // call throws.
                return pen.Description.Equals(this.TargetDescription, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        private sealed class TagFilter
        {
            public string TargetTag;

            public bool MatchesTag(Pena p)
            {
                // A pen with a null tag never matches. Otherwise both tags are upper-cased and
                // compared, so the match ignores case.
                string tag = p.Tag;
                if (tag != null)
                    return tag.ToUpper() == TargetTag.ToUpper();
                return false;
            }
        }

        private sealed class HistoryTagFilter
        {
            public Pena TargetPena;

            public bool MatchesHistoryItem(Kernel.History.HistoryItem h)
            {
                // Unlike TagFilter, there is no null check here. Both the item's TagName and the
                // target pen's Tag must be non-null.
                return h.TagName.ToUpper() == TargetPena.Tag.ToUpper();
            }
        }

        private sealed partial class ClickDispatch
        {
            /// <summary>
            /// Owner is the control a click is dispatched to, and State carries an untyped value
            /// with it.
            /// </summary>
            public TrendScottPlotObject Owner;
            public object State;
        }
    }
}
