/*
 * Saves and brings back one tag's freeze alarm settings for undo and redo. Restore resolves the
 * tag from a row index and a dotted path. It records what the tag holds now as a new memento, then
 * applies the stored on/off flag, message, priority, time and dead band to the tag. It also
 * applies them to the matching alarm view row when itemIndex is in range. The returned memento
 * undoes this Restore.
 */
using System;
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace FreezeAlarm
{
    class FreezeAlarmMemento : TagMemento
    {
        int index;
        /// <summary>
        /// Row in the alarm view; values below zero or past the item count leave the view
        /// untouched.
        /// </summary>
        int itemIndex;

        string path;

        bool freezeOn;
        string freezeMessage = "";
        int freezePriority;
        int freezeTime;
        double freezeDeadBand;

        public FreezeAlarmMemento(
            int index, int itemIndex,
            string path, bool freeze,
            string message, int priority,
            int time, double deadBand)
        {
            this.index = index;
            this.itemIndex = itemIndex;

            this.path = path;

            this.freezeOn = freeze;
            this.freezeMessage = message;
            this.freezePriority = priority;
            this.freezeTime = time;
            this.freezeDeadBand = deadBand;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagWrapperCollection)
        {
            var tagWrapper = tagWrapperCollection[index].Data;
            // Segments come from splitting the path on '.', so "x.y.z" walks three levels.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, path.Split('.').ToList()) as ITagNumeric;
            IMemento<VirtualizingCollection<TagWrapper>> redoMemento;

            // Capture happens before the writes below, so the redo memento holds the settings
            // being replaced. When the alarm is off, the snapshot is off, "" and zeros.
            if (tag.IsFreezeAlarmEnabled)
            {
                redoMemento = new FreezeAlarmMemento(
                    this.index,
                    this.itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    tag.FreezeAlarm.IsEnabled.ValueBool,
                    tag.FreezeAlarm.Message.ValueString,
                    tag.FreezeAlarm.Priority.ValueInt,
                    tag.FreezeAlarm.Time.ValueInt,
                    Convert.ToDouble(tag.FreezeAlarm.DeadBand.Value));
            }
            else
            {
                redoMemento = new FreezeAlarmMemento(
                    this.index,
                    this.itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    false, "",
                    0, 0, 0);
            }

            tagWrapper.Index = index;
            tag.IsFreezeAlarmEnabled = freezeOn;

            if (tag.FreezeAlarm != null)
            {
                tag.FreezeAlarm.IsEnabled.Value = freezeOn;

                // Other settings are written only when the alarm is turned on; turning it off
                // leaves them as they were.
                if (freezeOn)
                {
                    tag.FreezeAlarm.Message.Value = freezeMessage;
                    tag.FreezeAlarm.Priority.Value = freezePriority;
                    tag.FreezeAlarm.Time.Value = freezeTime;
                    tag.FreezeAlarm.DeadBand.Value = freezeDeadBand;
                }
            }

            if (itemIndex >= 0 && tagWrapper.View != null && tagWrapper.View.AlarmView != null)
            {
                if (itemIndex < tagWrapper.View.AlarmView.Items.Count)
                {
                    TagAlarmItem item = tagWrapper.View.AlarmView.Items[itemIndex];
                    item.FreezeIsEnabled = freezeOn;
                    // The dead band and the time go to the row as text via ToString.
                    item.DeadBand = freezeDeadBand.ToString();
                    item.FreezeTime = freezeTime.ToString();
                    item.FreezeMessage = freezeMessage;
                    item.FreezePriority = freezePriority.ToString();
                }
            }

            return redoMemento;
        }
    }
}
