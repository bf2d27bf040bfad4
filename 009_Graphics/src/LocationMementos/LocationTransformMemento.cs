/*
 * Removes a point from a point-based shape and restores a stored location and translate offsets.
 * The shape is found by index in the list given to Restore, or as a named child of a grouping at
 * that index. Restore captures the current state into a PointInsertMemento that adds the point
 * back, and PointInsertMemento in turn returns this type, so each restore yields the other's
 * inverse. After the change, the owning GView, if one is found, selects the shape.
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
using PointInsertMementos;
using WPFHelpers;

namespace LocationMementos
{
    internal class LocationTransformMemento : GraphicsMemento
    {
        private int m_PosObjectMemento;
        /// <summary>
        /// Index handed to RemovePoint and passed unchanged to the redo memento.
        /// </summary>
        private int m_pointNumberToRemove;
        /// <summary>
        /// Restore does not use this itself. It only forwards it to the PointInsertMemento, which
        /// inserts this point again.
        /// </summary>
        private Point m_newPointToRemove;
        private string m_strPropertyName = "";
        /// <summary>
        /// Declared as object, but these only ever hold the GLocation and TranslateTransform
        /// created here. The constructors copy values into these instances rather than keeping the
        /// caller's objects.
        /// </summary>
        private object m_oPropLocation = new GLocation();
        private object m_oPropAngle = new TranslateTransform();

        /// <summary>
        /// The X and Y of centerProperty are copied into m_oPropAngle and later written to GAngle's
        /// translate offsets.
        /// </summary>
        public LocationTransformMemento(int position, int pointNumberToRemove, Point newPointToRemove,
                                            GLocation location, TranslateTransform centerProperty)
        {
            m_PosObjectMemento = position;
            m_pointNumberToRemove = pointNumberToRemove;
            m_newPointToRemove = newPointToRemove;
            (m_oPropLocation as GLocation)._Left = location._Left;
            (m_oPropLocation as GLocation)._Top = location._Top;
            (m_oPropAngle as TranslateTransform).X = centerProperty.X;
            (m_oPropAngle as TranslateTransform).Y = centerProperty.Y;
        }

        public LocationTransformMemento(int position, string strPropertyName, int pointNumberToRemove, Point newPointToRemove,
                                    GLocation location, TranslateTransform centerProperty)
        {
            m_PosObjectMemento = position;
            m_strPropertyName = strPropertyName;
            m_pointNumberToRemove = pointNumberToRemove;
            m_newPointToRemove = newPointToRemove;
            (m_oPropLocation as GLocation)._Left = location._Left;
            (m_oPropLocation as GLocation)._Top = location._Top;
            (m_oPropAngle as TranslateTransform).X = centerProperty.X;
            (m_oPropAngle as TranslateTransform).Y = centerProperty.Y;

        }


        public override IMemento<List<object>> Restore(List<object> l)
        {
            IGraphicObject gObj = (IGraphicObject)l[m_PosObjectMemento];

            if ((gObj is GGrouping) && !String.IsNullOrEmpty(m_strPropertyName))
            {
                gObj = (gObj as GGrouping).FindChildByName(m_strPropertyName);                
            }

            // Left, top and translate offsets are snapshotted before anything changes. They become
            // the state the redo restores.
            GLocation oldPosition = new GLocation();
            oldPosition._Left = ((AbstractGObjectWithPoints)gObj).Location._Left;
            oldPosition._Top = ((AbstractGObjectWithPoints)gObj).Location._Top;

            TranslateTransform oldRotation = new TranslateTransform();
            oldRotation.X = ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetX;
            oldRotation.Y = ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetY;

            //Create the inverse operation for an undo action
            PointInsertMemento redo = new PointInsertMemento(m_PosObjectMemento, m_strPropertyName, m_pointNumberToRemove,
                                                            m_newPointToRemove, oldPosition, oldRotation);


            ((AbstractGObjectWithPoints)gObj).Location.Top.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Location.Left.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Size.Width.InUndoRedo = true;
            ((AbstractGObjectWithPoints)gObj).Size.Height.InUndoRedo = true;

            ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetX = ((TranslateTransform)m_oPropAngle).X;
            ((AbstractGObjectWithPoints)gObj).GAngle.TranslateOffsetY = ((TranslateTransform)m_oPropAngle).Y;
            ((AbstractGObjectWithPoints)gObj).UpdateObjectTranslateTransform();

            ((AbstractGObjectWithPoints)gObj).UpdateLocationAndSize(((GLocation)m_oPropLocation)._Left,
                                         ((GLocation)m_oPropLocation)._Top, false);

            // Removal comes after the offsets and location are restored, which is the reverse of
            // PointInsertMemento, where the point is added before the location is set. RemovePoint
            // returns the object used from here on, so the selection and flag reset below work on
            // that returned object.
            gObj = (IGraphicObject)((AbstractGObjectWithPoints)gObj).RemovePoint(m_pointNumberToRemove, gObj.Component);

            GView gView = WPFHelper.GetVisualParent<GView>(gObj.Component);

            // Only the first memento of a compound step changes the selection, and only when the
            // shape is not already selected. m_bMoreObjectsToSelect is passed through to
            // AddObjectToSelection.
            if ((gView != null) && (IsFirstObjectInCompound) && (!gView.SelectedObjects.Contains(gObj)))
            {
                gView.ClearSelection();
                gView.AddObjectToSelection(gObj, m_bMoreObjectsToSelect);
            }

            // Ends the undo/redo marking raised on Top, Left, Width and Height before the changes.
            gObj.Location.Top.InUndoRedo = false;
            gObj.Location.Left.InUndoRedo = false;
            gObj.Size.Width.InUndoRedo = false;
            gObj.Size.Height.InUndoRedo = false;


            return redo;
        }
    }
}
