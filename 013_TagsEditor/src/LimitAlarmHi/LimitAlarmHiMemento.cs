/*
 * Keeps one tag's high limit alarm settings so an edit can be undone or redone. Restore looks the
 * tag up by row index and dotted path and saves its present settings as a reverse memento. Only
 * then does it apply the stored flag, message, priority, limit and hysteresis to the tag, and to
 * the alarm view row at itemIndex when that row exists. Limit and hysteresis are held as strings
 * throughout, defaulting to "0".
 */
using System.Linq;
using Memento;
using Kernel;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace LimitAlarmHi
{
    class LimitAlarmHiMemento : TagMemento
    {
        int index;
        int itemIndex;

        string path;

        bool hiOn;
        string hiMessage = "";
        int hipriority;
        /// <summary>
        /// Kept as text and passed unchanged both to the tag's Value and to the view row.
        /// </summary>
        string hiHysteresis = "0";
        string hiLimit = "0";

        public LimitAlarmHiMemento(
            int index, int itemIndex,
            string path, bool hi,
            string message, int priority, string limit, string hysteresis)
        {
            this.index = index;
            this.itemIndex = itemIndex;

            this.path = path;

            this.hiOn = hi;
            this.hiMessage = message;
            this.hipriority = priority;
            this.hiLimit = limit;
            this.hiHysteresis = hysteresis;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagWrapperCollection)
        {
            var tagWrapper = tagWrapperCollection[index].Data;
            // Splitting on '.' turns a path such as "a.b" into the segment list ["a", "b"].
            var tag = tagWrapper.GetTagFromTagObject(tagWrapper.TagObject, path.Split('.').ToList()) as ITagNumeric;
            IMemento<VirtualizingCollection<TagWrapper>> redoMemento;

            // Snapshot first, so the redo memento gets the current values rather than the ones
            // about to be written. A disabled alarm yields off, "", 0 and "0" for limit and
            // hysteresis.
            if (tag.IsLimitAlarmHiEnabled)
            {
                redoMemento = new LimitAlarmHiMemento(this.index, this.itemIndex,
                    tag.Name.ValueString.Split('/')[1], tag.LimitAlarmHi.IsEnabled.ValueBool,
                    tag.LimitAlarmHi.Message.ValueString, tag.LimitAlarmHi.Priority.ValueInt,
                    tag.LimitAlarmHi.Limit.ValueString, tag.LimitAlarmHi.Hysteresis.ValueString);
            }
            else
            {
                redoMemento = new LimitAlarmHiMemento(this.index, this.itemIndex,
                       tag.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");
            }

            tagWrapper.Index=index;
            tag.IsLimitAlarmHiEnabled = hiOn;

            if (tag.LimitAlarmHi != null)
            {
                tag.LimitAlarmHi.IsEnabled.Value = hiOn;

                // When hiOn is false, only IsEnabled changes; the limit and hysteresis stay on the
                // tag.
                if (hiOn)
                {
                    tag.LimitAlarmHi.Message.Value = hiMessage;
                    tag.LimitAlarmHi.Priority.Value = hipriority;
                    tag.LimitAlarmHi.Limit.Value = hiLimit;
                    tag.LimitAlarmHi.Hysteresis.Value = hiHysteresis;
                }
            }

            if (itemIndex >= 0 && tagWrapper.View != null && tagWrapper.View.AlarmView != null)
            {
                // The row is skipped unless itemIndex falls within the alarm view's items.
                if (itemIndex < tagWrapper.View.AlarmView.Items.Count)
                {
                    TagAlarmItem item = tagWrapper.View.AlarmView.Items[itemIndex];
                    item.HiIsEnabled = hiOn;
                    item.HiLimit = hiLimit;
                    item.HiMessage = hiMessage;
                    item.HiPriority = hipriority.ToString();
                    item.HiHysteresis = hiHysteresis;
                }
            }

            return redoMemento;
        }
    }
}
