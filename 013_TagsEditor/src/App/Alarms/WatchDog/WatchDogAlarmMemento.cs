/*
 * Saves the watchdog alarm settings of one numeric tag, including its time value, so they can be
 * written back later. Restore first records the tag's current watchdog state in a new memento of
 * this type. It then applies its stored values to the tag and to the visible alarm row. It then
 * selects the tag again in its view and returns the recorded memento, which reverses the change.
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

namespace App.Alarms.WatchDog
{
    internal class WatchDogAlarmMemento : TagMemento
    {
        /// <summary>
        /// Row of the tag in the virtualized list. It is used to fetch the wrapper and copied into
        /// wrapper.Index.
        /// </summary>
        int tagIndex;
        /// <summary>
        /// Alarm row in the tag's view. Out-of-range or negative values skip the row update.
        /// </summary>
        int alarmIndex;
        /// <summary>
        /// Dot-separated path, split into segments to find the tag inside the wrapper's tag object.
        /// </summary>
        object tagPath = "";
        bool isEnabled;
        object message;
        int priority;
        /// <summary>
        /// Stored as an int, then written to the alarm's Time and shown in the row as text, so 30
        /// appears as "30".
        /// </summary>
        int time;
        public WatchDogAlarmMemento(
            int tagIndex,
            int alarmIndex,
            string tagPath,
            bool isEnabled,
            string message,
            int priority,
            int time)
        {
            this.tagIndex = tagIndex;
            this.alarmIndex = alarmIndex;
            this.tagPath = tagPath;
            this.isEnabled = isEnabled;
            this.message = message;
            this.priority = priority;
            this.time = time;
        }

        public override IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> Restore(VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper> collection)
        {
TagsEditor.Controls.TagsList.TagWrapper wrapper = collection[tagIndex].Data;

ITagNumeric tag = wrapper.GetTagFromTagObject(
                    wrapper.TagObject,
                    ((string)tagPath).Split('.').ToList()) as ITagNumeric;

// The snapshot must come before the writes, or it would record the new values. With the watchdog
// off it stores false, "", 0 and time 0. Its path is the tag name's second '/'-segment, so
// "Unit/Flow" gives "Flow".
IMemento<VirtualizingCollection<TagsEditor.Controls.TagsList.TagWrapper>> inverse;
if (tag.IsWatchDogAlarmEnabled){inverse = 
                    new WatchDogAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        tag.WatchDogAlarm.IsEnabled.ValueBool,
                        tag.WatchDogAlarm.Message.ValueString,
                        tag.WatchDogAlarm.Priority.ValueInt,
                        tag.WatchDogAlarm.Time.ValueInt);
        } else {inverse = 
                    new WatchDogAlarmMemento(
                        tagIndex,
                        alarmIndex,
                        tag.Name.ValueString.Split('/')[1],
                        false,
                        "",
                        0,
                        0);
}
            wrapper.Index = tagIndex;
            // This flag is set even when WatchDogAlarm is null. The alarm's own fields are written
            // only when that object exists.
            tag.IsWatchDogAlarmEnabled = isEnabled;
            if (tag.WatchDogAlarm != null)
            {
                tag.WatchDogAlarm.IsEnabled.Value = isEnabled;
                // Disabling changes only the enabled flags and keeps the existing message,
                // priority and time.
                if (isEnabled)
                {
                    tag.WatchDogAlarm.Message.Value =
                        message;
                    tag.WatchDogAlarm.Priority.Value =
                        priority;
                    tag.WatchDogAlarm.Time.Value =
                        time;
                }
            }

            // The row is updated only when a view and alarm view exist and alarmIndex is within
            // their item count.
            if (alarmIndex >= 0 &&
                    wrapper.View != null &&
                    wrapper.View.AlarmView != null &&
                    wrapper.View.AlarmView.Items.Count > alarmIndex)
            {
                TagsEditor.Controls.
                    TagAlarmItem alarmItem =
                    wrapper.View.AlarmView.Items[alarmIndex];
                alarmItem.WatchDogIsEnabled = isEnabled;
                alarmItem.Time = time.ToString();
                alarmItem.WatchDogMessage = (string)message;
                alarmItem.WatchDogPriority = priority.ToString();
            }

            // The restored tag is selected again in the view when the view exists.
            if (wrapper.View != null)
                wrapper.View.SetSelectedItem(wrapper, false);

            // The returned memento writes back the watchdog state captured before the writes.
            return inverse;
        }
    }
}
