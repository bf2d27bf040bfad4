/*
 * Undoes a change to the tag of a rotatable object's angle property, on a top-level object or on a
 * named child inside a group. Restore copies the current tag into a fresh memento, writes the
 * stored tag back and returns the new memento, so undo and redo can hand mementos back and forth.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;

namespace AngleTagUndo
{
	class AngleTagMemento : GraphicsMemento
	{	
        private int ObjectIndex;
        private string PrevTag;
        /// <summary>
        /// Null when the two-argument constructor is used; Restore treats null and empty alike, so
        /// the indexed object itself is updated.
        /// </summary>
        private string GroupChildName;

        public AngleTagMemento(int objectIndex, string prevTag)
        {
            this.ObjectIndex = objectIndex;
            this.PrevTag = prevTag;
        }

        public AngleTagMemento(int objectIndex, string groupChildName, string prevTag)
        {
            this.ObjectIndex = objectIndex;
            this.GroupChildName = groupChildName;
            this.PrevTag = prevTag;
        }

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
			IGraphicObject objectToUpdate = (IGraphicObject)obj[ObjectIndex];
            // Descends into the group only when the indexed object is a GGrouping and a child name
            // was recorded.
            if ((objectToUpdate != null) && (objectToUpdate is GGrouping) && (!String.IsNullOrEmpty(this.GroupChildName)))
            {
                objectToUpdate = ((GGrouping)objectToUpdate).FindChildByName(this.GroupChildName);
            }
			
            GPropEditTag objToUpdateAngle = ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.Angle;		
			IMemento<List<object>> newMemento = null;  
            // The new memento uses the same constructor form, so it resolves the same group child.
            // It reads the tag before the write below replaces it.
            if (String.IsNullOrEmpty(this.GroupChildName))
                newMemento = new AngleTagMemento(this.ObjectIndex, objToUpdateAngle.Tag);
            else
                newMemento = new AngleTagMemento(this.ObjectIndex, this.GroupChildName, objToUpdateAngle.Tag); 

            ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.Angle.InUndoRedo = true;
            ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.Angle.Tag = this.PrevTag;
            ((AbstractGObjectWithActionRotatable)objectToUpdate).GAngle.Angle.InUndoRedo = false;
			return newMemento;
		}
	}
}
