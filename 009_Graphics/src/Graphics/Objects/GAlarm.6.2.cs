using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TagsGroupEditor.Util;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Public Methods

#if false // repeat of GAlarm.5.cs
        public void SetRelativeDatePeriod(string date, double period, bool isBackward, bool isForward)
        {
            // A parseable date anchors the period at that date. The period is given in seconds, so
            // 3600 means one hour.
            if (DateTime.TryParse(date, out DateTime dtD))
            {
                var ts = TimeSpan.FromSeconds(period);
                SetRelativeDatePeriod(dtD, ts, isBackward, isForward);
            }
            else if (IsValidDate(date))
            {
                var ts = TimeSpan.FromSeconds(period);
                SetRelativePeriod(ts, isBackward, isForward);
            }
        }

        public void DeselectLines()
        {
            // Setting the index to -1 clears the grid's selection.
            alarmGrid.SelectedIndex = -1;
        }
#endif

        private void RefreshView(bool fromScript)
        {
            if (fromScript)
            {
                // Both filter objects are reset to the first page and reloaded, so a script-driven
                // filter change does not keep a stale paging offset.
                if (historyFilter != null)
                {
                    historyFilter.Offset = 0;
                    DisposeAndClearAlarms();
                    ReloadAlarms();
                }

                if (HistoryFilter != null)
                {
                    HistoryFilter.Offset = 0;
                    DisposeAndClearAlarms();
                    RunEventLoop();
                }
            }

            // An empty or missing filter removes the grid's row filter entirely, instead of
            // running Contains on every row.
            if (filterData == null || filterData.Count == 0)
            {
                alarmGrid.Items.Filter = null;
                return;
            }

            alarmView = (CollectionView)CollectionViewSource.GetDefaultView(alarmGrid.ItemsSource);

            if (alarmView != null)
            {
                alarmView.Filter = Contains;
            }
        }

        /// <summary>
        /// The same properties are copied into both query filters and also kept for the in-memory
        /// row filter.
        /// </summary>
        public void Filter(Dictionary<string, object> properties, bool fromScript)
        {
            this.filterData = properties;
            clearPending = false;

            if (historyFilter != null)
            {
                historyFilter.Filters.Clear();
                foreach (var p in properties)
                {
                    // Only list and string values reach the query filters. Any other value type is
                    // left out of the query but is still checked by Contains.
                    if (p.Value is List<object> list)
                    {
                        // The list is copied so that later changes to the caller's list do not
                        // alter the query filter.
                        historyFilter.Filters.Add(p.Key, new List<object>(list));
                    }
                    else if (p.Value is string str)
                    {
                        historyFilter.Filters.Add(p.Key, new List<object>() { str });
                    }
                }
            }

            if (HistoryFilter != null)
            {
                HistoryFilter.Filters.Clear();
                foreach (var p in properties)
                {
                    if (p.Value is List<object> list)
                    {
                        HistoryFilter.Filters.Add(p.Key, new List<object>(list));
                    }
                    else if (p.Value is string str)
                    {
                        HistoryFilter.Filters.Add(p.Key, new List<object>() { str });
                    }
                }
            }

            RefreshView(fromScript);

            // The pending flag is set only after the refresh, so it marks a script filter applied
            // in this call.
            if (fromScript)
            {
                IsFilterPending = true;
            }
        }

        /// <summary>
        /// Contains is the row predicate. A row passes only if every recognised key matches.
        /// </summary>
        public bool Contains(object myItem)
        {
            var alarm = myItem as VMAlarm;

            if (filterData == null)
            {
                return true;
            }

            // While a clear is pending, every row is shown regardless of the stored filter data.
            if (clearPending)
            {
                return true;
            }

            foreach (var item in filterData)
            {
                if (item.Key == null)
                {
                    continue;
                }

                if (item.Value == null)
                {
                    continue;
                }

                var key = item.Key.ToLower();

                // Keys are lower-cased before matching, so "Tag" and "TAG" both select the tag
                // test. Unknown keys are ignored and do not exclude rows.
                switch (key)
                {
                    case "tag":
                        if (!MatchesAlarmTag(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                    case "group":
                        if (!MatchesAlarmGroup(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                    case "priority":
                        if (!MatchesPriority(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                    case "type":
                        if (!MatchesAlarmType(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                    case "status":
                        if (!MatchesAlarmState(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                    case "message":
                        if (!MatchesMessagePattern(alarm, item.Value))
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        private bool MatchesAlarmTag(VMAlarm alarm, object value)
        {
            if (alarm == null)
            {
                return false;
            }

            if (alarm.TagName == null)
            {
                return false;
            }

            // Tag names match with surrounding spaces and leading '@' removed, ignoring case. For
            // example, " @Pump1" matches "pump1".
            if (value is IList<object> values)
            {
                var tag = alarm.TagName.Trim().TrimStart('@');
                return values.Any(v => v.ToString().Trim().TrimStart('@').Equals(tag, StringComparison.InvariantCultureIgnoreCase));
            }

            var text = value.ToString();

            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim().TrimStart('@');

            return text.Equals(alarm.TagName.Trim().TrimStart('@'), StringComparison.InvariantCultureIgnoreCase);
        }

        private bool MatchesAlarmGroup(VMAlarm alarm, object value)
        {
            if (alarm == null)
            {
                return false;
            }

            if (alarm.Event != null)
            {
                if (value is IList<object> groupValues)
                {
                    // With a list of groups, an event whose GroupString is null matches nothing.
                    // With a single value, such an event matches everything.
                    return groupValues.FirstOrDefault(g => g.ToString().ToLower() == alarm.Event.GroupString?.ToLower()) != null;
                }

                if (alarm.Event.GroupString == null)
                {
                    return true;
                }

                return alarm.Event.GroupString.ToLower() == value.ToString().ToLower();
            }

            // Without an event, group membership is resolved by tag lookup. Each lower-cased
            // group's tag list is cached, including a null result, so later rows do not repeat the
            // lookup.
            if (groupTagCache == null)
            {
                groupTagCache = new Dictionary<string, List<string>>();
            }

            var groups = value as IList<object>;

            if (groups == null)
            {
                groups = new List<object>();
                groups.Add(value.ToString());
            }

            var allTags = new List<string>();

            foreach (var g in groups)
            {
                if (g == null)
                {
                    continue;
                }

                var group = g.ToString().ToLower();

                if (!groupTagCache.TryGetValue(group, out List<string> tags))
                {
                    // The live viewer tag manager is used while it runs. Otherwise the tags come
                    // from the group utility.
                    tags = ViewerTagManager.IsRunning
                        ? ViewerTagManager.GetTagsFromGroup(group, true)
                        : TagsGroupUtil.GetTagsFromGroup(group, false);
                    groupTagCache.Add(group, tags);
                }

                if (tags != null)
                {
                    allTags.AddRange(tags);
                }
            }

            // A group with no tags rejects the alarm instead of letting it through.
            if (allTags.Count == 0)
            {
                return false;
            }

            return allTags.FirstOrDefault(s => string.Equals(s, alarm.TagName, StringComparison.InvariantCultureIgnoreCase)) != null;
        }
        #endregion

    }
}
