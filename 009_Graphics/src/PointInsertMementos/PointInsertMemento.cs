/*
 * Inserts a point back into a point-based shape at a stored index and restores the shape's earlier
 * location and translate offsets. The shape is looked up by index in the list, or as a named child
 * of a grouping at that index when a name is set. Before changing anything, Restore snapshots the
 * current location and offsets into a LocationTransformMemento, which removes the same point, and
 * returns it as the inverse. Afterwards, a center marker flagged PositionCenter is recentred, and
 * the owning GView, if found, selects the shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Memento;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Graphics.Objects;
using LocationMementos;
using WPFHelpers;

namespace PointInsertMementos
{
    internal class PointInsertMemento : GraphicsMemento
    {
        private int m_PosObjectMemento;
        /// <summary>
        /// Point index given to AddPoint. The redo memento removes this same index.
        /// </summary>
        private int m_pointNumberToAdd;
        private string m_strPropertyName = "";

        /// <summary>
        /// Copies of the location and translate offsets handed to the constructor, not the caller's
        /// instances.
        /// </summary>
        private object m_oOldLocation = new GLocation();
        private object m_oOldAngle = new TranslateTransform();

        /// <summary>
        /// Coordinates inserted by AddPoint. They are forwarded to the redo memento so a later
        /// restore can insert the point again.
        /// </summary>
        private Point m_oldPointToAdd;

        public PointInsertMemento(int position, int pointNumberToAdd, Point oldPointToAdd,
                                    GLocation oldLocation, TranslateTransform oldRotation)

        {
            m_PosObjectMemento = position;
            m_pointNumberToAdd = pointNumberToAdd;
            m_oldPointToAdd = oldPointToAdd;
            (m_oOldLocation as GLocation)._Left = oldLocation._Left;
            (m_oOldLocation as GLocation)._Top = oldLocation._Top;
            (m_oOldAngle as TranslateTransform).X = oldRotation.X;
            (m_oOldAngle as TranslateTransform).Y = oldRotation.Y;


        }


        /// <summary>
        /// Same as the first constructor, plus the child name used to search inside a grouping.
        /// </summary>
        public PointInsertMemento(int position, string strPropertyName, int pointNumberToAdd, Point oldPointToAdd,
                                   GLocation oldLocation, TranslateTransform oldRotation)
        {
            m_PosObjectMemento = position;
            m_strPropertyName = strPropertyName;
            m_pointNumberToAdd = pointNumberToAdd;
            m_oldPointToAdd = oldPointToAdd;
            (m_oOldLocation as GLocation)._Left = oldLocation._Left;
            (m_oOldLocation as GLocation)._Top = oldLocation._Top;
            (m_oOldAngle as TranslateTransform).X = oldRotation.X;
            (m_oOldAngle as TranslateTransform).Y = oldRotation.Y;
        }

        public override IMemento<List<object>> Restore(List<object> l)
        {
            IGraphicObject gObj = (IGraphicObject)l[m_PosObjectMemento];

            // A name on an object that is not a grouping is ignored, and the top-level object is
            // used.
            if ((gObj is GGrouping) && !String.IsNullOrEmpty(m_strPropertyName))            
                gObj = (gObj as GGrouping).FindChildByName(m_strPropertyName);
                      

            // This snapshot is taken before any change and becomes the location and offsets the
            // redo restores after removing the point.
            GLocation oldPosition = new GLocation();
            oldPosition._Left = ((AbstractGObjectWithPoints)gObj).Location._Left;
            oldPosition._Top = ((AbstractGObjectWithPoints)gObj).Location._Top;

            TranslateTransform oldRotation = new TranslateTransform();
            oldRotation.X = ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetX;
            oldRotation.Y = ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetY;

            //Create the inverse operation for an undo action
            LocationTransformMemento redo = new LocationTransformMemento(m_PosObjectMemento, m_strPropertyName, m_pointNumberToAdd,
                                        m_oldPointToAdd, oldPosition, oldRotation);


            ((AbstractGObjectWithPoints)gObj).Location.Top.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Location.Left.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Size.Width.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Size.Height.InUndoRedo = true;

            ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetX = ((TranslateTransform)m_oOldAngle).X;
            ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetY = ((TranslateTransform)m_oOldAngle).Y;
            ((AbstractGObjectWithPoints)gObj).UpdateObjectTranslateTransform();


            // The point goes in after the translate offsets are updated and before the location is
            // set. AddPoint returns the object used from here on.
            gObj = (IGraphicObject)((AbstractGObjectWithPoints)gObj).AddPoint(m_pointNumberToAdd, gObj.Component, m_oldPointToAdd);

            ((AbstractGObjectWithPoints)gObj).UpdateLocationAndSize(((GLocation)m_oOldLocation)._Left,
                                                         ((GLocation)m_oOldLocation)._Top, true);

            // Applies only to rotatable shapes whose center marker has PositionCenter set. The
            // marker is placed at half the size minus 4, read after AddPoint and
            // UpdateLocationAndSize have run. For example, width 100 and height 60 give Left 46
            // and Top 26.
            if ((gObj is AbstractGObjectWithActionRotatable) &&
                ((AbstractGObjectWithActionRotatable)gObj).CenterMarker.PositionCenter)
            {
                ((AbstractGObjectWithActionRotatable)gObj).CenterMarker.InUndoRedo = true;
                ((AbstractGObjectWithActionRotatable)gObj).CenterMarker._Left = ((AbstractGObjectWithPoints)gObj).Size._Width / 2 - 4;
                ((AbstractGObjectWithActionRotatable)gObj).CenterMarker._Top = ((AbstractGObjectWithPoints)gObj).Size._Height / 2 - 4;
                ((AbstractGObjectWithActionRotatable)gObj).CenterMarker.InUndoRedo = false;
            }

            GView gView = WPFHelper.GetVisualParent<GView>(gObj.Component);

            // Only the first memento in a compound step reselects, and only when the shape is not
            // already selected.
            if ((gView != null) && (IsFirstObjectInCompound) && (!gView.SelectedObjects.Contains(gObj)))
            {
                gView.ClearSelection();
                gView.AddObjectToSelection(gObj, m_bMoreObjectsToSelect);
            }

            // Clears the undo/redo marking through the object returned by AddPoint.
            gObj.Location.Top.InUndoRedo = false;
            gObj.Location.Left.InUndoRedo = false;
            gObj.Size.Width.InUndoRedo = false;
            gObj.Size.Height.InUndoRedo = false;


            return redo;
        }
    }
}
