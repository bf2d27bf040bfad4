/*
 * Undo record for removing a child from a grouping. Restoring it adds the stored child back into
 * the stored grouping and returns a removal memento for the same index, grouping and child as its
 * inverse.
 */
using System.Collections.Generic;
using Memento;

namespace Graphics.Undo.GroupingMementos
{
    class GroupChildMemento : Graphics.Mementos.GraphicsMemento
    {
        int childIndex;
        object grouping;
        object child;
        public GroupChildMemento(int index, Graphics.Objects.GGrouping group, Graphics.Objects.IGraphicObject graphicObject)
        {
            childIndex = index;
            grouping = group;
            child = graphicObject;
        }
        public override Memento.IMemento<System.Collections.Generic.List<object>> Restore(System.Collections.Generic.List<object> list)
        {
            // The index only travels to the inverse; AddChild here does not receive it.
            var inverse = new GroupChildRemovalMemento(childIndex, ((Graphics.Objects.GGrouping)grouping), ((Graphics.Objects.IGraphicObject)child));
            ((Graphics.Objects.GGrouping)grouping).AddChild(((Graphics.Objects.IGraphicObject)child));
            return inverse;
        }
    }
}
