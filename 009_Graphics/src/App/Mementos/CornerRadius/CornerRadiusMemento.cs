/*
 * Swaps the corner radius of one graphic object between two values for undo and redo. Restore
 * takes the object at the stored index and switches to the named child when that object is a
 * GGrouping and a child name was given. It reads the CornerRadius property by reflection and
 * returns a new memento holding the current radius before it writes the stored one. Calling
 * Restore on that result writes the old value back, so the two mementos alternate. A missing
 * child, property or value returns null and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Memento;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace App.Mementos.CornerRadius
{
    class CornerRadiusMemento : GraphicsMemento
    {
        private readonly int m_nObjectIndex;
        private readonly double m_fRadius;
        private readonly string m_sChildName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CornerRadiusMemento(int nObjectIndex, double fRadius, string sChildName = null)
        {
            m_nObjectIndex = nObjectIndex;
            m_fRadius = fRadius;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Restore the corner radius of an object. It uses reflection to apply to any object with a CornerRadius property.
        /// </summary>
        /// <param name="lstObjects">List of objects.</param>
        /// <returns>Memento that will restore the object to its previous state..</returns>
        public override IMemento<List<Object>> Restore(List<Object> lstObjects)
        {
            IGraphicObject pObject = (IGraphicObject)lstObjects[m_nObjectIndex];
            GGrouping pGrouping = pObject as GGrouping;
            if (pGrouping != null && !string.IsNullOrEmpty(m_sChildName))
            {
                pObject = pGrouping.FindChildByName(m_sChildName);
            }

            if (pObject == null)
            {
                return null;
            }

            // Both name and type must match: a CornerRadius property of any type other than
            // GCornerRadius is not found, and Restore returns null.
            PropertyInfo pInfo = pObject.GetType().GetProperty("CornerRadius", typeof(GCornerRadius));
            if (pInfo == null)
            {
                return null;
            }

            GCornerRadius pProp = pInfo.GetValue(pObject) as GCornerRadius;
            if (pProp == null)
            {
                return null;
            }

            pProp.InUndoRedo = true;
            CornerRadiusMemento pMemento = new CornerRadiusMemento(m_nObjectIndex, pProp.CornerRadius, m_sChildName);
            pProp.CornerRadius = m_fRadius;
            pProp.InUndoRedo = false;

            return pMemento;
        }
    }
}
