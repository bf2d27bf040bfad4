/*
 * Keeps the alarm table's list of alarms in sync with incoming events and history queries.
 * InsertAlarm applies the type filter, asks GetSortedAlarmIndex for a position based on the
 * current order, and inserts under a lock on alarmEvents, keeping the scroll position when
 * autoscroll is off. ExtractMatchingAlarms removes alarms by type and tag. GetAlarms and
 * LoadAlarmItems expand configured items into (item, field) pairs through AddAlarmFieldEntries and
 * pass them to QueryHistory.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Clients;
using Kernel.Tag;
using Kernel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Kernel.Alarm;
using static Graphics.Objects.GAlarmPropertiesConfiguration;

namespace Graphics.Objects
{
    /// <summary>
    /// Shows alarm table
    /// </summary>
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Gets commentary configured
        /// </summary>
        /// <param name="tagName">tag name</param>
        /// <param name="type">event type</param>
        public string GetCommentary(string tagName, string type)
        {
            // Without an alarm service client the commentary is the empty string, so callers need
            // not check for a client first.
            if (alarmServiceClient == null)
                return "";

            return alarmServiceClient.GetCommentary(tagName, type);
        }

        /// <summary>
        /// Returns the index the alarm was inserted at, or -1 when the type filter hides it.
        /// </summary>
        private int InsertAlarm(VMAlarm a)
        {
            int pos;

            // Checks alarm type to show
            if (a.Event == null || (AlarmConfiguration.AlarmType.SelectedIndex != 2 && AlarmConfiguration.AlarmType.SelectedIndex != 3))
            {
                // The type filter applies when the alarm has no Event or when the AlarmType
                // selection is neither 2 nor 3; with selection 2 or 3 and a non-null Event the
                // alarm is shown regardless of its state.
                if (!AlarmConfiguration.TypeFilter.ShowAlarmType((int)a.AlarmStateEnum))
                {
                    return -1;
                }
            }

            if (a != null)
                a.UpdateMessageTagValue(false);

            lock (alarmEvents)
            {
                double? offset = null;

                // The offset is captured only when autoscroll is off, so the user's view can be
                // held in place after the insert.
                if (!autoScrollProp.Value && scrollViewer != null)
                {
                    offset = scrollViewer.VerticalOffset;
                }

                pos = GetSortedAlarmIndex(a);
                alarmEvents.Insert(pos, a);

                // Offset 0 is not restored. The offset is compared directly with the insert index:
                // offset 5 and pos 3 gives 6, because the new row lands above the view; offset 5
                // and pos 7 stays 5.
                if (offset.HasValue && offset.Value > 0)
                {
                    double height = offset.Value;

                    if (height > pos)
                    {
                        height += 1.0;
                    }

                    scrollViewer.ScrollToVerticalOffset(height);
                    scrollViewer.UpdateLayout();
                }

                return pos;
            }
        }

        /// <summary>
        /// Gets the position of the element at the collection.
        /// </summary>
        /// <param name="a">Alarm to calculate the position</param>
        /// <returns>The position</returns>
        private int GetSortedAlarmIndex(VMAlarm a)
        {
            int pos = 0;

            // Only order index 1 computes a sorted position; every other order inserts at index 0,
            // the top.
            if (Order.SelectedIndex != 1)
            {
                return pos;
            }
            // The new alarm is sorted together with a copy of the list and its index is read back,
            // which is the right insert position only if alarmEvents is already in this same
            // order. Items that are not VMAlarm sort as priority 0.
            List<IOrderedAlarmEvent> list = new List<IOrderedAlarmEvent>(alarmEvents);
            list.Add(a);
            // Sorts by priority ascending (index 1 is AlarmOrder.Priority), then newest first. OrderBy is stable, so the new
            // alarm, added last, goes after existing alarms with equal keys.
            var sortedQuery = from item in list.Cast<IOrderedAlarmEvent>()
                              orderby ((item as VMAlarm)?.PriorityInt ?? 0) ascending, item.OrderTime descending
                              select item;

            ObservableCollection<IOrderedAlarmEvent> sorted = new ObservableCollection<IOrderedAlarmEvent>(sortedQuery);

            pos = sorted.IndexOf(a);
            sorted.Clear();

            return pos;
        }

        /// <summary>
        /// Maps the value to the display configuration
        /// </summary>
        /// <param name="tag">tag to map</param>
        /// <returns>value mapped</returns>
        private string GetTagValueText(ITagProperty tag)
        {
            string ret;

            if (tag == null)
            {
                ret = string.Empty;
            }
            else
            {
                ret = tag.ValueString;
                // Float values are passed through ExponentialToDoubleConverter with the current
                // thread's culture; other types keep ValueString unchanged, and a null tag gives
                // the empty string.
                if (tag.Type == EnumTagType.Float)
                {
                    ret = new WPFHelpers.Converters.ExponentialToDoubleConverter().Convert(ret, typeof(double), null, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
                }
            }

            return ret;
        }

        /// <summary>
        /// Removes every alarm whose AlarmTypeIndex equals alarmType and whose TagName equals
        /// tagName ignoring case; a null tagName matches nothing. Every item must be a VMAlarm, or
        /// the cast throws.
        /// </summary>
        private void ExtractMatchingAlarms(int alarmType, string tagName)
        {
            if (alarmEvents == null)
                return;

            // Matches are collected first and removed in a second loop, since removing from the
            // collection during enumeration would invalidate the enumerator.
            List<IOrderedAlarmEvent> alarmsDeleted = new List<IOrderedAlarmEvent>();

            using (IEnumerator<IOrderedAlarmEvent> ctxAlarmIEnumerator = alarmEvents.GetEnumerator())
            {
                while (ctxAlarmIEnumerator.MoveNext())
                {
                    var ctxAlarm = (VMAlarm)ctxAlarmIEnumerator.Current;
                    if (ctxAlarm.AlarmTypeIndex != alarmType) continue;
                    if (ctxAlarm.TagName == null) continue;
                    if (tagName == null) continue;
                    if (!ctxAlarm.TagName.ToUpper().Equals(tagName.ToUpper())) continue;

                    alarmsDeleted.Add(ctxAlarm);
                }
            }

            lock (alarmEvents)
            {
                foreach (var item in alarmsDeleted)
                {
                    // Disposable alarms are disposed before they leave the collection.
                    if (item is IDisposable)
                    {
                        ((IDisposable)item).Dispose();
                    }
                    alarmEvents.Remove(item);
                }

            }

        }

        private void GetAlarms(DateTime startTime, DateTime endTime)
        {
            List<Tuple<GAlarmItem, AlarmFields>> queryObjects = new List<Tuple<GAlarmItem, AlarmFields>>();

            // Items whose TagFullName starts with '#' are left out of the query, and cancellation
            // is checked after each item that is added.
            foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
            {
                if (!item.TagFullName.StartsWith('#'))
                {
                    AddAlarmFieldEntries(queryObjects, item);
                    CheckCancellation(alarmCancelToken);
                }
            }

            QueryHistory(queryObjects, startTime, endTime);
            
        }

        /// <summary>
        /// Unlike GetAlarms, every given item is queried, with no '#' filter and no cancellation
        /// check.
        /// </summary>
        private void LoadAlarmItems(List<GAlarmItem> items, DateTime startTime, DateTime endTime)
        {
            List<Tuple<GAlarmItem, AlarmFields>> queryDevice = new List<Tuple<GAlarmItem, AlarmFields>>();

            foreach (GAlarmItem item in items)
            {
                AddAlarmFieldEntries(queryDevice, item);
            }

            QueryHistory(queryDevice, startTime, endTime);
        }

        private void AddAlarmFieldEntries(List<Tuple<GAlarmItem, AlarmFields>> queryObjects, GAlarmItem device)
        {
            // Each item yields ten pairs, one per AlarmFields value below, so 3 items give 30
            // query entries; a null list or item adds nothing.
            if (queryObjects != null && device != null)
            {
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.HiHi));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.LoLo));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.Hi));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.Lo));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.Deviation));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.Freeze));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.WatchDog));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.True));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.False));
                queryObjects.Add(new Tuple<GAlarmItem, AlarmFields>(device, AlarmFields.Enumeration));
            }
        }

    }
}
