/*
 * Undoes or redoes the document's start-maximized setting by writing back the stored flag and
 * returning a memento that holds the flag it replaced.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects.Properties;
using Memento;
using System.Collections.Generic;

namespace WindowMementos
{
    class WindowMemento:GraphicsMemento
    {
        bool oldStarMatixmized;
        int i;
        public WindowMemento(int ii, bool oldMaximized)
        {
            oldStarMatixmized = oldMaximized;
            i = ii;
        }

        public override IMemento<List<object>> Restore(List<object> mementoParam)
        {
            GraphicsDocProperty obj = (GraphicsDocProperty)mementoParam[i];
            bool currentValue = obj.StartMaximized.Value;
            obj.InUndoRedo = true;

            // The inverse is built from the value read before InUndoRedo was set, so a second
            // Restore flips the setting back.
            IMemento<List<object>> memento = new WindowMemento(i, currentValue);

            obj.StartMaximized.Value = oldStarMatixmized;
            obj.InUndoRedo = false;
            return memento;
        }
    }
}
