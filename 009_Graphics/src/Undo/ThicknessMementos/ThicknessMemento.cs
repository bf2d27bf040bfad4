/*
 * Undoes or redoes a change of a polygon's line thickness, on the object at a stored list index or
 * on a named child of a grouping at that index. Restore reads the current thickness into a new
 * ThicknessMemento of the same form, writes the stored value, and returns the new memento so
 * applying it swaps the value back.
 */
using System.Collections.Generic;
using Memento;
using Graphics.Mementos;
using Graphics.Objects;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using Graphics.Objects.Properties;

namespace Undo.ThicknessMementos
{
    class ThicknessMemento : GraphicsMemento
    {
        private double m_nThickness;
        private int m_nGObjectPosition;
        /// <summary>
        /// Null when the two-argument constructor is used, which makes the casts below yield null
        /// and selects the top-level object.
        /// </summary>
        private object m_strGrObjectChildName;

        public ThicknessMemento(int nGObjectPosition, double nThickness)
        {
            m_nGObjectPosition = nGObjectPosition;
            m_nThickness = nThickness;
        }

        public ThicknessMemento(int nGObjectPosition, string strGrObjectChildName, double nThickness)
		{
			m_nGObjectPosition = nGObjectPosition;
            m_strGrObjectChildName = strGrObjectChildName;
            m_nThickness = nThickness;
		}

        public override IMemento<List<object>> Restore(List<object> oObjects)
        {
            IGraphicObject oGObject = (IGraphicObject)oObjects[m_nGObjectPosition];
            if (oGObject is GGrouping && !string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oGObject = ((GGrouping)oGObject).FindChildByName((string)m_strGrObjectChildName);
            // Read before the write below, so the returned memento holds the previous value; it is
            // a plain double, so no copy is needed.
            double nThickness = ((GPolygon)oGObject).Thickness.Thickness;
            IMemento<List<object>> oMemento;
            if(string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oMemento = new ThicknessMemento(m_nGObjectPosition, nThickness);
            else
                oMemento = new ThicknessMemento(m_nGObjectPosition, (string)m_strGrObjectChildName, nThickness);
            ((GPolygon)oGObject).Thickness.InUndoRedo = true;
            ((GPolygon)oGObject).Thickness.Thickness = m_nThickness;
            ((GPolygon)oGObject).Thickness.InUndoRedo = false;
			return oMemento;
        }
    }
}
