/*
 * Swaps the expression of a group screen's selected screen for undo and redo. Restore resolves the
 * object by index, and by child name within a GGrouping when one is stored. It saves the current
 * expression in a new memento of the same form, then writes the stored one.
 */
using System;
using System.Collections.Generic;
using Memento;
using Graphics.Objects;
using Graphics.Mementos;

namespace App.Mementos.ScreenExpression
{
    class ScreenExpressionMemento : GraphicsMemento
    {
        private readonly int m_nObjectIndex;
        /// <summary>
        /// May be null or empty; it is written back unchanged.
        /// </summary>
        private readonly string m_sScreenExpression;
        private readonly string m_sChildName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScreenExpressionMemento(int nObjectIndex, string sScreenExpression)
        {
            m_nObjectIndex = nObjectIndex;
            m_sScreenExpression = sScreenExpression;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScreenExpressionMemento(int nObjectIndex, string sChildName, string sScreenExpression)
        {
            m_nObjectIndex = nObjectIndex;
            m_sScreenExpression = sScreenExpression;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Restores the expression of the selected screen.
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

            GGroupScreen pPointer = (GGroupScreen)pObject;
            // The screen is read from SelectedScreen at each call, so the value goes to whichever
            // screen is selected when Restore runs, not to a screen stored in the memento.
            string sValue = pPointer.SelectedScreen.Expression;

            IMemento<List<Object>> pMemento;
            // The constructor is chosen by whether a child name is set, so the returned memento
            // resolves the same object next time.
            if (string.IsNullOrEmpty(m_sChildName))
            {
                pMemento = new ScreenExpressionMemento(m_nObjectIndex, sValue);
            }
            else
            {
                pMemento = new ScreenExpressionMemento(m_nObjectIndex, m_sChildName, sValue);
            }

            pPointer.SelectedScreen.InUndoRedo = true;
            pPointer.SelectedScreen.Expression = m_sScreenExpression;
            pPointer.SelectedScreen.InUndoRedo = false;

            return pMemento;
        }
    }
}
