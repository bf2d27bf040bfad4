using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Memento;
using Editors;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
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

        private void PushAlarmStateMemento(int iIndex, int tagAlarmIndex, bool isEnabled, string alarmName)
    {
            var memento = new AlarmStateMemento(iIndex, tagAlarmIndex, isEnabled, alarmName);
            PushTagMemento(memento);
        }

        private void PushViewRefreshMemento(int iIndex, string tagName)
    {
            var memento = new ViewRefreshMemento(this, iIndex, tagName);
            PushTagMemento(memento);
        }

        /// <summary>
        /// Renames oldName to newName in the tracked name set and returns true; returns false if
        /// either name is null. If oldName is not tracked or newName is already taken, nothing
        /// changes and the result is true only when the two names are equal, so renaming a tag to
        /// its own name still succeeds.
        /// </summary>
        internal bool IsNameIncluded(string oldName, string newName)
    {
            if (oldName == null)
                return false;
            if (newName == null)
                return false;

            bool exists = false;
            foreach (string name in TagNames)
            {
                if (name == newName)
            {
                    exists = true;
                    break;
                }
            }

            if (!TagNames.Contains(oldName) || exists)
            {
                return oldName.Equals(newName);
            }

            // The old name goes to excludedNames as well as out of TagNames, so the set stays one
            // entry per tag after the swap.
            TagNames.Remove(oldName);
            excludedNames.Add(oldName);
            TagNames.Add(newName);
            return true;
        }
        #endregion
    }
}
