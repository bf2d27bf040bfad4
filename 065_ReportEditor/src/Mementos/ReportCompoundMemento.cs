/*
 * Undoes or redoes a group of report edits as one step. It pops each stored memento in stack
 * order, restores it against the target cast to an ArrayList, and collects each result into a new
 * compound, so the opposite action can later be replayed.
 */
namespace ReportEditor.Mementos
{
    using Memento;
    using Commands;
    using System.Collections;

    public class ReportCompoundMemento<T> : CompoundMemento<T>
    {
        public override CompoundMemento<T> Restore(T target)
        {
            ReportCompoundMemento<T> undoRedo = new ReportCompoundMemento<T>();
            if (this.Size > 0)
            {
                (this.mementos.Peek() as MementoBase).ClearList(true);
                while (this.mementos.Count > 0)
                {
                    MementoBase memento = this.mementos.Pop() as MementoBase;
                    if (memento != null)
                    {
                        if (this.Size > 0)
                        {
                            memento.BindFirstList(true);
                        }
                        else
                        {
                            memento.BindFirstList(false);
                        }
                    }
                    undoRedo.Add(memento.Restore(target as ArrayList) as IMemento<T>);
                }
            }
            return undoRedo;
        }
    }
}
