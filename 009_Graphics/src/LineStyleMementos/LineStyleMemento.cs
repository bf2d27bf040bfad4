/*
 * Sets a rectangle's line style back to a stored selected index, on the object at a list position
 * or on a named child of a grouping there. Restore returns a memento holding the index it
 * replaced.
 */
using System;
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using Graphics.Objects;

namespace LineStyleMementos
{
    internal class LineStyleMemento : GraphicsMemento
    {
        private int m_PosObjectMemento;
        private int m_IndexValue;
        /// <summary>
        /// Empty by default, which makes Restore act on the top-level object instead of searching a
        /// grouping.
        /// </summary>
        private string m_strPropertyName = "";
             
        public LineStyleMemento(int position, int newlineStyleIndex)
        {
            m_PosObjectMemento = position;
            m_IndexValue = newlineStyleIndex;
        }

        public LineStyleMemento(int position, string strPropertyName, int newlineStyleIndex)
        {
            m_PosObjectMemento = position;
            m_strPropertyName = strPropertyName;
            m_IndexValue = newlineStyleIndex;
        }

        public override IMemento<List<object>> Restore(List<object> l)
        {
            IGraphicObject gObj = (IGraphicObject)l[m_PosObjectMemento];
            
            if ((gObj is GGrouping) && !String.IsNullOrEmpty(m_strPropertyName))            
                gObj = (gObj as GGrouping).FindChildByName(m_strPropertyName);            

            // Read before the change. For example, a current index of 2 and a stored index of 0
            // give a redo holding 2, and the rectangle switches to 0.
            int valueBeforeChange = ((GRectangle)gObj).LineStyle.SelectedIndex;

            LineStyleMemento redo;

            // The name is kept only when one was set, so the redo resolves the same child.
            if (String.IsNullOrEmpty(m_strPropertyName))
                redo = new LineStyleMemento(m_PosObjectMemento, valueBeforeChange);
            else redo = new LineStyleMemento(m_PosObjectMemento, m_strPropertyName, 
                                valueBeforeChange);

            (gObj as GRectangle).LineStyle.InUndoRedo = true;
            (gObj as GRectangle).LineStyle.SelectedIndex = m_IndexValue;
           (gObj as GRectangle).LineStyle.InUndoRedo = false;

            return redo;
        }
    }

}
