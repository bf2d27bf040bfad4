/*
 * Undoes or redoes a fill change on one polygon: either the top-level object at a stored index in
 * the object list, or a named child inside a grouping at that index. Restore swaps states. It
 * records the current fill in a new memento of the same kind, writes the stored brush into the
 * object, and returns the new memento so the caller can apply it to reverse this step.
 */
using System.Collections.Generic;
using Memento;
using Graphics.Mementos;
using Graphics.Objects;
using System.Windows.Controls;
using WPFHelpers;

namespace Undo.FillBrushMementos
{
    class FillBrushMemento : GraphicsMemento
    {
        private int m_nGObjectPosition;
        private Graphics.Objects.Properties.GPropBrush m_oGPropBrush;
        /// <summary>
        /// Stays null when the first constructor is used; the string casts then yield null, which
        /// IsNullOrEmpty treats as a top-level target.
        /// </summary>
        private object m_strGrObjectChildName;

        public FillBrushMemento(int nGObjectPosition, Graphics.Objects.Properties.GPropBrush oGPropBrush)
        {
            m_nGObjectPosition = nGObjectPosition;
            m_oGPropBrush = oGPropBrush;
        }

        public FillBrushMemento(int nGObjectPosition, string strGrObjectChildName, Graphics.Objects.Properties.GPropBrush oGPropBrush)
        {
            m_nGObjectPosition = nGObjectPosition;
            m_strGrObjectChildName = strGrObjectChildName;
			m_oGPropBrush = oGPropBrush;
        }

        public override IMemento<List<object>> Restore(List<object> oObjects)
        {
            IGraphicObject oGObject = (IGraphicObject)oObjects[m_nGObjectPosition];
            if (oGObject is GGrouping && !string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oGObject = ((GGrouping)oGObject).FindChildByName((string)m_strGrObjectChildName);
            // The saved copy is a clone rather than this live brush, because SetValue below is
            // called on this same brush instance.
            Graphics.Objects.Properties.GPropBrush oFillBrush = ((GPolygon)oGObject).Fill;

            IMemento<List<object>> oMemento;
            if(string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oMemento = new FillBrushMemento(m_nGObjectPosition, oFillBrush.Clone() as Graphics.Objects.Properties.GPropBrush);
            else
                oMemento = new FillBrushMemento(m_nGObjectPosition, (string)m_strGrObjectChildName, oFillBrush.Clone() as Graphics.Objects.Properties.GPropBrush);
            // InUndoRedo is raised only around the SetValue call and lowered right after it.
            oFillBrush.InUndoRedo = true;
            oFillBrush.SetValue(m_oGPropBrush, "");
            oFillBrush.InUndoRedo = false;

            return oMemento;
        }
    }
}
