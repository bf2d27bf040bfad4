/*
 * Undoes a move of a rotatable object's center marker together with the translate offsets of its
 * angle. The constructor stores its own copy of the marker's position fields and the two offsets.
 * Restore copies the object's current values into a new memento, writes the stored values back,
 * has the object recompute its center and translate transform, and returns the new memento for the
 * opposite direction.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;

namespace CenterMarkerUndo
{
	class CenterMarkerMemento : GraphicsMemento
	{
        private GCenterMarker PrevCenterMarker;
        private double PrevTranslateOffsetX;
        private double PrevTranslateOffsetY;
        private int ObjectIndex;
        private string GroupChildName = "";

        public CenterMarkerMemento(int objectIndex, GCenterMarker prevCenterMarker, double prevTranslateOffsetX, double prevTranslateOffsetY)
        {
            this.ObjectIndex = objectIndex;
            // The five marker fields are copied into a new GCenterMarker rather than keeping the
            // caller's instance, so later edits to that instance leave this memento unchanged.
            this.PrevCenterMarker = new GCenterMarker();
            this.PrevCenterMarker.CenterX = prevCenterMarker.CenterX;
            this.PrevCenterMarker.CenterY = prevCenterMarker.CenterY;
            this.PrevCenterMarker.PositionCenter = prevCenterMarker.PositionCenter;
            this.PrevCenterMarker._Left = prevCenterMarker._Left;
            this.PrevCenterMarker._Top = prevCenterMarker._Top;

            this.PrevTranslateOffsetX = prevTranslateOffsetX;
            this.PrevTranslateOffsetY = prevTranslateOffsetY;
        }

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
			IGraphicObject objectToUpdate = (IGraphicObject)obj[ObjectIndex];
            if ((objectToUpdate != null) && (objectToUpdate is GGrouping) && (!String.IsNullOrEmpty(this.GroupChildName)))
            {
                objectToUpdate = ((GGrouping)objectToUpdate).FindChildByName(this.GroupChildName);
            }
			
			double angleTranslateX = ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.TranslateOffsetX;
			double angleTranslateY = ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.TranslateOffsetY;

            // The current marker values are gathered into a separate GCenterMarker, and the
            // constructor then copies them once more into the new memento.
            GCenterMarker prCenterMarker = new GCenterMarker();
			prCenterMarker._Left = ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Left;
			prCenterMarker._Top = ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Top;
			prCenterMarker.CenterX = ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.CenterX;
			prCenterMarker.CenterY = ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.CenterY;
			prCenterMarker.PositionCenter = ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.PositionCenter;

            ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.InUndoRedo = true;
            CenterMarkerMemento newMemento = new CenterMarkerMemento(this.ObjectIndex, prCenterMarker, angleTranslateX, angleTranslateY);

			((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.TranslateOffsetX = this.PrevTranslateOffsetX;
			((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.TranslateOffsetY = this.PrevTranslateOffsetY;
			((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Left = (double)this.PrevCenterMarker._Left;
			((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Top = (double)this.PrevCenterMarker._Top;
			((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.CenterX = (double)this.PrevCenterMarker.CenterX;
			((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.CenterY = (double)this.PrevCenterMarker.CenterY;
			((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.PositionCenter = PrevCenterMarker.PositionCenter;

			((AbstractGObjectWithActionRotatable)objectToUpdate).UpdateObjectCenter();
			((AbstractGObjectWithActionRotatable)objectToUpdate).UpdateObjectTranslateTransform();

            ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.InUndoRedo = false;
			return newMemento;
		}
	}
}
