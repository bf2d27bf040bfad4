/*
 * Re-adds a stored child to its stored grouping when restored. It first builds a
 * GroupChildRemovalMemento with the same level, parent and child so that the step can be undone.
 * It holds object references and does not use the list passed to Restore.
 */
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;

namespace GroupMementos
{
    internal class GroupChildMemento :
        GraphicsMemento
    {
        private int level;
        private object parent;
        private object child;
        public GroupChildMemento(int l, GGrouping p, IGraphicObject c)
        {
            this.level = l;
            this.parent = p;
            this.child = c;
        }

        public override IMemento<List<object>> Restore(List<object> o)
        {
            IMemento<List<object>> retVal = new Graphics.Undo.GroupingMementos.GroupChildRemovalMemento(level, parent as GGrouping, child as IGraphicObject);
            (parent as GGrouping).AddChild(child as IGraphicObject);
            return retVal;
        }
    }
}
