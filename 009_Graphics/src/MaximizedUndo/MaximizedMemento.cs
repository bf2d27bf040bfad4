/*
 * Undoes a change to the StartMaximized flag of the GraphicsDocProperty at the stored index.
 * Restore keeps the current flag in a new memento, writes the stored flag back with InUndoRedo
 * raised and returns the new memento.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;

namespace MaximizedUndo
{
	class MaximizedMemento : GraphicsMemento
	{	
        private bool PrevStartMax;
        private int ObjectIndex;

        public MaximizedMemento(int objectIndex, bool prevStartMax)
        {
            this.ObjectIndex = objectIndex;
            this.PrevStartMax = prevStartMax;
        }

		#region Overrides of Memento

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
            GraphicsDocProperty graphicsDocProp = (GraphicsDocProperty)obj[ObjectIndex];
			// Read before the write, so the returned memento can restore it.
			bool prevStartMaximixed = graphicsDocProp.StartMaximized.Value;
            graphicsDocProp.InUndoRedo = true;
			IMemento<List<object>> newMemento = new MaximizedMemento(this.ObjectIndex, prevStartMaximixed);
            graphicsDocProp.StartMaximized.Value = this.PrevStartMax;
            graphicsDocProp.InUndoRedo = false;
			return newMemento;
		}
		#endregion
		
	}
}
