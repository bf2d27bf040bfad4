/*
 * Saves the high-limit alarm settings of one numeric tag so they can be written back later.
 * Restore first takes a snapshot of the tag's current high-limit state as a new memento of the
 * same type. It then writes its own stored values onto the tag and, when a matching alarm row is
 * shown, onto that row. It returns the snapshot, so applying that memento reverses this call.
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

namespace App.Alarms.LimitHi
{
    internal class LimitHiAlarmMemento : TagMemento
    {
        /// <summary>
        /// Row of the tag in the virtualized list. Restore reads collection[tagIndex] and also
        /// copies this value into the wrapper's Index.
        /// </summary>
        int tagIndex;
        /// <summary>
        /// Position of the row in the view's alarm list. A negative or out-of-range value skips the
        /// view update.
        /// </summary>
        int alarmIndex;
        /// <summary>
        /// Dot-separated path passed as segments to GetTagFromTagObject, so "A.B" becomes ["A",
        /// "B"].
        /// </summary>
        object tagPath = "";
        bool isEnabled;
        object message;
        int priority;
        object limit;
        public LimitHiAlarmMemento(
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

// The inverse must be built before any write, because it records the tag as it is now. A disabled
// alarm is recorded as false, "", 0 and "0" rather than read from the alarm object. Its path is
// the second '/'-segment of the tag name, so "Group/Pump" gives "Pump".
IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> inverse;
if (tag.IsLimitAlarmHiEnabled){inverse = 
                    new LimitHiAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        tag.LimitAlarmHi.IsEnabled.ValueBool,
                        tag.LimitAlarmHi.Message.ValueString,
                        tag.LimitAlarmHi.Priority.ValueInt,
                        tag.LimitAlarmHi.Limit.ValueString);
        } else {inverse = 
                    new LimitHiAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        false,
                        "",
                        0,
                        "0");
}
            wrapper.Index = tagIndex;
            tag.IsLimitAlarmHiEnabled = isEnabled;
            if (tag.LimitAlarmHi != null)
            {
                tag.LimitAlarmHi.IsEnabled.Value = isEnabled;
                // Message, priority and limit are written only when enabling. Disabling keeps the
                // values the alarm already holds.
                if (isEnabled)
                {
                    tag.LimitAlarmHi.Message.Value =
                        message;
                    tag.LimitAlarmHi.Priority.Value =
                        priority;
                    tag.LimitAlarmHi.Limit.Value =
                        limit;
                }
            }

            // The view may be missing or hold fewer rows, so the row is touched only when
            // alarmIndex is a valid position.
            if (alarmIndex >= 0 &&
                    wrapper.View != null &&
                    wrapper.View.AlarmView != null &&
                    wrapper.View.AlarmView.Items.Count > alarmIndex)
            {
                TagsEditor.Controls.
                    TagAlarmItem alarmItem =
                    wrapper.View.AlarmView.Items[alarmIndex];
                alarmItem.HiIsEnabled = isEnabled;
                // The limit and message casts hold because the constructor only accepts strings
                // for them.
                alarmItem.HiLimit = (string)limit;
                alarmItem.HiMessage= (string)message;
                alarmItem.HiPriority = priority.ToString();
            }

            // Applying the returned memento writes back the state captured above.
            return inverse;
        }
    }
}
