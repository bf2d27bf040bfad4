/*
 * Undoes a change to the title text of the GraphicsDocProperty at the stored index. It swaps in
 * the stored text and returns a memento that holds the text it replaced.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;

namespace TitleUndo
{
	class TitleMemento : GraphicsMemento
	{	
        private string PrevTitle;
        private int ObjectIndex;

        public TitleMemento(int objectIndex, string prevTitle)
        {
            this.ObjectIndex = objectIndex;
            this.PrevTitle = prevTitle;
        }

		#region Overrides of Memento

		public override Memento.IMemento<List<object>> Restore(List<object> obj)
		{
            GraphicsDocProperty graphDocProp = (GraphicsDocProperty)obj[ObjectIndex];
			// Read before InUndoRedo is raised and the text is overwritten.
			string prevTitle = graphDocProp.Title.Text;
            graphDocProp.InUndoRedo = true;
			IMemento<List<object>> newMemento = new TitleMemento(this.ObjectIndex, prevTitle);
            graphDocProp.Title.Text = this.PrevTitle;
            graphDocProp.InUndoRedo = false;
			return newMemento;
		}
		#endregion
		
	}
}
