/*
 * Records undo history just before a tag property changes. The handler receives property-changing
 * notifications and ignores them when there is no history, while an undo or redo is being
 * replayed, or when the property is SelectedMember. Otherwise it finds the list row of the edited
 * tag and pushes a memento chosen by the property name. Alarm properties push only when the tag
 * has no such alarm yet or the existing alarm reports CanPush. Any name without its own case gets
 * a generic property memento.
 */
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using Editors;
using System.Windows.Controls;
using TagsEditor.PropertyObjects;
using WPFHelpers.DataVirtualization;

namespace TagsEditor
{
    public partial class TView : Grid, IView
    {
        /// <summary>
        /// Runs before the new value is applied, so each Push call saves the tag's current state
        /// for undo.
        /// </summary>
        void OnTagPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (undoRedoHistory == null) return;
            {
                // Changes made while history is being replayed must not be recorded again, or one
                // undo step would create a new entry.
                if (undoRedoHistory.InUndoRedo) return;

                if (e.PropertyName.Equals("SelectedMember")) return;

                // The resolved tag is used by every case below except the two communication cases,
                // which take their tag from the sender.
                ITag tag = ResolveSelectedTag(sender);
                // Stays -1 when no row matches, and is then passed on as is to every Push call.
                int index = -1;

                // When this check on the selection passes, the row is found by name among the
                // selected items. Otherwise the index comes from the single SelectedItem.
                if (TagList.CompareSelectedItemsWithOne(false, true, false))
                {
                    foreach (DataWrapper<Controls.TagsList.TagWrapper> item in TagList.SelectedItems)
                    {
                        if (sender is TPropertyTag)
                        {
                            // The first selected row whose AtomicName is a prefix of the sender's
                            // tag name wins. A row named "Pump" would match a sender named "Pump2"
                            // if it is listed first.
                            if (((TPropertyTag)sender).TagName.Text.StartsWith(((ITypeString)item.Data.TagObject).AtomicName))
                            {
                                // This is the position in TagList.Items, while the
                                // single-selection branch reads the wrapper's own Index.
                                index = TagList.Items.IndexOf(item);
                                break;
                            }
                        }
                    }
                }
                else if (TagList.SelectedItem != null) index = (TagList.SelectedItem as DataWrapper<Controls.TagsList.TagWrapper>).Index;

                string str = e.PropertyName;
                switch (str)
                {
                    case "Enumeration":
                        {
                            ITagNumeric tag_num = tag as ITagNumeric;
                            // Only this case checks the cast result, and it returns without
                            // recording when the tag is not numeric.
                            if (tag_num == null) return;
                            if (tag_num.EnumerationAlarm == null || tag_num.EnumerationAlarm.CanPush)
                                PushTagEnumerationMemento(tag_num, index, -1);
                        }
                        break;
                    case "HiHi":
                        // The limit cases and the Enumeration case use the same rule as the nested
                        // if/else cases further down: push when the alarm is missing or its
                        // CanPush is true.
                        if ((tag as ITagNumeric).LimitAlarmHiHi == null || (tag as ITagNumeric).LimitAlarmHiHi.CanPush)
                            PushTagHiHiMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "Hi":
                        if ((tag as ITagNumeric).LimitAlarmHi == null || (tag as ITagNumeric).LimitAlarmHi.CanPush)
                            PushTagHiMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "Lo":
                        if ((tag as ITagNumeric).LimitAlarmLo == null || (tag as ITagNumeric).LimitAlarmLo.CanPush)
                            PushTagLoMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "LoLo":
                        if ((tag as ITagNumeric).LimitAlarmLoLo == null || (tag as ITagNumeric).LimitAlarmLoLo.CanPush)
                            PushTagLoLoMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "WatchDog":
                        if ((tag as ITagNumeric).WatchDogAlarm != null)
                        {
                            if ((tag as ITagNumeric).WatchDogAlarm.CanPush)
                                PushTagWatchDogMemento(tag as ITagNumeric, index, -1);
                        }
                        else PushTagWatchDogMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "Deviation":
                        if ((tag as ITagNumeric).DeviationAlarm != null)
                        {
                            if ((tag as ITagNumeric).DeviationAlarm.CanPush)
                                PushTagDeviationMemento(tag as ITagNumeric, index, -1);
                        }
                        else PushTagDeviationMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "AlarmTrue":
                        if ((tag as ITagBool).BooleanAlarm != null)
                        {
                            if ((tag as ITagBool).BooleanAlarm.CanPush)
                                PushTagAlarmTrueMemento(tag as ITagBool, index, -1);
                        }
                        else PushTagAlarmTrueMemento(tag as ITagBool, index, -1);
                        break;
                    case "AlarmFalse":
                        if ((tag as ITagBool).BooleanAlarmFalse != null)
                        {
                            if ((tag as ITagBool).BooleanAlarmFalse.CanPush)
                                PushTagAlarmFalseMemento(tag as ITagBool, index, -1);
                        }
                        else PushTagAlarmFalseMemento(tag as ITagBool, index, -1);
                        break;
                    case "Freeze":
                        if ((tag as ITagNumeric).FreezeAlarm != null)
                        {
                            // The freeze alarm's CanPush is read through the IWatchDogAlarm
                            // interface.
                            if (((IWatchDogAlarm)(tag as ITagNumeric).FreezeAlarm).CanPush)
                                PushTagFreezeMemento(tag as ITagNumeric, index, -1);
                        }
                        else PushTagFreezeMemento(tag as ITagNumeric, index, -1);
                        break;
                    case "CommUri":
                        if ((sender as TPropertyTag) != null)
                            PushCommMemento(index, ((TPropertyTag)sender).Tag);
                        break;
                    case "CommDynamic":
                        if ((sender as TPropertyTagArray1Dim) != null)
                            PushCommDynamicMemento(index, ((TPropertyTagArray1Dim)sender).DynURI.Tag);
                        break;
                    default:
                        // Any other property name is recorded as a generic memento keyed by that
                        // name.
                        PushPropertyMemento(index, tag, e.PropertyName.ToString());
                        break;
                }
            }
        }
    }
}
