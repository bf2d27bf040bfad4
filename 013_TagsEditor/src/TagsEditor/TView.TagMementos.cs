/*
 * Records undo/redo snapshots of tag edits in the tag list and keeps the view's shared
 * undoRedoHistory in step with the selected property panel. Each Push method captures one slice of
 * a tag's current state (name and sizes, type, description, comm, or one alarm's settings) into a
 * memento keyed by row index, then hands it to PushTagMemento. Redo and the compound begin/end
 * pair drive undoRedoHistory and, when SelectedTProperty is a TPropertySampleTag, run the same
 * operation on it.
 */
namespace TagsEditor;

using TagStateMementos;
using DeviationAlarm;
using Editors;
using System;
using System.Linq;
using System.Windows.Controls;
using Kernel.Tag;
using Memento;
using WPFHelpers.DataVirtualization;
using TagsEditor.PropertyObjects;
using FreezeAlarm;
using WatchDogAlarm;
using LimitAlarmHi;
using TagPropertyMementos;
using AlarmHiHiMementos;
using TagTypeMementos;
using AlarmLoMementos;
using TagPathMementos;
using TagsEditor.Mementos;
using TagLocationMementos;
using TagMoveMementos;
using TagDescriptionMementos;
using TagCommMementos;

public partial class TView : Grid, IView, ISelectable, IDisposable
{
    /// <summary>
    /// Walks every row of TagList and, for each wrapped tag whose Name equals oldName and that
    /// currently has errors, asks it to recheck its name. Rows that are not
    /// DataWrapper&lt;TagWrapper&gt; are skipped, and every matching row is rechecked, not just the
    /// first.
    /// </summary>
    public void CheckTagErrorsName(string oldName)
    {
        for (int i = 0; i < TagList.Items.Count; i++)
        {
            if (TagList.Items[i] is DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> l3) 
            {
                var l1 = l3.Data;
                if (l1.Name == oldName)
                {
                    if (l1.HasErrors)
                    {
                        l1.CheckInvalidTagName(oldName);
                    }
                }
            }
        }
    }

    #region Undo/Redo

    /// <summary>
    /// Does nothing when the history has nothing to redo. When the selection comparison succeeds,
    /// the selection is cleared and reselection is blocked while the history replays. Otherwise a
    /// TPropertySampleTag panel redoes its own step first. Reselection is re-enabled only after
    /// undoRedoHistory.Redo returns.
    /// </summary>
    public void Redo()
    {
        if (undoRedoHistory.CanRedo)
        {
            if (TagList.CompareSelectedItemsWithOne(false, true, false))
            {
                TagList.SelectedIndex = -1;
                canReselectInUndoRedo = false;
            }
            else if (SelectedTProperty is TPropertySampleTag m2)
            {
                m2.Redo();
            }

            undoRedoHistory.Redo();
            canReselectInUndoRedo = true;

            // The document is marked dirty only when undo entries remain after the redo; with zero
            // the flag is left as it was.
            if (undoRedoHistory.UndoCount != 0)
            {
                document.IsDirty = true;
            }

            if (TagList.Items.Count > 0)
            {
                // Scrolls back to the first row only when the selected count differs from the
                // count in indexTagWrappers.
                if (selectedItems.Count != indexTagWrappers.Count)
                {
                    TagList.ScrollIntoView(TagList.Items[0]);
                }
            }
        }
    }

    /// <summary>
    /// The view's compound is opened before the panel's and EndComposedMemento closes them in
    /// reverse order, so the panel's compound sits inside the view's. Every call here must be
    /// paired with EndComposedMemento.
    /// </summary>
    public void BeginComposedMemento()
    {
        undoRedoHistory.BeginCompoundDo();
        if (SelectedTProperty is TPropertySampleTag m2)
        {
            m2.BeginCompoundDo();
        } 
    }

    public void EndComposedMemento()
    {
        if (SelectedTProperty is TPropertySampleTag m2)
        {
            m2.EndCompoundDo();
        } 
        undoRedoHistory.EndCompoundDo();
    }

    /// <summary>
    /// Returns false instead of failing when no history object exists yet.
    /// </summary>
    public bool IsCompoundindDo
    {
        get
        {
            if (undoRedoHistory != null)
            {
                return undoRedoHistory.IsCompoundindDo;
            }
            return false;
        }
    }
    
    #endregion

    #region To Edit Undo/Redo or Clipboard Paste

    /// <summary>
    /// Reads and writes isFocusPending, so this property and that field are the same flag under two
    /// names.
    /// </summary>
    public bool IsPastingCells
    {
        get { return isFocusPending; }
        set { isFocusPending = value; }
    }
    
