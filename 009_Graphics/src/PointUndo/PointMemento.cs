/*
 * Undoes the move of one point of a point-based object, which may be a named child inside a group.
 * A memento holds the point's coordinates, the object's location and its angle translate offsets,
 * each copied into a fresh object. Restore finds the target and copies those values into a new
 * memento. It then restores the offsets and the point, and moves the center marker back to the
 * middle when it is pinned there. While it works, size and location changes are switched off on
 * the object and on every enclosing group.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace PointUndo
{
	class PointMemento : GraphicsMemento
	{
        private int ObjectIndex;
        /// <summary>
        /// Used as the index into the object's Points, both when the current point is read and in
        /// SetPointPosition.
        /// </summary>
        private int Size;
        /// <summary>
        /// Holds the X and Y of the point at index Size before the change.
        /// </summary>
        private GPosition PrevSize;
        private GLocation Position;
        private TranslateTransform TTransform;
        private string GroupChildName = "";

        /// <summary>
        /// Copies the point, location and transform values into new instances, so the memento does
        /// not follow later edits to the caller's objects. GroupChildName stays empty here, so
        /// Restore updates the indexed object directly.
        /// </summary>
        public PointMemento(int objectIndex, int size, GPosition point, GLocation prevPos, TranslateTransform translateTransform)
        {
            this.ObjectIndex = objectIndex;
			this.PrevSize = new GPosition();
			PrevSize._X = point._X;
            PrevSize._Y = point._Y;
			
            this.Size = size;
			Position = new GLocation();
			Position._Left = prevPos._Left;
            Position._Top = prevPos._Top;
			
			TTransform = new TranslateTransform();
			TTransform.X = translateTransform.X;
			TTransform.Y = translateTransform.Y;
        }

        public PointMemento(int objectIndex, string groupChildName, int size, GPosition point, GLocation prevPos, TranslateTransform translateTransform)
        {
            this.ObjectIndex = objectIndex;
            this.GroupChildName = groupChildName;
			this.PrevSize = new GPosition();
			PrevSize._X = point._X;
            PrevSize._Y = point._Y;

            this.Size = size;
			Position = new GLocation();
			Position._Left = prevPos._Left;
            Position._Top = prevPos._Top;

			TTransform = new TranslateTransform();
			TTransform.X = translateTransform.X;
			TTransform.Y = translateTransform.Y;
        }

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
			IGraphicObject objectToUpdate = (IGraphicObject)obj[ObjectIndex];
            if ((objectToUpdate != null) && (objectToUpdate is GGrouping) && (!String.IsNullOrEmpty(this.GroupChildName)))
            {
                objectToUpdate = ((GGrouping)objectToUpdate).FindChildByName(this.GroupChildName);
            }
			
			// All current values are copied out before anything is written, because the new
			// memento must describe the state this restore replaces.
			GPosition currentPoint = new GPosition();
			currentPoint._X = ((AbstractGObjectWithPoints)objectToUpdate).Points[Size]._X;
            currentPoint._Y = ((AbstractGObjectWithPoints)objectToUpdate).Points[Size]._Y;

			GLocation currPosition = new GLocation();
			currPosition._Left = ((AbstractGObjectWithPoints)objectToUpdate).Location._Left;
            currPosition._Top = ((AbstractGObjectWithPoints)objectToUpdate).Location._Top;
			
			TranslateTransform currTTransform = new TranslateTransform();
			currTTransform.X = ((AbstractGObjectWithPoints)objectToUpdate).GAngle.TranslateOffsetX;
            currTTransform.Y = ((AbstractGObjectWithPoints)objectToUpdate).GAngle.TranslateOffsetY;

			((AbstractGObjectWithPoints)objectToUpdate).Location.Top.InUndoRedo = true;
            ((AbstractGObjectWithPoints)objectToUpdate).Location.Left.InUndoRedo = true;
            ((AbstractGObjectWithPoints)objectToUpdate).Size.Width.InUndoRedo = true;
            ((AbstractGObjectWithPoints)objectToUpdate).Size.Height.InUndoRedo = true;
			// Size and location changes are blocked on the target if it is a group, and on each
			// ancestor reached through ParentGroup until it returns null.
			if (objectToUpdate is GGrouping) ((GGrouping)objectToUpdate).CanChangeSizeLocation = false;
			GGrouping group = ((AbstractGObjectWithPoints)objectToUpdate).ParentGroup;
            while (group != null)
            {
                group.CanChangeSizeLocation = false;
                group = group.ParentGroup;
            }
			IMemento<List<object>> newMemento = null;
            if (String.IsNullOrEmpty(this.GroupChildName))
			    newMemento = new PointMemento(this.ObjectIndex, this.Size, currentPoint, currPosition, currTTransform);
            else
                newMemento = new PointMemento(this.ObjectIndex, this.GroupChildName, this.Size, currentPoint, currPosition, currTTransform);
	
			((AbstractGObjectWithPoints)objectToUpdate).GAngle.TranslateOffsetX = this.TTransform.X;
            ((AbstractGObjectWithPoints)objectToUpdate).GAngle.TranslateOffsetY = this.TTransform.Y;

			((AbstractGObjectWithPoints)objectToUpdate).UpdateObjectTranslateTransform();
			((AbstractGObjectWithPoints)objectToUpdate).SetPointPosition(Size, this.PrevSize, this.Position);
			
			// Only for rotatable objects whose marker is pinned to the center. The marker goes to
			// half the restored size minus 4 on each axis: for example, a 100 by 60 object puts it
			// at left 46, top 26.
			if ((objectToUpdate is AbstractGObjectWithActionRotatable) && (((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.PositionCenter))
            {
                ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.InUndoRedo = true;
                ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Left = (((AbstractGObjectWithPoints)objectToUpdate).Size._Width / 2) - 4;
                ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker._Top = (((AbstractGObjectWithPoints)objectToUpdate).Size._Height / 2) - 4;
                ((AbstractGObjectWithActionRotatable)objectToUpdate).CenterMarker.InUndoRedo = false;
            }
			
			// Turns size and location changes back on along the same chain; each is set to true,
			// whatever its value was before Restore.
			if (objectToUpdate is GGrouping) ((GGrouping)objectToUpdate).CanChangeSizeLocation = true;
			group = ((AbstractGObjectWithPoints)objectToUpdate).ParentGroup;
            while (group != null)
            {
                group.CanChangeSizeLocation = true;
                group = group.ParentGroup;
            }
			((AbstractGObjectWithPoints)objectToUpdate).Location.Top.InUndoRedo = false;
            ((AbstractGObjectWithPoints)objectToUpdate).Location.Left.InUndoRedo = false;
            ((AbstractGObjectWithPoints)objectToUpdate).Size.Width.InUndoRedo = false;
            ((AbstractGObjectWithPoints)objectToUpdate).Size.Height.InUndoRedo = false;
			return newMemento;
		}
	}
}
