/*
 * Saves the low-limit alarm settings of one numeric tag so they can be written back later. Restore
 * first snapshots the tag's present low-limit state as a new memento of this class. It then writes
 * the stored values to the tag and, when the tag's view shows the alarm row, to that row. It
 * returns the snapshot, so applying it undoes this step.
 */
using Kernel.Tag;
using Kernel.Alarm;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Kernel;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using Memento;

namespace App.Alarms.LimitLo
{
    internal class LimitLoAlarmMemento : TagMemento
    {
        /// <summary>
        /// Row of the tag in the virtualized collection. It is read to fetch the wrapper and copied
        /// into wrapper.Index.
        /// </summary>
        int tagIndex;
        /// <summary>
        /// Alarm row position in the tag's view. The view update runs only for 0 &lt;= alarmIndex
        /// &lt; Items.Count.
        /// </summary>
        int alarmIndex;
        /// <summary>
        /// Dot-separated lookup path, split into a segment list for GetTagFromTagObject.
        /// </summary>
        object tagPath = "";
        bool isEnabled;
        object message;
        int priority;
        object limit;
        public LimitLoAlarmMemento(
            int tagIndex,
            int alarmIndex,
            string tagPath,
            bool isEnabled,
            string message,
            int priority,
            string limit)
        {
            this.tagIndex = tagIndex;
            this.alarmIndex = alarmIndex;
            this.tagPath = tagPath;
            this.isEnabled = isEnabled;
            this.message = message;
            this.priority = priority;
            this.limit = limit;
        }

        public override IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> Restore(VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper> collection)
        {
TagsEditor.Controls.TagsList.TagWrapper wrapper = collection[tagIndex].Data;

ITagNumeric tag = wrapper.GetTagFromTagObject(
                    wrapper.TagObject,
                    ((string)tagPath).Split('.').ToList()) as ITagNumeric;

// Built before the tag is changed so it holds the old state. If the low alarm is off, it stores
// false, an empty message, priority 0 and limit "0" without touching LimitAlarmLo. The path comes
// from the tag name's second '/'-segment, so "Line1/Temp" yields "Temp".
IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> inverse;
if (tag.IsLimitAlarmLoEnabled){inverse = 
                    new LimitLoAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        tag.LimitAlarmLo.IsEnabled.ValueBool,
                        tag.LimitAlarmLo.Message.ValueString,
                        tag.LimitAlarmLo.Priority.ValueInt,
                        tag.LimitAlarmLo.Limit.ValueString);
        } else {inverse = 
                    new LimitLoAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        false,
                        "",
                        0,
                        "0");
}
            wrapper.Index = tagIndex;
            // The tag flag is set even when LimitAlarmLo is null, while the alarm fields need the
            // object.
            tag.IsLimitAlarmLoEnabled = isEnabled;
            if (tag.LimitAlarmLo != null)
            {
                tag.LimitAlarmLo.IsEnabled.Value = isEnabled;
                // Only enabling writes message, priority and limit. Disabling leaves those values
                // on the alarm.
                if (isEnabled)
                {
                    tag.LimitAlarmLo.Message.Value =
                        message;
                    tag.LimitAlarmLo.Priority.Value =
                        priority;
                    tag.LimitAlarmLo.Limit.Value =
                        limit;
                }
            }

            // Guards against a missing view or alarm view and an alarmIndex outside the row list.
            if (alarmIndex >= 0 &&
                    wrapper.View != null &&
                    wrapper.View.AlarmView != null &&
                    wrapper.View.AlarmView.Items.Count > alarmIndex)
            {
                TagsEditor.Controls.
                    TagAlarmItem alarmItem =
                    wrapper.View.AlarmView.Items[alarmIndex];
                alarmItem.LoIsEnabled = isEnabled;
                alarmItem.LoLimit = (string)limit;
                alarmItem.LoMessage= (string)message;
                // The row takes priority as a string, so 5 is shown as "5".
                alarmItem.LoPriority = priority.ToString();
            }

            // Applying this returned memento puts back the low-limit state read earlier.
            return inverse;
        }
    }
}
