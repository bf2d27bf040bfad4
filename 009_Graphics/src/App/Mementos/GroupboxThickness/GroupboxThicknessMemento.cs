/*
 * Swaps a groupbox's border thickness for undo and redo. Restore takes the object at the stored
 * index and, when a child name is stored, switches to the named child inside a GGrouping. It reads
 * the current thickness into a new memento, then writes the stored value. The new memento is
 * returned so that its own Restore writes the previous value back.
 */
using System;
using System.Collections.Generic;
using Memento;
using Graphics.Mementos;
using Graphics.Objects;

namespace App.Mementos.GroupboxThickness
{
    class GroupboxThicknessMemento : GraphicsMemento
    {
        /// <summary>
        /// Index into the list given to Restore; for a child it selects the enclosing grouping, and
        /// the child is then found by name.
        /// </summary>
        private readonly int m_nObjectIndex;
        private readonly double m_nGroupboxThickness;
        private readonly string m_sChildName;

        /// <summary>
        /// Constructor for groupbox object.
        /// </summary>
        public GroupboxThicknessMemento(int nObjectIndex, double nGroupboxThickness)
        {
            m_nObjectIndex = nObjectIndex;
            m_nGroupboxThickness = nGroupboxThickness;
        }

        /// <summary>
        /// Constructor for groupbox object.
        /// </summary>
        public GroupboxThicknessMemento(int nObjectIndex, string sChildName, double nGroupboxThickness)
        {
            m_nObjectIndex = nObjectIndex;
            m_nGroupboxThickness = nGroupboxThickness;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Restores the border thickness of the groupbox.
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

            // There is no null check here: a name that matches no child, or an object that is not
            // a GGroupbox, ends in an exception on this line or the next.
            GGroupbox pGroupbox = (GGroupbox)pObject;
            double nValue = pGroupbox.Thickness.Thickness;

            IMemento<List<Object>> pMemento;
            if (string.IsNullOrEmpty(m_sChildName))
            {
                pMemento = new GroupboxThicknessMemento(m_nObjectIndex, nValue);
            }
            else
            {
                pMemento = new GroupboxThicknessMemento(m_nObjectIndex, m_sChildName, nValue);
            }

            pGroupbox.Thickness.InUndoRedo = true;
            pGroupbox.Thickness.Thickness = m_nGroupboxThickness;
            pGroupbox.Thickness.InUndoRedo = false;

            return pMemento;
        }
    }
}
