/*
 * Swaps a menu's orientation for undo and redo, stored as the selected index of its orientation
 * combo property. Restore resolves the object by index, and by child name inside a GGrouping when
 * one is stored. It records the current index in a new memento of the same form, then sets the
 * stored index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Memento;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace App.Mementos.MenuOrientation
{
    class MenuOrientationMemento : GraphicsMemento
    {
        private readonly int m_nObjectIndex;
        /// <summary>
        /// Only the combo index is kept, so the restored orientation is whatever item sits at that
        /// index in the combo when Restore runs.
        /// </summary>
        private readonly int m_nOrientationIndex;
        private readonly string m_sChildName;

        /// <summary>
        /// Constructor for menu object.
        /// </summary>
        public MenuOrientationMemento(int nObjectIndex, int nOrientationIndex)
        {
            m_nObjectIndex = nObjectIndex;
            m_nOrientationIndex = nOrientationIndex;
        }

        /// <summary>
        /// Constructor for menu object.
        /// </summary>
        public MenuOrientationMemento(int nObjectIndex, string sChildName, int nOrientationIndex)
        {
            m_nObjectIndex = nObjectIndex;
            m_nOrientationIndex = nOrientationIndex;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Restores the orientation of the menu.
        /// </summary>
        /// <param name="lstObjects">List of objects.</param>
        /// <returns>Memento that will restore the object to its previous state..</returns>
        public override IMemento<List<Object>> Restore(List<Object> lstObjects)
        {
            IGraphicObject pObject = (IGraphicObject)lstObjects[m_nObjectIndex];
            if (pObject is GGrouping && !string.IsNullOrEmpty(m_sChildName))
            {
                pObject = ((GGrouping)pObject).FindChildByName(m_sChildName);
            }

            GMenu pMenu = ((GMenu)pObject);
            GPropCombo pProperty = pMenu.Orientation;
            IMemento<List<Object>> pMemento;
            if (string.IsNullOrEmpty(m_sChildName))
            {
                pMemento = new MenuOrientationMemento(m_nObjectIndex, pProperty.SelectedIndex);
            }
            else
            {
                pMemento = new MenuOrientationMemento(m_nObjectIndex, m_sChildName, pProperty.SelectedIndex);
            }

            // The current index was read before this write: restoring index 1 over a menu at index
            // 0 sets 1 and returns a memento that will set 0.
            pProperty.InUndoRedo = true;
            pProperty.SelectedIndex = m_nOrientationIndex;
            pProperty.InUndoRedo = false;

            return pMemento;
        }
    }
}
