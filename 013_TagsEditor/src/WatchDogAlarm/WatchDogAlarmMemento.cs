/*
 * Holds one tag's watchdog alarm settings, which are an on/off flag, message, priority and time,
 * for undo and redo. Restore resolves the tag from a row index and a path split on '.'. It saves
 * the tag's current watchdog settings as a new memento before writing the stored ones back. The
 * stored settings also go to the alarm view row at itemIndex when that row exists. Restore returns
 * the new memento so that restoring it reverses the change.
 */
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace WatchDogAlarm
{
    class WatchDogAlarmMemento : TagMemento
    {
        int index;
        /// <summary>
        /// Position in the alarm view's item list; a negative value skips the row update.
        /// </summary>
        int itemIndex;

        string path;

        bool watchDogOn;
        string watchDogMessage = "";
        int watchdogpriority;
        int watchDogTime;

        public WatchDogAlarmMemento(
            int index, int itemIndex,
            string path, bool watchDog,
            string message, int priority,
            int time)
        {
            this.index = index;
            this.itemIndex = itemIndex;

            this.path = path;

            this.watchDogOn = watchDog;
            this.watchDogMessage = message;
            this.watchdogpriority = priority;
            this.watchDogTime = time;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagWrapperCollection)
        {
            var tagWrapper = tagWrapperCollection[index].Data;
            // For example, a path of "a.b" reaches the tag through the segments ["a", "b"].
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, path.Split('.').ToList()) as ITagNumeric;
            IMemento<VirtualizingCollection<TagWrapper>> redoMemento;

            // The snapshot is taken before the tag is changed below, so redo returns the values
            // this Restore replaces; when the alarm is off it is recorded as off, "" and zeros.
            if (tag.IsWatchDogAlarmEnabled)
            {
                redoMemento = new WatchDogAlarmMemento(
                    this.index,
                    this.itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    tag.WatchDogAlarm.IsEnabled.ValueBool,
                    tag.WatchDogAlarm.Message.ValueString,
                    tag.WatchDogAlarm.Priority.ValueInt,
                    tag.WatchDogAlarm.Time.ValueInt);
            }
            else
            {
                redoMemento = new WatchDogAlarmMemento(
                    this.index,
                    this.itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    false, "",
                    0, 0);
            }

            tagWrapper.Index = index;
            tag.IsWatchDogAlarmEnabled = watchDogOn;

            if (tag.WatchDogAlarm != null)
            {
                tag.WatchDogAlarm.IsEnabled.Value = watchDogOn;

                // Switching off changes only IsEnabled, leaving message, priority and time stored
                // on the tag.
                if (watchDogOn)
                {
                    tag.WatchDogAlarm.Message.Value = watchDogMessage;
                    tag.WatchDogAlarm.Priority.Value = watchdogpriority;
                    tag.WatchDogAlarm.Time.Value = watchDogTime;
                }
            }

            if (itemIndex >= 0 && tagWrapper.View != null && tagWrapper.View.AlarmView != null)
            {
                if (itemIndex < tagWrapper.View.AlarmView.Items.Count)
                {
                    TagAlarmItem item = tagWrapper.View.AlarmView.Items[itemIndex];
                    item.WatchDogIsEnabled = watchDogOn;

                    // The watchdog time goes into the row's Time field as text.
                    item.Time = watchDogTime.ToString();
                    item.WatchDogMessage = watchDogMessage;
                    item.WatchDogPriority = watchdogpriority.ToString();
                }
            }

            // Of the alarm mementos, only this one reselects the tag in the view after restoring,
            // when the view exists.
            if (tagWrapper.View != null)
                tagWrapper.View.SetSelectedItem(tagWrapper, false);
            return redoMemento;
        }
    }
}
