/*
 * Each Push method captures one property of a tag at a list row (row index, short tag name,
 * current value) in a memento object and hands it to PushTagMemento, which records it in
 * undoHistory only outside undo/redo replay and only when allowUndoRedo is set. IsNameIncluded
 * keeps the TagNames collection in step when a tag is renamed and moves the old name into
 * excludedNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Memento;
using Editors;
using Kernel;
using Kernel.Alarm;
using Kernel.OPCIntegration;
using Kernel.Tag;
using Kernel.ScriptCSharp;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using System.Windows.Threading;
using CommMementos;

#pragma warning disable 1591
namespace TagsEditor
{
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        #region Undo/Redo

        /// <summary>
        /// Only TagNumeric tags produce a memento; for any other tag type nothing is pushed.
        /// tagAlarmIndex defaults to -1 when the caller gives no alarm position.
        /// </summary>
        public void PushTagEnumerationMemento(ITag oTag, int iIndex, int tagAlarmIndex = -1)
        {
            EnumerationAlarmMemento memento = null;
            // The short name is the second '/'-separated segment of the full name, e.g.
            // "Area/Pump1" gives "Pump1"; the name must contain a '/'.
            if (oTag as TagNumeric is TagNumeric oTagNumeric)
            {
                // When the enumeration alarm is off, the memento stores false and an empty alarm
                // name instead of reading EnumerationAlarm.
                if (oTagNumeric.IsEnumerationAlarmEnabled)
                {
                    //enumeration alarm memento
                    memento = new EnumerationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTagNumeric.EnumerationAlarm.IsEnabled.ValueBool, oTagNumeric.EnumerationAlarm.Name.ValueString);
                }
                else
                {
                    //disabled enumeration alarm
                    memento = new EnumerationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "");
                }
            }

            if (memento != null)
                PushTagMemento(memento);
        }

        /// <summary>
        /// Records an alarm's enabled flag and name for the given row and alarm position.
        /// </summary>
        private void PushAlarmStateMemento(int iIndex, int tagAlarmIndex, bool isEnabled, string alarmName)
    {
            var memento = new AlarmStateMemento(iIndex, tagAlarmIndex, isEnabled, alarmName);
            PushTagMemento(memento);
        }

        /// <summary>
        /// Passes this view so that the memento can act on it for the given row and tag name.
        /// </summary>
        private void PushViewRefreshMemento(int iIndex, string tagName)
    {
            var memento = new ViewRefreshMemento(this, iIndex, tagName);
            PushTagMemento(memento);
        }

        public void PushTagInitialValueMemento(int iIndex, ITag oTag)
        {
            
            var memento = new InitialValueMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.InitialValue.ValueString);
            PushTagMemento(memento);
        }

        public void PushTagRetentiveValueMemento(int iIndex, ITag oTag)
        {
            var memento = new RetentiveValueMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.RetentiveValue.ValueBool);
            PushTagMemento(memento);
        }

        public void PushTagOnMsgMemento(int iIndex, ITagBool oTag)
        {
            var memento = new OnMsgMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OnMsg.ValueString);
            PushTagMemento(memento);
        }
        public void PushTagOffMsgMemento(int iIndex, ITagBool oTag)
        {
            var memento = new OffMsgMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OffMsg.ValueString);
            PushTagMemento(memento);
        }
        public void PushTagMinValueMemento(int iIndex, ITagNumeric oTag)
        {
            var memento = new MinValueMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.MinValue.Value);
            PushTagMemento(memento);
        }
        public void PushTagMaxValueMemento(int iIndex, ITagNumeric oTag)
        {
            var memento = new MaxValueMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.MaxValue.ValueReal);
            PushTagMemento(memento);
        }
        public void PushTagEngUnitsMemento(int iIndex, ITagNumeric oTag)
        {
            var memento = new EngUnitsMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.EngUnits.ValueString);
            PushTagMemento(memento);
        }
        public void PushTagSetPointMemento(int iIndex, ITagNumeric oTag)
        {
            var memento = new SetPointMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.SetPoint.ValueString);
            PushTagMemento(memento);
        }
        public void PushCommMemento(int iIndex, ITag oTag)
        {
            var memento = new TagUriMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Comm.ValueString);
            PushTagMemento(memento);
        }
        public void PushOpcAccessMemento(int iIndex, ITag oTag)
        {
            var memento = new OpcAccessMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.OPCAccess.ValueInt);
            PushTagMemento(memento);
        }
        public void PushIsViewerTagMemento(int iIndex, ITag oTag)
        {
            var memento = new IsViewerTagMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.IsViewerTag);
            PushTagMemento(memento);
        }
        public void PushValueOnBadQualityMemento(int iIndex, ITag oTag)
        {
            var memento = new ValueOnBadQualityMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.ValueOnBadQuality.ValueBool);
            PushTagMemento(memento);
        }
        /// <summary>
        /// The memento stores the row index and the vector's CommUri.Uri, with no tag name.
        /// </summary>
        public void PushCommDynamicMemento(int iIndex, DynamicVector vector)
        {
            var memento = new CommDynamicMemento(iIndex, vector.CommUri.Uri);
            PushTagMemento(memento);
        }

        /// <summary>
        /// Single entry point through which every Push method reaches the undo history.
        /// </summary>
        public void PushTagMemento(TagMemento memento)
        {
            // Skipping while InUndoRedo stops a memento that is being replayed by undo or redo
            // from being recorded again as a new action.
            if (!undoHistory.InUndoRedo && allowUndoRedo)
                undoHistory.Do(memento);

        }

        /// <summary>
        /// Returns false if either name is null. Renaming to the same name returns true and changes
        /// nothing.
        /// </summary>
        internal bool IsNameIncluded(string oldName, string newName)
    {
            if (oldName == null)
                return false;
            if (newName == null)
                return false;

            // Set when newName is already in TagNames, i.e. the new name would collide with an
            // existing tag.
            bool exists = false;
            foreach (string name in TagNames)
            {
                if (name == newName)
            {
                    exists = true;
                    break;
                }
            }

            // If oldName is not tracked or newName is taken, no change is made and the result is
            // whether both names are equal: with TagNames {A, B}, A→B gives false, and A→A gives
            // true.
            if (!TagNames.Contains(oldName) || exists)
            {
                return oldName.Equals(newName);
            }

            // Swaps the names: with TagNames {A, B}, A→C leaves TagNames {B, C}, adds A to
            // excludedNames and returns true.
            TagNames.Remove(oldName);
            excludedNames.Add(oldName);
            TagNames.Add(newName);
            return true;
        }
        #endregion
    }
}
