using Graphics.Objects.ViewModel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using TagsGroupEditor.Util;

namespace Graphics.Objects;

public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
{
#if false // repeat of GAlarm.6.2.cs
    public void Filter(Dictionary<string, object> properties, bool fromScript)
    {
        // Contains uses this dictionary as given, while the history and event filters get copies.
        // Values that are neither List<object> nor string reach only Contains.
        activeFilters = properties;
        filtersCleared = false;

        if (historyFilter != null)
        {
            // Cleared first so keys from the previous filter set do not carry over.
            historyFilter.Filters.Clear();
            foreach (var keyValuePair in properties)
            {
                if (keyValuePair.Value is List<object> list)
                {
                    historyFilter.Filters.Add(keyValuePair.Key, new List<object>(list));
                }
                else if (keyValuePair.Value is string element)
                {
                    historyFilter.Filters.Add(keyValuePair.Key, new List<object> { element });
                }
            }
        }

        if (eventFilter != null)
        {
            eventFilter.Filters.Clear();
            foreach (var keyValuePair in properties)
            {
                if (keyValuePair.Value is List<object> list)
                {
                    eventFilter.Filters.Add(keyValuePair.Key, new List<object>(list));
                }
                else if (keyValuePair.Value is string element)
                {
                    eventFilter.Filters.Add(keyValuePair.Key, new List<object> { element });
                }
            }
        }

        RefreshFilters(fromScript);
        // Set after the refresh, so RefreshFilters still sees the previous flag value.
        if (fromScript) hasScriptFilter = true;
    }

    public bool Contains(object myItem)
    {
        var alarm = myItem as VMAlarm;

        // With no filters set, or after they are cleared, every alarm is shown.
        if (activeFilters == null || filtersCleared)
        {
            return true;
        }

        // Filters combine as AND: any failing key hides the alarm. Keys match case-insensitively,
        // and unknown keys are ignored.
        foreach (var keyValuePair in activeFilters)
        {
            if (keyValuePair.Key == null || keyValuePair.Value == null) continue;

            var key = keyValuePair.Key.ToLower();

            switch (key)
            {
                case "tag":
                    if (MatchesTagName(alarm, keyValuePair.Value)) break;
                    return false;

                case "type":
                    if (MatchesAlarmState(alarm, keyValuePair.Value)) break;
                    return false;

                case "priority":
                    if (MatchesPriority(alarm, keyValuePair.Value)) break;
                    return false;

                case "group":
                    if (MatchesGroup(alarm, keyValuePair.Value)) break;
                    return false;

                case "message":
                    if (MatchesMessagePattern(alarm, keyValuePair.Value)) break;
                    return false;

                case "status":
                    if (MatchesStateFilter(alarm, keyValuePair.Value)) break;
                    return false;
            }
        }
        //return true if all conditions are met
        return true;
    }
#endif

    private bool MatchesTagName(VMAlarm a, object t)
    {
        if (a != null && a.TagName != null)
        {
            var props = t as IList<object>;

            if (props != null)
            {
                return props.Any(x =>
                {
                    var currValue = x.ToString().Trim();
                    if (!string.IsNullOrWhiteSpace(currValue))
                    {
                        currValue = currValue.Trim().TrimStart('@');
                    }
                    // Leading '@', surrounding spaces and case are ignored on both sides, so
                    // "@Pump1 " matches "pump1".
                    return currValue.Equals(a.TagName.Trim().TrimStart('@'), StringComparison.InvariantCultureIgnoreCase);
                });
            }
            else
            {
                var value = t.ToString();

                if (string.IsNullOrWhiteSpace(value))
                {
                    return false;
                }
                value = value.Trim().TrimStart('@');
                return value.Equals(a.TagName.Trim().TrimStart('@'), StringComparison.InvariantCultureIgnoreCase);
            }
        }
        return false;
    }

    private bool MatchesGroup(VMAlarm a, object g)
    {
        if (a == null) return false;

        // Alarms with an event compare the group name directly. With a single value, an event with
        // no group passes.
        if (a.Event != null)
        {
            if (g is IList<object> groups)
            {
                return groups.FirstOrDefault(x => string.Equals(x?.ToString(), a.Event.GroupString, StringComparison.InvariantCultureIgnoreCase)) != null;
            }

            if (a.Event.GroupString == null) return true;

            return a.Event.GroupString.ToLower() == g.ToString().ToLower();
        }

        if (groupTagCache == null)
        {
            groupTagCache = new Dictionary<string, List<string>>();
        }

        var tagList = g as IList<object>;

        if (tagList == null)
        {
            tagList = new List<object>();
            tagList.Add(g.ToString());
        }

        var filteringTagList = new List<string>();

        foreach (var group in tagList)
        {
            if (group == null) continue;

            var groupLower = group.ToString().ToLower();

            // Lookups are cached per lower-cased group name and never refreshed here, so later
            // group edits are not seen while the cache lives. A null result is cached too and adds
            // no tags. The tag source is chosen by ViewerTagManager.IsRunning at the first lookup
            // only.
            if (!groupTagCache.TryGetValue(groupLower, out var tagsFromGroup))
            {
                tagsFromGroup = ViewerTagManager.IsRunning
                    ? ViewerTagManager.GetTagsFromGroup(groupLower, true)
                    : TagsGroupUtil.GetTagsFromGroup(groupLower, false);

                groupTagCache.Add(groupLower, tagsFromGroup);
            }

            if (tagsFromGroup != null)
            {
                filteringTagList.AddRange(tagsFromGroup);
            }
        }

        if (filteringTagList.Count == 0)
        {
            return false;
        }

        // Group tags are compared whole, without the '@' trimming used by the tag filter.
        return filteringTagList.FirstOrDefault(x => string.Equals(x, a.TagName, StringComparison.InvariantCultureIgnoreCase)) != null;
    }

#if false // repeat of GAlarm.7.2.cs
    private bool MatchesPriority(VMAlarm alarm, object objPriority)
    {
        if (objPriority == null) return true;

        IList<object> filterList = objPriority as IList<object>;

        if (filterList == null)
        {
            int priority;

            // A single value that is not an integer hides every alarm, and "3" matches PriorityInt
            // 3.
            if (int.TryParse(objPriority.ToString(), out priority))
            {
                if (alarm == null) return true;
                if (priority == alarm.PriorityInt) return true;
                else return false;
            }

            return false;
        }

        // List items that do not parse as integers never match.
        return filterList.FirstOrDefault(item => alarm != null
            && int.TryParse(item?.ToString(), out var itemPriority)
            && itemPriority == alarm.PriorityInt) != null;
    }
#endif
}
