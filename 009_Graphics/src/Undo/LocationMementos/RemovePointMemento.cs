/*
 * Reverses the adding of a vertex to a point-based shape. It removes the point at a stored index
 * and restores the location and translate offsets saved when the memento was made. Restore first
 * captures the current location and offsets into an AddPointMemento carrying the same point and
 * index, so applying the returned memento puts the vertex back. The target is the object at the
 * stored list index or, when a child name is set, the named child of a grouping there. After the
 * change, the view's selection may be reset to the edited object.
 */
using System;
using System.Collections.Generic;
using Memento;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using WPFHelpers;
using System.Windows.Media;
using Graphics.Objects.Properties;
using System.Windows;

namespace Undo.LocationMementos
{
    class RemovePointMemento : GraphicsMemento
    {
        private int m_nGObjectPosition;
		private int m_nPointPosition;
        private Point m_oPoint;
        private Graphics.Objects.Properties.GLocation m_oGLocation;
        /// <summary>
        /// Stays null when the first constructor is used; the string casts then give null, which
        /// IsNullOrEmpty treats as a top-level target.
        /// </summary>
        private object m_strGrObjectChildName;
        private TranslateTransform m_oTranslateTransform;

        public RemovePointMemento(int nGObjectPosition, int nPointPosition, Point oPoint, GLocation oGLocation, TranslateTransform oTranslateTransform)
		{
            m_nGObjectPosition = nGObjectPosition;
            m_nPointPosition = nPointPosition;
            m_oPoint = oPoint;
            // Location and offsets are copied into new objects, so later changes to the caller's
            // instances don't alter the saved values.
            m_oGLocation = new Graphics.Objects.Properties.GLocation();
            m_oGLocation._Left = oGLocation._Left;
            m_oGLocation._Top = oGLocation._Top;
            m_oTranslateTransform = new TranslateTransform();
            m_oTranslateTransform.X = oTranslateTransform.X;
            m_oTranslateTransform.Y = oTranslateTransform.Y;            
		}

        public RemovePointMemento(int nGObjectPosition, string strGrObjectChildName, int nPointPosition, Point oPoint, GLocation oGLocation, TranslateTransform oTranslateTransform)
		{
            m_nGObjectPosition = nGObjectPosition;
			m_strGrObjectChildName = strGrObjectChildName;
            m_nPointPosition = nPointPosition;
            m_oPoint = oPoint;
            m_oGLocation = new Graphics.Objects.Properties.GLocation();
            m_oGLocation._Left = oGLocation._Left;
            m_oGLocation._Top = oGLocation._Top;
            m_oTranslateTransform = new TranslateTransform();
            m_oTranslateTransform.X = oTranslateTransform.X;
            m_oTranslateTransform.Y = oTranslateTransform.Y;            
		}

        public override IMemento<List<object>> Restore(List<object> oObjects)
        {
            IGraphicObject oGObject = (IGraphicObject)oObjects[m_nGObjectPosition];
            if (oGObject is GGrouping && !string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oGObject = ((GGrouping)oGObject).FindChildByName((string)m_strGrObjectChildName);
            // The object's current location and translate offsets are taken before anything is
            // changed, and they become the state the inverse memento will restore.
            Graphics.Objects.Properties.GLocation oGLocation = new Graphics.Objects.Properties.GLocation();
            oGLocation._Left = ((AbstractGObjectWithPoints)oGObject).Location._Left;
            oGLocation._Top = ((AbstractGObjectWithPoints)oGObject).Location._Top;
            TranslateTransform oTranslateTransform = new TranslateTransform();
            oTranslateTransform.X = ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetX;
            oTranslateTransform.Y = ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetY;
            
            IMemento<List<object>> oMemento;
            if (string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oMemento = new Undo.PointMementos.AddPointMemento(m_nGObjectPosition, m_nPointPosition, m_oPoint, oGLocation, oTranslateTransform);
            else
                oMemento = new Undo.PointMementos.AddPointMemento(m_nGObjectPosition, (string)m_strGrObjectChildName, m_nPointPosition, m_oPoint, oGLocation, oTranslateTransform);

            // Location and size properties are marked as in undo/redo for the whole restore and
            // cleared only at the end, after the removal and the selection step.
            oGObject.Location.Top.InUndoRedo = true;
            oGObject.Location.Left.InUndoRedo = true;
            oGObject.Size.Width.InUndoRedo = true;
            oGObject.Size.Height.InUndoRedo = true;
            ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetX = m_oTranslateTransform.X;
            ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetY = m_oTranslateTransform.Y;

            ((AbstractGObjectWithPoints)oGObject).UpdateObjectTranslateTransform();
            ((AbstractGObjectWithPoints)oGObject).UpdateLocationAndSize(m_oGLocation._Left, m_oGLocation._Top, false);

            // The offsets and location are applied before the point is removed. The result of
            // RemovePoint replaces oGObject, so the selection code below works on the object it
            // returns.
            oGObject = (AbstractGObjectWithPoints)((AbstractGObjectWithPoints)oGObject).RemovePoint(m_nPointPosition, oGObject.Component);

			GView oView = WPFHelper.GetVisualParent<GView>(oGObject.Component);
			// Selection changes only for the first memento in a compound step (a flag from the
			// base class), and only when the object isn't already selected; other selected objects
			// are then cleared and this one is added.
			if (oView != null && IsFirstObjectInCompound && !oView.SelectedObjects.Contains(oGObject))
			{
				oView.ClearSelection();
				oView.AddObjectToSelection(oGObject, m_bMoreObjectsToSelect);
			}

            oGObject.Location.Top.InUndoRedo = false;
            oGObject.Location.Left.InUndoRedo = false;
            oGObject.Size.Width.InUndoRedo = false;
            oGObject.Size.Height.InUndoRedo = false;
      
            return oMemento;
        }
    }
}
