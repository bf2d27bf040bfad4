/*
 * Base for control mementos that work on the editor's ArrayList of controls; each subclass
 * implements Restore.
 */
using Memento;
using System.Collections;

namespace UiMementos
{
    //
    //  Undo/redo for editor controls
    //
    abstract class ControlStateMemento : IMemento<ArrayList>
    {

        public abstract IMemento<ArrayList> Restore(ArrayList editorList);

    }
}