    #endregion

    #region Undo/Redo memento - TAG
    
    /// <summary>
    /// Returns without pushing when the wrapper or its Data is null. The memento is built with Name
    /// as both its first and its last argument, alongside the dimension and the three sizes.
    /// </summary>
    public void PushTagNameMemento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        if (oDataWrapper == null)
        {
            return;
        }
        int l0 = oDataWrapper.Index;
        var l1 = oDataWrapper.Data;
        if (l1 == null)
        {
            return;
        }
        TagStateMemento m2 = new TagStateMemento(l0, l1.Name, l1.Dimension, l1.Size1, l1.Size2, l1.Size3, l1.Name);
        PushTagMemento(m2);
    }

    /// <summary>
    /// Has no null checks, unlike PushTagNameMemento, so a null wrapper or Data throws
    /// NullReferenceException. Also captures the Dynamic flag along with the dimension and sizes.
    /// </summary>
    public void PushTagDimensionMemento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        int l0 = oDataWrapper.Index;
        var l1 = oDataWrapper.Data;
        TagPropertyMemento m2 = new TagPropertyMemento(l0, l1.Dimension, l1.Size1, l1.Size2, l1.Size3, l1.Name, l1.Dynamic);
        PushTagMemento(m2);
    }

    /// <summary>
    /// Has no null checks; a null wrapper or Data throws. Saves the type together with the
    /// dimension and all three sizes.
    /// </summary>
    public void PushTagTypeMemento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        int l0 = oDataWrapper.Index;
        var l1 = oDataWrapper.Data;
        TagTypeMemento m2 = new TagTypeMemento(l0, l1.Type, l1.Dimension, l1.Size1, l1.Size2, l1.Size3, l1.Name);
        PushTagMemento(m2);
    }

    /// <summary>
    /// Skips a null wrapper, but Data is not checked. Only Size1 and the name go into a
    /// TagPathMemento.
    /// </summary>
    public void PushTagSize1Memento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        if (oDataWrapper != null)
        {
            int l0 = oDataWrapper.Index;
            var l1 = oDataWrapper.Data;
            TagPathMemento m2 = new TagPathMemento(l0, l1.Size1, l1.Name);
            PushTagMemento(m2);
        }
    }

    /// <summary>
    /// Same pattern as PushTagSize1Memento, storing Size2 in a TagLocationMemento.
    /// </summary>
    public void PushTagSize2Memento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        if (oDataWrapper != null)
        {
            int l0 = oDataWrapper.Index;
            var l1 = oDataWrapper.Data;
            TagLocationMemento m2 = new TagLocationMemento(l0, l1.Size2, l1.Name);
            PushTagMemento(m2);
        }
    }

    /// <summary>
    /// Same pattern again, storing Size3 in a TagMoveMemento.
    /// </summary>
    public void PushTagSize3Memento(DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
    {
        if (oDataWrapper != null)
        {
            int l0 = oDataWrapper.Index;
            var l1 = oDataWrapper.Data;
            TagMoveMemento m2 = new TagMoveMemento(l0, l1.Size3, l1.Name);
            PushTagMemento(m2);
        }
    }

    /// <summary>
    /// The key is the second '/'-separated segment of the name, so "Group/Pump1" gives "Pump1". A
    /// name with no '/' leaves Split with one element, and indexing [1] throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void PushTagDescriptionMemento(ITag oTag, Int32 iIndex)
    {
        TagDescriptionMemento m2;
        m2 = new TagDescriptionMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Description.ValueString);
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Uses the same name key as PushTagDescriptionMemento and stores the Comm value string.
    /// </summary>
    public void PushTagCommMemento(ITag oTag, Int32 iIndex)
    {
        TagCommMemento m2;
        m2 = new TagCommMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Comm.ValueString);
        PushTagMemento(m2);
    }
    #endregion
 
    #region Undo/Redo memento - TAG ALARM
    
    /// <summary>
    /// tagAlarmIndex is -1 when the caller omits it. When the alarm is disabled, a placeholder
    /// memento is still pushed: enabled false, empty message and zeros. That way the undo stack
    /// gets an entry either way.
    /// </summary>
    public void PushTagDeviationMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        DeviationAlarmMemento m2;
       if (oTag.IsDeviationAlarmEnabled)
        {
           m2 = new DeviationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.DeviationAlarm.IsEnabled.ValueBool, oTag.DeviationAlarm.Message.ValueString, oTag.DeviationAlarm.Priority.ValueInt, oTag.DeviationAlarm.TimeToLevelUp.ValueInt, oTag.DeviationAlarm.Variance.ValueReal);        
        }
        else
        {
            m2 = new DeviationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0, 0);
        }
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Same pattern as the deviation memento, but it stores Time and DeadBand, with zero
    /// placeholders when the freeze alarm is disabled.
    /// </summary>
    public void PushTagFreezeMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        FreezeAlarmMemento m2;
        if (oTag.IsFreezeAlarmEnabled)
        {
            m2 = new FreezeAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.FreezeAlarm.IsEnabled.ValueBool, oTag.FreezeAlarm.Message.ValueString, oTag.FreezeAlarm.Priority.ValueInt, oTag.FreezeAlarm.Time.ValueInt, oTag.FreezeAlarm.DeadBand.ValueReal);        
        }
        else
        {
            m2 = new FreezeAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0, 0);
        }
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Has no real-valued field, so the placeholder has only two zeros. Each branch pushes its own
    /// memento instead of sharing one push after the if.
    /// </summary>
    public void PushTagWatchDogMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        if (oTag.IsWatchDogAlarmEnabled)
        {
            WatchDogAlarmMemento m2 = new WatchDogAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.WatchDogAlarm.IsEnabled.ValueBool, oTag.WatchDogAlarm.Message.ValueString, oTag.WatchDogAlarm.Priority.ValueInt, oTag.WatchDogAlarm.Time.ValueInt);        
            PushTagMemento(m2);
        }
        else
        {
            WatchDogAlarmMemento m2 = new WatchDogAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0);
            PushTagMemento(m2);
        }
    }
    
    /// <summary>
    /// Limit and Hysteresis are kept as strings, so the disabled placeholder uses "0" text rather
    /// than numbers.
    /// </summary>
    public void PushTagHiMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        LimitAlarmHiMemento m2;
        if (oTag.IsLimitAlarmHiEnabled)
        {
            m2 = new LimitAlarmHiMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmHi.IsEnabled.ValueBool, oTag.LimitAlarmHi.Message.ValueString, oTag.LimitAlarmHi.Priority.ValueInt, oTag.LimitAlarmHi.Limit.ValueString, oTag.LimitAlarmHi.Hysteresis.ValueString);        
        }
        else
        {
            m2 = new LimitAlarmHiMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");
        }
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Same shape as the Hi memento, reading LimitAlarmHiHi.
    /// </summary>
    public void PushTagHiHiMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        LimitAlarmHiHiMemento m2;
        if (oTag.IsLimitAlarmHiHiEnabled)
        {
            m2 = new LimitAlarmHiHiMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmHiHi.IsEnabled.ValueBool, oTag.LimitAlarmHiHi.Message.ValueString, oTag.LimitAlarmHiHi.Priority.ValueInt, oTag.LimitAlarmHiHi.Limit.ValueString, oTag.LimitAlarmHiHi.Hysteresis.ValueString);        
        }
        else
        {
            m2 = new LimitAlarmHiHiMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");
        }
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Same shape as the Hi memento, reading LimitAlarmLo.
    /// </summary>
    public void PushTagLoMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        LimitAlarmLoMemento m2;
        if (oTag.IsLimitAlarmLoEnabled)
        {
            m2 = new LimitAlarmLoMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmLo.IsEnabled.ValueBool, oTag.LimitAlarmLo.Message.ValueString, oTag.LimitAlarmLo.Priority.ValueInt, oTag.LimitAlarmLo.Limit.ValueString, oTag.LimitAlarmLo.Hysteresis.ValueString);        
        }
        else
        {
            m2 = new LimitAlarmLoMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");
        }
        PushTagMemento(m2);
    }
    
    /// <summary>
    /// Same shape as the Hi memento, reading LimitAlarmLoLo.
    /// </summary>
    public void PushTagLoLoMemento(ITagNumeric oTag, Int32 iIndex, Int32 tagAlarmIndex = -1)
    {
        LimitAlarmLoLoMemento m2;
        if (oTag.IsLimitAlarmLoLoEnabled)
        {
            m2 = new LimitAlarmLoLoMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmLoLo.IsEnabled.ValueBool, oTag.LimitAlarmLoLo.Message.ValueString, oTag.LimitAlarmLoLo.Priority.ValueInt, oTag.LimitAlarmLoLo.Limit.ValueString, oTag.LimitAlarmLoLo.Hysteresis.ValueString);        
        }
        else
        {
            m2 = new LimitAlarmLoLoMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");
        }
        PushTagMemento(m2);
    }
    
    #endregion
}
