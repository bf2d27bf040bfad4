using System.Collections.Generic;
using Graphics.Objects;
using Memento;

namespace Graphics.Undo.GroupingMementos
{
    /// <summary>
    /// The reverse of GroupChildMemento, written from its callers (the two GroupChildMemento twins):
    /// takes the object out of the group again and returns the step that puts it back.
    /// </summary>
    class GroupChildRemovalMemento : Graphics.Mementos.GraphicsMemento
    {
        int childIndex;
        GGrouping grouping;
        IGraphicObject child;

        public GroupChildRemovalMemento(int index, GGrouping group, IGraphicObject graphicObject)
        {
            childIndex = index;
            grouping = group;
            child = graphicObject;
        }

        public override IMemento<List<object>> Restore(List<object> list)
        {
            var inverse = new GroupChildMemento(childIndex, grouping, child);
            grouping.RemoveChild(child);
            return inverse;
        }
    }
}
