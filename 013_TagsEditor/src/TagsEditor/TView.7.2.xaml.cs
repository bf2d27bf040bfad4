/*
 * Records undo entries just before a tag property changes in the editor. The property-changing
 * handler first skips calls with no undo history, calls made while an undo or redo is running, and
 * selection changes. It then resolves the affected tag and its row index in TagList, and uses the
 * property name to pick a memento push. Alarm properties are not recorded when the tag's alarm
 * object reports it cannot push. Communication properties need a particular sender type, and any
 * other property falls back to a generic property memento.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Editors;
using WPFHelpers.DataVirtualization;
using TagsEditor.PropertyObjects;
using TagsEditor.Controls.TagsList;
using Kernel;
using TagsEditor.Controls;
using Kernel.Tag;

namespace TagsEditor
{
    public partial class TView : Grid, IView, ISelectable
    {
        /// <summary>
        /// PropertyChanging fires before the new value is stored, so each memento pushed here can
        /// hold the value that an undo should bring back.
        /// </summary>
        private void HandlePropertyChanging(object s, PropertyChangingEventArgs a)
        {
            // With no undo history there is nowhere to record, so every change passes through
            // unrecorded.
            if (undoHistory == null)
                return;
            // Without this check, the property changes made by an undo or redo would push new
            // entries onto the same history they are being replayed from.
            if (undoHistory.InUndoRedo)
                return;

            // Changes to the selected member are never recorded as undoable edits.
            if (a.PropertyName.Equals("SelectedMember"))
                return;

            ITag t = FindSelectedTag(s);
            // The index stays -1 when no matching selected row is found.
            int index = -1;
            // With a multi-row selection, the first selected row whose AtomicName is a prefix of
            // the sender's TagName text wins. For example, TagName "Pump1.Speed" matches a row
            // whose AtomicName is "Pump1", and its position in Items becomes the index.
            if (TagList.CompareSelectedItemsWithOne(false, true, false))
            {
                foreach (DataWrapper<TagWrapper> dw in TagList.SelectedItems)
                {
                    if (s is TPropertyTag && (s as TPropertyTag).TagName.Text.StartsWith(dw.Data.TagObject.AtomicName))
                    {
                        index = TagList.Items.IndexOf(dw);
                        break;
                    }
                }
            }
            else if (TagList.SelectedItem != null)
            {
                // A single selection uses the wrapper's own Index rather than its position in
                // Items.
                index = (TagList.SelectedItem as DataWrapper<TagWrapper>).Index;
            }

            switch (a.PropertyName)
            {
                // In each alarm case, a tag whose alarm object exists but has CanPush false ends
                // the handler with nothing recorded. If the alarm object is null, the push still
                // runs.
                case "Lo":
                    if (t is ITagNumeric && (t as ITagNumeric).LimitAlarmLo != null)
                    {
                        if (!(t as ITagNumeric).LimitAlarmLo.CanPush)
                            return;
                    }
                    PushTagLoMemento(t as ITagNumeric, index, -1);
                    break;
                case "LoLo":
                    if (t is ITagNumeric && (t as ITagNumeric).LimitAlarmLoLo != null)
                    {
                        if (!(t as ITagNumeric).LimitAlarmLoLo.CanPush)
                            return;
                    }
                    PushTagLoLoMemento(t as ITagNumeric, index, -1);
                    break;
                case "Hi":
                    if (t is ITagNumeric && (t as ITagNumeric).LimitAlarmHi != null)
                    {
                        if (!(t as ITagNumeric).LimitAlarmHi.CanPush)
                            return;
                    }
                    PushTagHiMemento(t as ITagNumeric, index, -1);
                    break;
                case "HiHi":
                    if (t is ITagNumeric && (t as ITagNumeric).LimitAlarmHiHi != null)
                    {
                        if (!(t as ITagNumeric).LimitAlarmHiHi.CanPush)
                            return;
                    }
                    PushTagHiHiMemento(t as ITagNumeric, index, -1);
                    break;
                // The boolean alarm cases follow the same pattern, but check ITagBool alarms
                // instead of numeric ones.
                case "AlarmTrue":
                    if (t is ITagBool && (t as ITagBool).BooleanAlarm != null)
                    {
                        if (!(t as ITagBool).BooleanAlarm.CanPush)
                            return;
                    }
                    PushTagAlarmTrueMemento(t as ITagBool, index, -1);
                    break;
                case "AlarmFalse":
                    if (t is ITagBool && (t as ITagBool).BooleanAlarmFalse != null)
                    {
                        if (!(t as ITagBool).BooleanAlarmFalse.CanPush)
                            return;
                    }
                    PushTagAlarmFalseMemento(t as ITagBool, index, -1);
                    break;
                case "WatchDog":
                    if (t is ITagNumeric && (t as ITagNumeric).WatchDogAlarm != null)
                    {
                        if (!(t as ITagNumeric).WatchDogAlarm.CanPush)
                            return;
                    }
                    PushTagWatchDogMemento(t as ITagNumeric, index, -1);
                    break;
                case "Enumeration":
                    ITagNumeric t_Num = t as ITagNumeric;
                    // A tag that is not numeric gets a generic property memento under the name
                    // "Enumeration" instead of an alarm memento.
                    if (t_Num == null)
                    {
                        RecordPropertyMemento(index, t, a.PropertyName.ToString());
                        break;
                    }
                    if (t_Num.EnumerationAlarm != null)
                    {
                        if (!t_Num.EnumerationAlarm.CanPush)
                            return;
                    }
                    PushTagEnumerationMemento(t_Num, index, -1);
                    break;
                case "Deviation":
                    if (t is ITagNumeric && (t as ITagNumeric).DeviationAlarm != null)
                    {
                        if (!(t as ITagNumeric).DeviationAlarm.CanPush)
                            return;
                    }
                    PushTagDeviationMemento(t as ITagNumeric, index, -1);
                    break;
                case "Freeze":
                    if (t is ITagNumeric && (t as ITagNumeric).FreezeAlarm != null)
                    {
                        if (!(t as ITagNumeric).FreezeAlarm.CanPush)
                            return;
                    }
                    PushTagFreezeMemento(t as ITagNumeric, index, -1);
                    break;
                case "CommUri":
                    // CommUri is recorded only when the sender is a TPropertyTag, and the memento
                    // uses that sender's Tag.
                    if (!(s is TPropertyTag))
                        return;
                    PushCommMemento(index, (s as TPropertyTag).Tag);
                    break;
                case "CommDynamic":
                    // CommDynamic is recorded only from a TPropertyTagArray1Dim, and uses the tag
                    // held by its DynURI.
                    if (!(s is TPropertyTagArray1Dim))
                        return;
                    PushCommDynamicMemento(index, (s as TPropertyTagArray1Dim).DynURI.Tag);
                    break;
                default:
                    // Every other property name is recorded as a generic memento keyed by that
                    // name.
                    RecordPropertyMemento(index, t, a.PropertyName.ToString());
                    break;
            }
            return;
        }
    }
}
