/*
 * Undoes or redoes a move of a rotatable object's center marker together with its angle translate
 * offsets. Restore first copies the object's current marker fields and offsets into a new memento.
 * It then writes back the stored values and recomputes the object's center and translate
 * transform. It returns that memento as the inverse step.
 */
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;
using System.Windows;

namespace CenterMarkerMementos
{
    class CenterMarkerMemento : GraphicsMemento
    {
        GCenterMarker oldCenterMarker;
        /// <summary>
        /// Despite the constructor's angleX and angleY parameter names, these hold
        /// GAngle.TranslateOffsetX and TranslateOffsetY, which is what Restore passes in.
        /// </summary>
        double oldTransalteOffsetX;
        double oldTransalteOffsetY;
        int i;
        string name = "";
        public CenterMarkerMemento(int ii, GCenterMarker centerMarker, double angleX, double angleY)
        {
            i = ii;
            // The snapshot is a separate GCenterMarker filled field by field, so it does not share
            // an instance with the marker it was taken from.
            oldCenterMarker = new GCenterMarker();
            oldCenterMarker._Left = centerMarker._Left;
            oldCenterMarker._Top = centerMarker._Top;
            oldCenterMarker.CenterX = centerMarker.CenterX;
            oldCenterMarker.CenterY = centerMarker.CenterY;
            oldCenterMarker.PositionCenter = centerMarker.PositionCenter;
            oldTransalteOffsetX = angleX;
            oldTransalteOffsetY = angleY;
        }
        public override IMemento<List<object>> Restore(List<object> mementoParam)
        {
            IGraphicObject go = (IGraphicObject)mementoParam[i];
            if(go is GGrouping && !String.IsNullOrEmpty(name))
            {
                go = (go as GGrouping).FindChildByName(name);
            }
            GCenterMarker cm = new GCenterMarker();
            // Every current value is read before anything is written, so the returned memento
            // holds the state from before this restore.
            double oldAngleX = ((AbstractGObjectWithActionRotatable)go).GAngle.TranslateOffsetX;
            double oldAngleY = ((AbstractGObjectWithActionRotatable)go).GAngle.TranslateOffsetY;
            cm._Left = ((AbstractGObjectWithActionRotatable)go).CenterMarker._Left;
            cm._Top = ((AbstractGObjectWithActionRotatable)go).CenterMarker._Top;
            cm.CenterX = ((AbstractGObjectWithActionRotatable)go).CenterMarker.CenterX;
            cm.CenterY = ((AbstractGObjectWithActionRotatable)go).CenterMarker.CenterY;
            cm.PositionCenter = ((AbstractGObjectWithActionRotatable)go).CenterMarker.PositionCenter;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker.InUndoRedo = true;
            // The inverse is built before the writes below. The marker's InUndoRedo flag, raised
            // just above, stays set through all the writes and through UpdateObjectCenter and
            // UpdateObjectTranslateTransform.
            CenterMarkerMemento cmm = new CenterMarkerMemento(i, cm, oldAngleX, oldAngleY);
            ((AbstractGObjectWithActionRotatable)go).GAngle.TranslateOffsetX = oldTransalteOffsetX;
            ((AbstractGObjectWithActionRotatable)go).GAngle.TranslateOffsetY = oldTransalteOffsetY;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker._Left = oldCenterMarker._Left;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker._Top = oldCenterMarker._Top;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker.CenterX = oldCenterMarker.CenterX;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker.CenterY = oldCenterMarker.CenterY;
            ((AbstractGObjectWithActionRotatable)go).CenterMarker.PositionCenter = oldCenterMarker.PositionCenter;
            ((AbstractGObjectWithActionRotatable)go).UpdateObjectCenter();
            ((AbstractGObjectWithActionRotatable)go).UpdateObjectTranslateTransform();
            ((AbstractGObjectWithActionRotatable)go).CenterMarker.InUndoRedo = false;
            // The stored offsets are written before the marker fields, and the two update calls
            // run only after all fields are restored.
            return cmm;
        }
    }
}
