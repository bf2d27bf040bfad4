/*
 * Swaps the horizontal alignment of a graph's title for undo and redo, kept as a selected index.
 * Restore resolves the object by index, and by child name inside a GGrouping when one is stored,
 * then casts it to GAbstractGraph. It saves the current index in a new memento of the same form,
 * then sets the stored index.
 */
using System;
using System.Collections.Generic;
using Memento;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Mementos;

namespace App.Mementos.TitleAlignment
{
    class TitleAlignmentMemento : GraphicsMemento
    {
        private readonly int m_nObjectIndex;
        private readonly int m_nAlignmentIndex;
        /// <summary>
        /// Null for top-level objects, because the two-argument constructor leaves it unset.
        /// </summary>
        private readonly string m_sChildName;

        /// <summary>
        /// Constructor for objects that extend the GAbstractGraph.
        /// </summary>
        public TitleAlignmentMemento(int nObjectIndex, int nAlignmentIndex)
        {
            m_nObjectIndex = nObjectIndex;
            m_nAlignmentIndex = nAlignmentIndex;
        }

        /// <summary>
        /// Constructor for objects that extend the GAbstractGraph.
        /// </summary>
        public TitleAlignmentMemento(int nObjectIndex, string sChildName, int nAlignmentIndex)
        {
            m_nObjectIndex = nObjectIndex;
            m_nAlignmentIndex = nAlignmentIndex;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Restore the horizontal alignment of the graph title.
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

            // The cast fails if the resolved object is not a GAbstractGraph; a name that matches
            // no child gives null, which fails on the next line.
            GAbstractGraph pGraph = (GAbstractGraph)pObject;
            int nPreviousIndex = pGraph.TitleHorizontalAlignment.SelectedIndex;

            IMemento<List<Object>> pMemento;
            if (string.IsNullOrEmpty(m_sChildName))
            {
                pMemento = new TitleAlignmentMemento(m_nObjectIndex, nPreviousIndex);
            }
            else
            {
                pMemento = new TitleAlignmentMemento(m_nObjectIndex, m_sChildName, nPreviousIndex);
            }

            // Restoring index 2 over a title at index 0 sets 2 and returns a memento carrying 0.
            pGraph.TitleHorizontalAlignment.InUndoRedo = true;
            pGraph.TitleHorizontalAlignment.SelectedIndex = m_nAlignmentIndex;
            pGraph.TitleHorizontalAlignment.InUndoRedo = false;

            return pMemento;
        }
    }
}
