/*
 * Merges alarm history records: a record with an empty EventTime absorbs up to two later records
 * of the same Type and TagName that continue its state chain. MergeHistItems walks the input in
 * list order and uses GetNextAlarmHistItem to find each follow-up. It copies times, states and
 * commentary from the follow-up and remembers it so the walk can skip it. The result is returned
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebAppServerApi.Classes;

namespace WebAppServerApi.Helpers
{
    /// <summary>
    /// Class AlarmHelper.
    /// </summary>
    public class AlarmHelper
    {
        /// <summary>
        /// Merges the hist items.
        /// </summary>
        /// <param name="alarmHistItems">The alarm hist items.</param>
        /// <returns>List&lt;AlarmEventHistItem&gt;.</returns>
        public static List<AlarmEventHistItem> MergeHistItems(List<AlarmEventHistItem> alarmHistItems)
        {
            List<AlarmEventHistItem> merged = new List<AlarmEventHistItem>();
            // Holds the follow-up records already absorbed into an earlier record; the Contains
            // check skips them when the walk reaches them later.
            List<AlarmEventHistItem> ignitedFromLastState = new List<AlarmEventHistItem>();

            // A null input yields an empty list.
            if (alarmHistItems != null)
                foreach (var item in alarmHistItems)
                {
                    if (!ignitedFromLastState.Contains(item))
                    {
                        merged.Insert(0, item);
                        // lookup return time
                        if (string.IsNullOrEmpty(item.EventTime))
                        {
                            // Only records with an empty EventTime look for a follow-up; null
                            // comes back unless the candidate's LastAlarmState equals this item's
                            // AlarmState.
                            var next = GetNextAlarmHistItem(alarmHistItems, item);
                            if (next != null)
                            {
                                // alarmExceedOut supplies both ReturnTime and AckTime, alarmInWait
                                // only ReturnTime, and alarmInOut only AckTime; both states are
                                // always taken over.
                                if (next.AlarmState == (uint)TAlarmState.alarmExceedOut || next.AlarmState == (uint)TAlarmState.alarmInWait)
                                    item.ReturnTime = next.ReturnTime;
                                if (next.AlarmState == (uint)TAlarmState.alarmInOut || next.AlarmState == (uint)TAlarmState.alarmExceedOut)
                                    item.AckTime = next.AckTime;
                                item.LastAlarmState = next.LastAlarmState;
                                item.AlarmState = next.AlarmState;
                                // An empty commentary on the follow-up keeps the item's own text.
                                if (!string.IsNullOrEmpty(next.Commentary))
                                    item.Commentary = next.Commentary;
                                ignitedFromLastState.Add(next);

                                // The second hop starts from the follow-up, so its LastAlarmState
                                // must match the follow-up's state.
                                next = GetNextAlarmHistItem(alarmHistItems, next);

                                // A second follow-up that is alarmIn again stays a separate
                                // record.
                                if (next != null && next.AlarmState != (uint)TAlarmState.alarmIn)
                                {
                                    if (next.AlarmState == (uint)TAlarmState.alarmExceedOut || next.AlarmState == (uint)TAlarmState.alarmInWait)
                                        item.ReturnTime = next.ReturnTime;
                                    if (next.AlarmState == (uint)TAlarmState.alarmInOut || next.AlarmState == (uint)TAlarmState.alarmExceedOut)
                                        item.AckTime = next.AckTime;
                                    item.LastAlarmState = next.LastAlarmState;
                                    item.AlarmState = next.AlarmState;
                                    if (!string.IsNullOrEmpty(next.Commentary))
                                        item.Commentary = next.Commentary;
                                    ignitedFromLastState.Add(next);
                                }
                            }
                        }
                    }
                }
            // Final order is newest OrderTime first.
            merged = merged.Cast<AlarmEventHistItem>().OrderByDescending(alarm => alarm.OrderTime).ToList();
            return merged;
        }
        /// <summary>
        /// Gets the next alarm hist item.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="item">The item.</param>
        /// <returns>AlarmEventHistItem.</returns>
        public static AlarmEventHistItem GetNextAlarmHistItem(List<AlarmEventHistItem> items, AlarmEventHistItem item)
        {
            // Takes the first match in list order, not the nearest in time: same Type and TagName
            // with strictly later OrderTime ticks.
            var result = items.FirstOrDefault(i => (i.Type == item.Type) && i.TagName == item.TagName && i.OrderTime.Ticks > item.OrderTime.Ticks);
            // Rejects a candidate that does not continue from the given item's AlarmState.
            if (result != null && item.AlarmState == result.LastAlarmState)
                return result;
            return null;
        }
    }
}
