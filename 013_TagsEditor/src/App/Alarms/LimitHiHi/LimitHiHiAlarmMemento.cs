/*
 * Saves the high-high limit alarm settings of one numeric tag so they can be written back later.
 * Restore first records the tag's current high-high state in a fresh memento of this type. It then
 * applies its stored values to the tag and to the visible alarm row, if there is one. It returns
 * the fresh memento, so applying that reverses the change.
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

namespace App.Alarms.LimitHiHi
{
    internal class LimitHiHiAlarmMemento : TagMemento
    {
        /// <summary>
        /// Index into the virtualized tag list. It is used both to fetch the wrapper and to reset
        /// the wrapper's Index.
        /// </summary>
        int tagIndex;
        /// <summary>
        /// Row in the view's alarm list. Values below zero or at or past the row count leave the
        /// view alone.
        /// </summary>
        int alarmIndex;
        /// <summary>
        /// Path split on '.' into the segments used to locate the tag inside the wrapper's tag
        /// object.
        /// </summary>
        object tagPath = "";
        bool isEnabled;
        object message;
        int priority;
        object limit;
        public LimitHiHiAlarmMemento(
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

// Capture happens before the writes below, or the inverse would hold the new values. When
// IsLimitAlarmHiHiEnabled is false, defaults of false, "", 0 and "0" are stored instead. The
// inverse's path takes the part after the first '/', so "Area/Valve" gives "Valve".
IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> inverse;
if (tag.IsLimitAlarmHiHiEnabled){inverse = 
                    new LimitHiHiAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        tag.LimitAlarmHiHi.IsEnabled.ValueBool,
                        tag.LimitAlarmHiHi.Message.ValueString,
                        tag.LimitAlarmHiHi.Priority.ValueInt,
                        tag.LimitAlarmHiHi.Limit.ValueString);
        } else {inverse = 
                    new LimitHiHiAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        false,
                        "",
                        0,
                        "0");
}
            // Keeps the wrapper's Index equal to the row this memento addresses.
            wrapper.Index = tagIndex;
            tag.IsLimitAlarmHiHiEnabled = isEnabled;
            if (tag.LimitAlarmHiHi != null)
            {
                tag.LimitAlarmHiHi.IsEnabled.Value = isEnabled;
                // When disabling, only the enabled flags change and the old message, priority and
                // limit stay on the alarm.
                if (isEnabled)
                {
                    tag.LimitAlarmHiHi.Message.Value =
                        message;
                    tag.LimitAlarmHiHi.Priority.Value =
                        priority;
                    tag.LimitAlarmHiHi.Limit.Value =
                        limit;
                }
            }

            // Updating the row is optional: it needs a view, an alarm view and an alarmIndex
            // within its item count.
            if (alarmIndex >= 0 &&
                    wrapper.View != null &&
                    wrapper.View.AlarmView != null &&
                    wrapper.View.AlarmView.Items.Count > alarmIndex)
            {
                TagsEditor.Controls.
                    TagAlarmItem alarmItem =
                    wrapper.View.AlarmView.Items[alarmIndex];
                alarmItem.HiHiIsEnabled = isEnabled;
                alarmItem.HiHiLimit = (string)limit;
                alarmItem.HiHiMessage= (string)message;
                // The row holds priority as text, so 3 is shown as "3".
                alarmItem.HiHiPriority = priority.ToString();
            }

            // The returned memento restores the high-high state read before the writes.
            return inverse;
        }
    }
}
