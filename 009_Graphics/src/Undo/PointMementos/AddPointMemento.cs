/*
 * Reverses the removal of a vertex from a point-based shape. It inserts the stored point at its
 * stored index and restores the location and translate offsets saved with the memento. It is the
 * counterpart of RemovePointMemento: Restore returns a RemovePointMemento for the same point and
 * index, built from the object's location and offsets before the change, so undo and redo
 * alternate between the two classes. The target is the list entry at the stored index or a named
 * child of a grouping there.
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

namespace Undo.PointMementos
{
    class AddPointMemento : GraphicsMemento
    {
        private int m_nGObjectPosition;
        private int m_nPointPosition;
        private Point m_oPoint;
        private Graphics.Objects.Properties.GLocation m_oGLocation;
        /// <summary>
        /// Null after the first constructor; the string casts then yield null, and the object at
        /// the list index is used directly.
        /// </summary>
        private object m_strGrObjectChildName;
        private TranslateTransform m_oTranslateTransform;

        public AddPointMemento(int nGObjectPosition, int nPointPosition, Point oPoint, GLocation oGLocation, TranslateTransform oTranslateTransform)
		{
            m_nGObjectPosition = nGObjectPosition;
            m_nPointPosition = nPointPosition;
            m_oPoint = oPoint;
            // Copied field by field into new instances, so the memento keeps the values it had at
            // construction time.
            m_oGLocation = new Graphics.Objects.Properties.GLocation();
            m_oGLocation._Left = oGLocation._Left;
            m_oGLocation._Top = oGLocation._Top;
            m_oTranslateTransform = new TranslateTransform();
            m_oTranslateTransform.X = oTranslateTransform.X;
            m_oTranslateTransform.Y = oTranslateTransform.Y;            
		}

        public AddPointMemento(int nGObjectPosition, string strGrObjectChildName, int nPointPosition, Point oPoint, GLocation oGLocation, TranslateTransform oTranslateTransform)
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
            // Captured before the offsets and location are overwritten, so the returned memento
            // holds the pre-insert state.
            Graphics.Objects.Properties.GLocation oGLocation = new Graphics.Objects.Properties.GLocation();
            oGLocation._Left = ((AbstractGObjectWithPoints)oGObject).Location._Left;
            oGLocation._Top = ((AbstractGObjectWithPoints)oGObject).Location._Top;
            TranslateTransform oTranslateTransform = new TranslateTransform();
            oTranslateTransform.X = ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetX;
            oTranslateTransform.Y = ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetY;
            
            IMemento<List<object>> oMemento;
            if (string.IsNullOrEmpty((string)m_strGrObjectChildName))
                oMemento = new Undo.LocationMementos.RemovePointMemento(m_nGObjectPosition, m_nPointPosition, m_oPoint, oGLocation, oTranslateTransform);
            else
                oMemento = new Undo.LocationMementos.RemovePointMemento(m_nGObjectPosition, (string)m_strGrObjectChildName, m_nPointPosition, m_oPoint, oGLocation, oTranslateTransform);

            // Location and size properties stay marked as in undo/redo until the selection step
            // has run.
            oGObject.Location.Top.InUndoRedo = true;
            oGObject.Location.Left.InUndoRedo = true;
            oGObject.Size.Width.InUndoRedo = true;
            oGObject.Size.Height.InUndoRedo = true;
            ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetX = m_oTranslateTransform.X;
            ((AbstractGObjectWithPoints)oGObject).GAngle.TranslateOffsetY = m_oTranslateTransform.Y;

            ((AbstractGObjectWithPoints)oGObject).UpdateObjectTranslateTransform();
            // Unlike the removal path, the point is inserted before UpdateLocationAndSize runs,
            // and that call gets true instead of false. oGObject is replaced by the object
            // AddPoint returns.
            oGObject = (AbstractGObjectWithPoints)((AbstractGObjectWithPoints)oGObject).AddPoint(m_nPointPosition, oGObject.Component, m_oPoint);
            ((AbstractGObjectWithPoints)oGObject).UpdateLocationAndSize(m_oGLocation._Left, m_oGLocation._Top, true);

            // When the center marker is set to stay centered, it is moved to half the new size
            // minus 4 on each axis, with its own InUndoRedo flag raised. For a 100 by 60 shape,
            // the marker goes to left 46, top 26.
            if (oGObject is AbstractGObjectWithActionRotatable && ((AbstractGObjectWithActionRotatable)oGObject).CenterMarker.PositionCenter)
            {
                ((AbstractGObjectWithActionRotatable)oGObject).CenterMarker.InUndoRedo = true;
                ((AbstractGObjectWithActionRotatable)oGObject).CenterMarker._Left = ((AbstractGObjectWithPoints)oGObject).Size._Width / 2 - 4;
                ((AbstractGObjectWithActionRotatable)oGObject).CenterMarker._Top = ((AbstractGObjectWithPoints)oGObject).Size._Height / 2 - 4;
                ((AbstractGObjectWithActionRotatable)oGObject).CenterMarker.InUndoRedo = false;
            }

            GView oView = WPFHelper.GetVisualParent<GView>(oGObject.Component);
			// Only the first memento of a compound step reselects, and only if the object isn't
			// selected yet; the base-class flag m_bMoreObjectsToSelect is passed through to
			// AddObjectToSelection.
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
