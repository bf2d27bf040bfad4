/*
 * Records the current settings of a tag as undo/redo mementos and hands them to the view's undo
 * history. Each public Push method reads one property from a tag or vector, pairs it with the
 * caller's index, and usually adds the second '/'-separated segment of the tag's Name. Every
 * method ends in PushTagMemento, which records only when undo/redo is allowed and no undo or redo
 * is being replayed. MatchesTrackedValue keeps tagNames and reservedNames in step when a tag is
 * renamed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using AlarmHistoryMementos;
using AlarmHistoryTypeMementos;
using BooleanAlarmFalseMementos;
using BooleanAlarmTrueMementos;
using Editors;
using InitialValueMementos;
using Kernel.Alarm;
using Kernel.Tag;
using MinValueMementos;
using OffMessageMementos;
using OnMessageMementos;
using RetentiveValueMementos;
using SetPointMementos;
using TagCommMementos;
using TagDynamicMementos;
using TagEnumerationAlarms;
using TagQualityMementos;
using TagsEditor.Mementos;
using TagValueMementos;
using TagViewerMementos;
namespace TagsEditor;

public partial class TView : Grid, IView, ISelectable, IDisposable, IComponentConnector
{
    public void PushTagAlarmFalseMemento(ITagBool oTag, int iIndex, int tagAlarmIndex = -1)
    {
        // The name part comes from Split('/')[1], so the tag name must contain at least one '/'.
        // For example, "Group/Pump1" gives "Pump1", and "A/B/C" gives "B".
        TagMemento tagMemento;
        // When the false-state alarm is not enabled, a memento is still pushed, with the values
        // disabled, an empty message and priority 0. That way the history always gets an entry for
        // this call.
        if (oTag.IsBooleanAlarmFalseEnabled)
        {
            tagMemento = new BooleanAlarmFalseMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.BooleanAlarmFalse.IsEnabled.ValueBool, oTag.BooleanAlarmFalse.Message.ValueString, oTag.BooleanAlarmFalse.Priority.ValueInt);
        }
        else
        {
            tagMemento = new BooleanAlarmFalseMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0);
        }

        PushTagMemento(tagMemento);
    }

    public void PushTagAlarmTrueMemento(ITagBool oTag, int iIndex, int tagAlarmIndex = -1)
    {
        TagMemento tagMemento;
        // The enabled check uses IsBooleanAlarmTrueEnabled, but the values themselves are read
        // from oTag.BooleanAlarm.
        if (oTag.IsBooleanAlarmTrueEnabled)
        {
            tagMemento = new BooleanAlarmTrueMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.BooleanAlarm.IsEnabled.ValueBool, oTag.BooleanAlarm.Message.ValueString, oTag.BooleanAlarm.Priority.ValueInt);
        }
        else
        {
            tagMemento = new BooleanAlarmTrueMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0);
        }

        PushTagMemento(tagMemento);
    }

    public void PushTagEnumerationMemento(ITag oTag, int iIndex, int tagAlarmIndex = -1)
    {
        TagMemento tagMemento = null;
        // Only a TagNumeric instance produces a memento. For any other ITag, tagMemento stays
        // null, the guard below skips the push, and the call does nothing.
        if (oTag is TagNumeric tagNumeric)
        {
            if (tagNumeric.IsEnumerationAlarmEnabled)
            {
                tagMemento = new TagEnumerationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], tagNumeric.EnumerationAlarm.IsEnabled.ValueBool, tagNumeric.EnumerationAlarm.Name.ValueString);
            }
            else
            {
                // EnumerationAlarm may be null on this path, so the name falls back to "". When
                // the alarm exists, it is read through NameString rather than Name.ValueString.
                tagMemento = new TagEnumerationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, tagNumeric.EnumerationAlarm?.NameString ?? "");
            }
        }

        if (tagMemento != null)
        {
            PushTagMemento(tagMemento);
        }
    }

    private void PushTagAlarmStateMemento(int iStringIndex, int tagAlarmIndex, bool isEnabled, string value)
    {
        TagMemento memento = new AlarmHistoryMemento(iStringIndex, tagAlarmIndex, isEnabled, value);
        PushTagMemento(memento);
    }

    private void PushTagLabelMemento(int iStringIndex, string tagName, int tagAlarmIndex)
    {
        // Unlike the other mementos, this one is given the view itself along with the string index
        // and tag name.
        TagMemento memento = new AlarmHistoryTypeMemento(this, iStringIndex, tagName, tagAlarmIndex);
        PushTagMemento(memento);
    }

    public void PushTagInitialValueMemento(int iIndex, ITag oTag)
    {
        TagMemento tagMemento = new InitialValueTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.InitialValue.ValueString);
        PushTagMemento(tagMemento);
    }

    public void PushTagRetentiveValueMemento(int iIndex, ITag oTag)
    {
        TagMemento tagMemento = new RetentiveValueTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.RetentiveValue.ValueBool);
        PushTagMemento(tagMemento);
    }

    public void PushTagOnMsgMemento(int iIndex, ITagBool oTag)
    {
        OnMessageTagMemento memento = new OnMessageTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OnMsg.ValueString);
        PushTagMemento(memento);
    }

    public void PushTagOffMsgMemento(int iIndex, ITagBool oTag)
    {
        TagMemento tagMemento = new OffMessageTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OffMsg.ValueString);
        PushTagMemento(tagMemento);
    }

    public void PushTagMinValueMemento(int iIndex, ITagNumeric oTag)
    {
        // The minimum is taken from MinValue.Value, while the maximum below uses
        // MaxValue.ValueReal.
        PushTagMemento(new MinValueTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.MinValue.Value));
    }

    public void PushTagMaxValueMemento(int iIndex, ITagNumeric oTag)
    {
        PushTagMemento(new TagMaxValueChangeMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.MaxValue.ValueReal));
    }

    public void PushTagEngUnitsMemento(int iIndex, ITagNumeric oTag)
    {
        TagMemento tagMemento = new TagEngUnitsChangeMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.EngUnits.ValueString);
        PushTagMemento(tagMemento);
    }

    public void PushTagSetPointMemento(int iIndex, ITagNumeric oTag)
    {
        TagMemento tagMemento = new SetPointTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.SetPoint.ValueString);
        PushTagMemento(tagMemento);
    }

    public void PushCommMemento(int iIndex, ITag oTag)
    {
        TagMemento tagMemento = new TagCommMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Comm.ValueString);
        PushTagMemento(tagMemento);
    }

    public void PushOpcAccessMemento(int iIndex, ITag oTag)
    {
        TagValueMemento memento = new TagValueMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OPCAccess.ValueInt);
        PushTagMemento(memento);
    }

    public void PushIsViewerTagMemento(int iIndex, ITag oTag)
    {
        TagMemento tagMemento = new TagViewerMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.IsViewerTag);
        PushTagMemento(tagMemento);
    }

    public void PushValueOnBadQualityMemento(int iIndex, ITag oTag)
    {
        TagMemento memento = new TagQualityMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.ValueOnBadQuality.ValueBool);
        PushTagMemento(memento);
    }

    public void PushCommDynamicMemento(int iIndex, DynamicVector vector)
    {
        // This memento carries no tag name, only the index and the vector's communication URI.
        TagDynamicMemento memento = new TagDynamicMemento(iIndex, vector.CommUri.Uri);
        PushTagMemento(memento);
    }

    public void PushTagMemento(TagMemento memento)
    {
        // Mementos built while the history is applying an undo or redo are dropped. Without this
        // check, replaying a change would record new entries into the same history.
        if (allowUndoRedo && !undoRedoHistory.InUndoRedo)
        {
            undoRedoHistory.Do(memento);
        }
    }

    /// <summary>
    /// Returns true when the rename is acceptable. If oldName is tracked and newName is not,
    /// oldName moves to reservedNames and newName is added to tagNames. For example, with tagNames
    /// {"A"}, renaming "A" to "B" leaves tagNames {"B"}, adds "A" to reservedNames and returns
    /// true. A null on either side returns false.
    /// </summary>
    internal bool MatchesTrackedValue(string oldName, string newName)
    {
        if (oldName == null || newName == null)
        {
            return false;
        }

        bool isNewNameTracked = false;
        foreach (string item in tagNames)
        {
            if (item == newName)
            {
                isNewNameTracked = true;
                break;
            }
        }

        // If newName is already tracked, or oldName is not, no lists change. The result is then
        // just whether the two names are equal. Renaming "A" to "A" gives true, while renaming to
        // a different, already-tracked name gives false.
        if (tagNames.Contains(oldName) && !isNewNameTracked)
        {
            tagNames.Remove(oldName);
            reservedNames.Add(oldName);
            tagNames.Add(newName);
            return true;
        }

        return oldName.Equals(newName);
    }
}
