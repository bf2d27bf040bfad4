/*
 * Puts a stored fill brush back onto a polygon, found by index in the list passed to Restore or,
 * when a name was given, as a named child of a grouping at that index. Restore first clones the
 * current fill into the memento it returns, so that returned memento reverses this one.
 */
using System;
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using Graphics.Objects;

namespace BrushMementos
{
    internal class BrushPropertyMemento : GraphicsMemento
    {
        private int m_PosObjectMemento;
       
        /// <summary>
        /// Child name inside a grouping. The first constructor leaves it null, and then the
        /// top-level object is used.
        /// </summary>
        private object m_PropName;
        private object m_NewValue;       

        public BrushPropertyMemento(int position, GPropBrush oldValue)
        {
            m_PosObjectMemento = position;
            m_NewValue = oldValue;
        }

        public BrushPropertyMemento(int position, string strLabel, GPropBrush oldValue)
        {
            m_PosObjectMemento = position;
            m_PropName = strLabel;
            m_NewValue = oldValue;
        }

        public override IMemento<List<object>> Restore(List<object> l)
        {
            IGraphicObject gObj = (IGraphicObject)l[m_PosObjectMemento];


            if (gObj is GGrouping && !String.IsNullOrEmpty((string)m_PropName))            
               gObj = (gObj as GGrouping).FindChildByName((string)m_PropName);
           

            GPropBrush newValue = (gObj as GPolygon).Fill;

            // Cloned before SetValue runs on the live fill, so the redo memento holds the fill as
            // it was before this restore.
            BrushPropertyMemento redo;
            if (String.IsNullOrEmpty((string)m_PropName))
            redo = new BrushPropertyMemento(m_PosObjectMemento,
                                          (newValue.Clone() as GPropBrush));
            else redo = new BrushPropertyMemento(m_PosObjectMemento, 
                                           (string) m_PropName,
                                          (newValue.Clone() as GPropBrush));


            // InUndoRedo is raised only around SetValue, which marks this write as coming from
            // undo or redo.
            newValue.InUndoRedo = true;
            newValue.SetValue(m_NewValue, "");
            newValue.InUndoRedo = false;

            return redo;
        }
    }

}
