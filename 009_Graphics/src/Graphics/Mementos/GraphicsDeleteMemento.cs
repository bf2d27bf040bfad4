/*
 * Undoes an object's creation by deleting it from a shared object list, where the object and its
 * owning document are found by list index. Restore returns a RemoveMemento holding a copy of the
 * deleted object, so the step can be reversed.
 */
using System;
using System.Collections.Generic;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;

namespace Graphics.Mementos
{
    internal class GraphicsDeleteMemento :
        GraphicsMemento
    {
        private int obj;
        private int doc;
        public GraphicsDeleteMemento(int o, int d)
        {
            this.obj = o;
            this.doc = d;
        }

        public override IMemento<List<object>> Restore(List<object> o)
        {
            GDocument document = o[doc] as GDocument;
            IGraphicObject graphicObject = (o[obj] as IGraphicObject).Clone() as IGraphicObject;
            // ZIndex is copied onto the clone by hand so that the reversing memento keeps the
            // object's depth.
            if (graphicObject is AbstractGObject)
            {
                (graphicObject as AbstractGObject).ZIndex = (o[obj] as IGraphicObject).ZIndex;
            }
            IMemento<List<object>> retVal = new RemoveMemento(obj, doc, graphicObject);
            if (o[obj] is GGrouping)
            {
                document.RemoveChildName(o[obj] as IGraphicObject);
            }
            document.RemoveNameUngrouping(o[obj] as IGraphicObject);
            o.Remove(o[obj]);
            return retVal;
        }
        
    }
}
