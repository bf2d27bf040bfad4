using System.Collections.Generic;
using Memento;

namespace Graphics
{
    /// <summary>
    /// The undo step of an object removed from the screen (GView.RemoveObject; GraphicsDeleteMemento's
    /// reverse), written from its callers: a clone of the object goes back to its place in the view's list
    /// (the list holding the screen's objects and, at docIndex, the document), and the step that removes
    /// it again is returned. The view rebuilds its canvas from the list after the step.
    /// </summary>
    public class RemoveMemento : Graphics.Mementos.GraphicsMemento
    {
        private readonly int index;
        private readonly int docIndex;
        private readonly object graphicObject;

        public RemoveMemento(int index, int docIndex, object graphicObject)
        {
            this.index = index;
            this.docIndex = docIndex;
            this.graphicObject = graphicObject;
        }

        public override IMemento<List<object>> Restore(List<object> list)
        {
            int position = System.Math.Max(0, System.Math.Min(index, list.Count));
            list.Insert(position, graphicObject);
            return new Graphics.Mementos.GraphicsDeleteMemento(position, docIndex);
        }
    }
}
