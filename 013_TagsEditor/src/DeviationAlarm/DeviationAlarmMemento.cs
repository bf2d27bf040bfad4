/*
 * Records one tag's deviation alarm settings so an undo or redo can put them back. Restore finds
 * the tag by its row index and dotted path, and first copies the tag's current settings into a new
 * memento of the same type. It then writes the stored settings onto the tag and, when itemIndex
 * points at an existing row, onto that row of the alarm view. The memento it returns puts the
 * replaced settings back when it is restored in turn, so undo and redo can keep swapping.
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

namespace DeviationAlarm
{
    class DeviationAlarmMemento : TagMemento
    {
        /// <summary>
        /// Row of the tag's wrapper in the virtualizing collection, while itemIndex is the row in
        /// the alarm view; a negative itemIndex skips the view update.
        /// </summary>
        int index;
        int itemIndex;

        string path;

        bool deviationOn;
        string deviationMessage = "";
        int deviationPriority;
        int deviationTimeToLevelUp;
        /// <summary>
        /// Filled from the constructor's deadBand argument.
        /// </summary>
        double deviationVariance;

        public DeviationAlarmMemento(
            int index, int itemIndex,
            string path, bool deviation,
            string message, int priority,
            int timeToLevelUp, double deadBand)
        {
            this.index = index;
            this.itemIndex = itemIndex;

            this.path = path;

            this.deviationOn = deviation;
            this.deviationMessage = message;
            this.deviationPriority = priority;
            this.deviationTimeToLevelUp = timeToLevelUp;
            this.deviationVariance = deadBand;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagWrapperCollection)
        {
            var tagWrapper = tagWrapperCollection[index].Data;
            // The path is split on '.' into segments, e.g. "a.b" gives ["a", "b"], which
            // GetTagFromTagObject follows to reach the nested tag.
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, path.Split('.').ToList()) as ITagNumeric;
            IMemento<VirtualizingCollection<TagWrapper>> redoMemento;

            // The redo snapshot is taken before any write below, because a later snapshot would
            // hold the values being restored; a disabled alarm is recorded as off with an empty
            // message and zeros.
            if (tag.IsDeviationAlarmEnabled)
            {
                // The redo path is the second '/'-separated segment of the tag name, e.g.
                // "Group/Level/x" gives "Level", so the name needs at least one '/'.
                redoMemento = new DeviationAlarmMemento(
                    index,
                    itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    tag.DeviationAlarm.IsEnabled.ValueBool,
                    tag.DeviationAlarm.Message.ValueString,
                    tag.DeviationAlarm.Priority.ValueInt,
                    tag.DeviationAlarm.TimeToLevelUp.ValueInt,
                    Convert.ToDouble(tag.DeviationAlarm.Variance.Value));
            }
            else
            {
                redoMemento = new DeviationAlarmMemento(
                    this.index,
                    this.itemIndex,
                    tag.Name.ValueString.Split('/')[1],
                    false, "",
                    0, 0, 0);
            }

            tagWrapper.Index = index;
            tag.IsDeviationAlarmEnabled = deviationOn;

            if (tag.DeviationAlarm != null)
            {
                tag.DeviationAlarm.IsEnabled.Value = deviationOn;

                // Switching the alarm off writes only IsEnabled, so message, priority, time to
                // level up and variance keep their previous values on the tag.
                if (deviationOn)
                {
                    tag.DeviationAlarm.Message.Value = deviationMessage;
                    tag.DeviationAlarm.Priority.Value = deviationPriority;
                    tag.DeviationAlarm.TimeToLevelUp.Value = deviationTimeToLevelUp;
                    tag.DeviationAlarm.Variance.Value = deviationVariance;
                }
            }

            if (itemIndex >= 0 && tagWrapper.View != null && tagWrapper.View.AlarmView != null)
            {
                // The view row shows the numbers as strings.
                if (itemIndex < tagWrapper.View.AlarmView.Items.Count)
                {
                    TagAlarmItem item = tagWrapper.View.AlarmView.Items[itemIndex];
                    item.DeviationIsEnabled = deviationOn;
                    item.Variance = deviationVariance.ToString();
                    item.TimeToLevelUp = deviationTimeToLevelUp.ToString();
                    item.DeviationMessage = deviationMessage;
                    item.DeviationPriority = deviationPriority.ToString();
                }
            }

            return redoMemento;
        }
    }
}
