/*
 * Undoes a change to the Dialog flag of the GraphicsDocProperty at the stored index. Restore keeps
 * the current flag in a new memento and writes the stored flag back with InUndoRedo raised around
 * the write. It then returns the new memento.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;

namespace DialogUndo
{
	class DialogMemento : GraphicsMemento
	{	
        private bool PrevBackConciderAsDialog;
        private int ObjectIndex;

        public DialogMemento(int objectIndex, bool prevStartMax)
        {
            this.ObjectIndex = objectIndex;
            this.PrevBackConciderAsDialog = prevStartMax;
        }

		#region Overrides of Memento

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
            GraphicsDocProperty graphicsDocProp = (GraphicsDocProperty)obj[ObjectIndex];
			// Read before the write, so the returned memento can put the current value back.
			bool prevBackConciderAsDialog = graphicsDocProp.Dialog.Value;
            graphicsDocProp.InUndoRedo = true;
            IMemento<List<object>> newMemento = new DialogMemento(this.ObjectIndex, prevBackConciderAsDialog);
            graphicsDocProp.Dialog.Value = this.PrevBackConciderAsDialog;
            graphicsDocProp.InUndoRedo = false;
			return newMemento;
		}
		#endregion
		
	}
}
