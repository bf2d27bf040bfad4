/*
 * Undo/redo snapshot of the six mouse-event script codes on one graphic object, or on a named
 * child inside a grouping. Restore writes the stored codes into the target and returns a new
 * memento holding the codes it replaced. Restoring the returned memento reverses the step, so undo
 * and redo can alternate.
 */
using System;
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;

namespace ActionMementos
{
    class GraphicActionMemento : GraphicsMemento
    {
        object mouseDownCode;
        object mouseRightDownCode;
        object mouseRightUpCode;
        object mouseUpCode;
        object mouseWhileCode;
        object mouseDoubleClickCode;
        /// <summary>
        /// When this is null or empty, the target is the list entry itself. Otherwise the name is
        /// used only if that entry is a GGrouping, to find the child.
        /// </summary>
        object childName;
        /// <summary>
        /// Position of the target in the list passed to Restore; it must still refer to the same
        /// object when the memento is replayed.
        /// </summary>
        int objectIndex;
        public GraphicActionMemento(int index,string mouseDoubleClick, string mouseDown, string mouseRightDown , string mouseRightUp, string mouseUp, string mouseWhile)
        {
            
            objectIndex = index;
            mouseDoubleClickCode= mouseDoubleClick;
            mouseDownCode= mouseDown;
            mouseRightDownCode = mouseRightDown;
            mouseRightUpCode = mouseRightUp;
            mouseUpCode = mouseUp;
            mouseWhileCode = mouseWhile;
        }
        public GraphicActionMemento(int index,string child, string mouseDoubleClick, string mouseDown, string mouseRightDown, string mouseRightUp, string mouseUp, string mouseWhile)
        {

            objectIndex = index;
            childName = child;
            mouseDoubleClickCode = mouseDoubleClick;
            mouseDownCode = mouseDown;
            mouseRightDownCode = mouseRightDown;
            mouseRightUpCode = mouseRightUp;
            mouseUpCode = mouseUp;
            mouseWhileCode = mouseWhile;
        }

        //Called when a mement needs to be restored, to launch undo and redo
        public override IMemento<List<object>> Restore(List<object> a)
        {
            // Every later access casts the target to AbstractGObjectWithAction, so the entry, or
            // the child found by name, must be one.
            IGraphicObject obj = (IGraphicObject)a[objectIndex];
            if(obj is GGrouping && !String.IsNullOrEmpty((string)childName)){
                obj = ((GGrouping)obj).FindChildByName((string)childName);
            }
            // The current codes are read before anything is overwritten, and they become the
            // inverse memento. Example: stored MouseUp "A" and live MouseUp "B" leave the object
            // with "A" and the returned memento with "B".
            string MouseDoubleClick = ((AbstractGObjectWithAction)obj).MouseDoubleClick.Code;
            string MouseDown = ((AbstractGObjectWithAction)obj).MouseDown.Code;
            string MouseRightDown = ((AbstractGObjectWithAction)obj).MouseRightDown.Code;
            string MouseRightUp = ((AbstractGObjectWithAction)obj).MouseRightUp.Code;
            string MouseUp = ((AbstractGObjectWithAction)obj).MouseUp.Code;
            string MouseWhile = ((AbstractGObjectWithAction)obj).MouseWhile.Code;


            // After the inverse is built, all six InUndoRedo flags are raised, all six stored
            // codes are assigned, and only then are the flags lowered, so every assignment runs
            // with its flag set.
            Memento.IMemento<List<object>> memento;
            // The inverse keeps the child-name form only when a name was stored, so it resolves
            // the same target.
            if (String.IsNullOrEmpty((string)childName))
            {
                memento = new GraphicActionMemento(objectIndex,MouseDoubleClick, MouseDown, MouseRightDown, MouseRightUp,
                    MouseUp, MouseWhile);
            }
            else
            {
                memento = new GraphicActionMemento(objectIndex,(string)childName,MouseDoubleClick, MouseDown, MouseRightDown, MouseRightUp,
                    MouseUp, MouseWhile);
            }
            ((AbstractGObjectWithAction)obj).MouseDoubleClick.InUndoRedo = true;
            ((AbstractGObjectWithAction)obj).MouseDown.InUndoRedo = true;
            ((AbstractGObjectWithAction)obj).MouseRightDown.InUndoRedo = true;
            ((AbstractGObjectWithAction)obj).MouseRightUp.InUndoRedo = true;
            ((AbstractGObjectWithAction)obj).MouseUp.InUndoRedo = true;
            ((AbstractGObjectWithAction)obj).MouseWhile.InUndoRedo = true;

            ((AbstractGObjectWithAction)obj).MouseDoubleClick.Code = (string)mouseDoubleClickCode;
            ((AbstractGObjectWithAction)obj).MouseDown.Code = (string)mouseDownCode;
            ((AbstractGObjectWithAction)obj).MouseRightDown.Code = (string)mouseRightDownCode;
            ((AbstractGObjectWithAction)obj).MouseRightUp.Code = (string)mouseRightUpCode;
            ((AbstractGObjectWithAction)obj).MouseUp.Code = (string)mouseUpCode;
            ((AbstractGObjectWithAction)obj).MouseWhile.Code = (string)mouseWhileCode;

            ((AbstractGObjectWithAction)obj).MouseDoubleClick.InUndoRedo = false;
            ((AbstractGObjectWithAction)obj).MouseDown.InUndoRedo = false;
            ((AbstractGObjectWithAction)obj).MouseRightDown.InUndoRedo = false;
            ((AbstractGObjectWithAction)obj).MouseRightUp.InUndoRedo = false;
            ((AbstractGObjectWithAction)obj).MouseUp.InUndoRedo = false;
            ((AbstractGObjectWithAction)obj).MouseWhile.InUndoRedo = false;

            return memento;
        }
    }
}
