/*
 * Adds a control point back onto a point-based object as an undo or redo step. Restore resolves
 * the target by index and optional child name, then snapshots its current location and translate
 * offsets into a RemovePointMemento, which it returns. With the location and size properties
 * marked as in undo/redo, it restores the stored translate offsets, inserts the point at its
 * index, moves the object to the stored location and re-centres a centred rotation marker. When
 * the object is the first of a compound step, it also becomes the view's selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WPFHelpers;
using Memento;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace App.Mementos.PointTranslate
{
    class PointTranslateMemento : GraphicsMemento
    {
        private readonly int m_nPointIndex;
        private readonly int m_nCompoundIndex;
        private readonly Point m_sPoint;
        /// <summary>
        /// These are fresh instances filled by copying values in the constructor, so later changes
        /// to the caller's GLocation or TranslateTransform do not alter what Restore writes.
        /// </summary>
        private readonly GLocation m_sParentLocation = new GLocation();
        private readonly TranslateTransform m_sParentTranslate = new TranslateTransform();

        private readonly string m_sChildName;

        /// <summary>
        /// Constructor.
        /// This version is for simple objects.
        /// </summary>
        public PointTranslateMemento(int nObjectIndex, int nPointIndex, Point ptPoint, GLocation parentLocation, TranslateTransform parentTranslate)
        {
            m_nPointIndex = nPointIndex;
            m_sPoint = ptPoint;
            m_sParentLocation._Left = parentLocation._Left;
            m_sParentLocation._Top = parentLocation._Top;
            m_sParentTranslate.X = parentTranslate.X;
            m_sParentTranslate.Y = parentTranslate.Y;

            // The object index is kept in m_nCompoundIndex; for a child it identifies the
            // enclosing grouping.
            m_nCompoundIndex = nObjectIndex;
        }

        /// <summary>
        /// Constructor.
        /// This version is for grouping objects.
        /// </summary>
        public PointTranslateMemento(int nObjectIndex, string sChildName, int nPointIndex, Point ptPoint, GLocation parentLocation, TranslateTransform parentTranslate)
        {
            m_nPointIndex = nPointIndex;
            m_sPoint = ptPoint;
            m_sParentLocation._Left = parentLocation._Left;
            m_sParentLocation._Top = parentLocation._Top;
            m_sParentTranslate.X = parentTranslate.X;
            m_sParentTranslate.Y = parentTranslate.Y;

            m_nCompoundIndex = nObjectIndex;
            m_sChildName = sChildName;
        }

        /// <summary>
        /// Add the control point back on the selected object.
        /// </summary>
        /// <param name="lstObjects">List of objects.</param>
        /// <returns>Memento that will restore the object to its previous state..</returns>
        public override IMemento<List<Object>> Restore(List<Object> lstObjects)
        {
            IGraphicObject pRestoreObject = (IGraphicObject)lstObjects[m_nCompoundIndex];
            if (pRestoreObject is GGrouping && !string.IsNullOrEmpty(m_sChildName))
            {
                pRestoreObject = ((GGrouping)pRestoreObject).FindChildByName(m_sChildName);
            }

            // The current location and offsets are copied before anything changes, so the returned
            // memento can bring the object back to its present state.
            GLocation parentLocation = new GLocation();
            parentLocation._Left = ((AbstractGObjectWithPoints)pRestoreObject).Location._Left;
            parentLocation._Top = ((AbstractGObjectWithPoints)pRestoreObject).Location._Top;

            TranslateTransform parentTranslate = new TranslateTransform();
            parentTranslate.X = ((AbstractGObjectWithPoints)pRestoreObject).GAngle.TranslateOffsetX;
            parentTranslate.Y = ((AbstractGObjectWithPoints)pRestoreObject).GAngle.TranslateOffsetY;

            GraphicsMemento memento = new global::Undo.LocationMementos.RemovePointMemento(m_nCompoundIndex, m_nPointIndex, m_sPoint, parentLocation, parentTranslate);

            // These flags cover every change below, including AddPoint and UpdateLocationAndSize,
            // and are cleared only at the end; an exception in between leaves them set.
            pRestoreObject.Location.Top.InUndoRedo = true;
            pRestoreObject.Location.Left.InUndoRedo = true;
            pRestoreObject.Size.Width.InUndoRedo = true;
            pRestoreObject.Size.Height.InUndoRedo = true;

            // Restore parent rotation first.
            ((AbstractGObjectWithPoints)pRestoreObject).GAngle.TranslateOffsetX = m_sParentTranslate.X;
            ((AbstractGObjectWithPoints)pRestoreObject).GAngle.TranslateOffsetY = m_sParentTranslate.Y;
            ((AbstractGObjectWithPoints)pRestoreObject).UpdateObjectTranslateTransform();

            // Add the point back; the parent must be refreshed.
            pRestoreObject = (AbstractGObjectWithPoints)((AbstractGObjectWithPoints)pRestoreObject).AddPoint(m_nPointIndex, pRestoreObject.Component, m_sPoint);

            ((AbstractGObjectWithPoints)pRestoreObject).UpdateLocationAndSize(m_sParentLocation._Left, m_sParentLocation._Top, true);

            // Only a marker flagged PositionCenter is moved: it goes to half the width and height
            // minus 4, so a 100 by 40 object puts it at left 46, top 16.
            if (pRestoreObject is AbstractGObjectWithActionRotatable && ((AbstractGObjectWithActionRotatable)pRestoreObject).CenterMarker.PositionCenter)
            {
                ((AbstractGObjectWithActionRotatable)pRestoreObject).CenterMarker.InUndoRedo = true;
                ((AbstractGObjectWithActionRotatable)pRestoreObject).CenterMarker._Left = ((AbstractGObjectWithPoints)pRestoreObject).Size._Width / 2d - 4d;
                ((AbstractGObjectWithActionRotatable)pRestoreObject).CenterMarker._Top = ((AbstractGObjectWithPoints)pRestoreObject).Size._Height / 2d - 4d;
                ((AbstractGObjectWithActionRotatable)pRestoreObject).CenterMarker.InUndoRedo = false;
            }

            // Selection changes only for the first object of a compound step, and only if the
            // object is not already selected; m_bMoreObjectsToSelect is passed on to
            // AddObjectToSelection.
            GView pView = WPFHelper.GetVisualParent<GView>(pRestoreObject.Component);
            if (pView != null && IsFirstObjectInCompound && !pView.SelectedObjects.Contains(pRestoreObject))
            {
                pView.ClearSelection();
                pView.AddObjectToSelection(pRestoreObject, m_bMoreObjectsToSelect);
            }

            pRestoreObject.Location.Top.InUndoRedo = false;
            pRestoreObject.Location.Left.InUndoRedo = false;
            pRestoreObject.Size.Width.InUndoRedo = false;
            pRestoreObject.Size.Height.InUndoRedo = false;

            // The memento built before the changes is returned, not this instance.
            return memento;
        }
    }
}
