/*
 * Undoes or redoes a change to a rotatable object's angle tag by writing back the stored tag and
 * returning a memento that holds the tag it replaced, so that running Restore on the result
 * reverses the step. The target is taken from the parameter list at index i. If a name is set and
 * that entry is a group, the group's child with that name is used instead.
 */
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;

namespace AngleTagMementos
{
    class AngleTagMemento : GraphicsMemento
    {
        private string oldAngleTag;
        private int i;
        string name = "";
        public AngleTagMemento(int ii, string oldAngle)
        {
            i = ii;
            oldAngleTag = oldAngle;
        }
        public AngleTagMemento(int ii, string names, string oldAngle)
        {
            i = ii;
            name = names;
            oldAngleTag = oldAngle;
        }
        public override IMemento<List<object>> Restore(List<object> mementoParam)
        {
            IGraphicObject go = (IGraphicObject)mementoParam[i];
            if (go is GGrouping && !String.IsNullOrEmpty(name))
            {
                go = (go as GGrouping).FindChildByName(name);
            }

            GPropEditTag oldAngleParam = ((AbstractGObjectWithActionRotatable)go).GAngle.Angle;

            IMemento<List<object>> oldAngleMemento_ = null;
            // The inverse memento keeps the same index and, if a name is set, the same name, so it
            // resolves to the same object. The tag is then written with InUndoRedo raised and
            // lowered around that one assignment.
            if (String.IsNullOrEmpty(name))
            { oldAngleMemento_ = new AngleTagMemento(i, oldAngleParam.Tag); }
            else { oldAngleMemento_ = new AngleTagMemento(i, name, oldAngleParam.Tag); }

            ((AbstractGObjectWithActionRotatable)go).GAngle.Angle.InUndoRedo = true;
            ((AbstractGObjectWithActionRotatable)go).GAngle.Angle.Tag = oldAngleTag;
            ((AbstractGObjectWithActionRotatable)go).GAngle.Angle.InUndoRedo = false;

            return oldAngleMemento_;
        }
    }
}
