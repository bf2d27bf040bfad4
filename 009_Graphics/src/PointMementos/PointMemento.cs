/*
 * Undoes or redoes the move of one point of a point-based object. The point is chosen by index j,
 * and the stored state is its position, the object's location and its angle translate offsets.
 * Restore snapshots the current values into an inverse memento. While it writes the stored values
 * back, it holds the object's location and size in undo/redo mode and blocks size and location
 * changes on the object and on every enclosing group. Afterwards it re-centres a centred marker,
 * lifts those blocks and returns the inverse.
 */
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PointMementos
{
    class PointMemento:GraphicsMemento
    {
        GPosition oldPData;
        GLocation oldLocation;
        TranslateTransform translateTransform;
        int i;
        /// <summary>
        /// Index into the object's Points collection of the point this memento restores.
        /// </summary>
        int j;
        string name = "";
        /// <summary>
        /// All three inputs are copied into new instances, so later changes to the caller's objects
        /// do not alter the snapshot.
        /// </summary>
        public PointMemento(int ii, int jj, GPosition position, GLocation location, TranslateTransform transform)
        {
            i = ii;
            j = jj;
            oldPData = new GPosition();
            oldPData._X = position._X;
            oldPData._Y = position._Y;
            oldLocation = new GLocation();
            oldLocation._Left = location._Left;
            oldLocation._Top = location._Top;
            translateTransform = new TranslateTransform();
            translateTransform.X = transform.X;
            translateTransform.Y = transform.Y;
        }
        public PointMemento(int ii, string names, int jj, GPosition position, GLocation location, TranslateTransform transform)
        {
            i = ii;
            name = names;
            j = jj;
            oldPData = new GPosition();
            oldPData._X = position._X;
            oldPData._Y = position._Y;
            oldLocation = new GLocation();
            oldLocation._Left = location._Left;
            oldLocation._Top = location._Top;
            translateTransform = new TranslateTransform();
            translateTransform.X = transform.X;
            translateTransform.Y = transform.Y;
        }
        public override IMemento<List<object>> Restore(List<object> mementoParam)
        {
            IGraphicObject go = (IGraphicObject)mementoParam[i];
            if(go is GGrouping && !String.IsNullOrEmpty(name))
            {
                go = (go as GGrouping).FindChildByName(name);
            }

            // Current point, location and offsets are captured before any write, so the inverse
            // memento reflects the state this restore overwrites.
            GPosition p = new GPosition();
            p._X = ((AbstractGObjectWithPoints)go).Points[j]._X;
            p._Y = ((AbstractGObjectWithPoints)go).Points[j]._Y;
            GLocation l = new GLocation();
            l._Left = ((AbstractGObjectWithPoints)go).Location._Left;
            l._Top = ((AbstractGObjectWithPoints)go).Location._Top;
            TranslateTransform t = new TranslateTransform();
            t.X = ((AbstractGObjectWithPoints)go).GAngle.TranslateOffsetX;
            t.Y = ((AbstractGObjectWithPoints)go).GAngle.TranslateOffsetY;

            // Both location and both size properties are marked as being in undo/redo for the
            // whole restore and are cleared only at the end.
            go.Location.Top.InUndoRedo = true;
            go.Location.Left.InUndoRedo = true;
          
            go.Size.Width.InUndoRedo = true;
            go.Size.Height.InUndoRedo = true;

            if(go is GGrouping)
            {
                ((GGrouping)go).CanChangeSizeLocation = false;
            }

            // Walks up the chain of parent groups to the top, blocking size and location changes
            // on each one while the point is moved.
            GGrouping par = go.ParentGroup;
            while (par != null)
            {
                par.CanChangeSizeLocation = false;
                par = par.ParentGroup;
            }

            // The inverse takes the name form only when a name is set, so it resolves the same
            // child inside a group.
            IMemento<List<object>> oldMovePoint_ = null;
            if (String.IsNullOrEmpty(name))
            { oldMovePoint_ = new PointMemento(i, j, p, l, t); }
            else { oldMovePoint_ = new PointMemento(i, name, j, p, l, t); }
              
            ((AbstractGObjectWithPoints)go).GAngle.TranslateOffsetX = (double)translateTransform.X;
            ((AbstractGObjectWithPoints)go).GAngle.TranslateOffsetY = (double)translateTransform.Y;

            ((AbstractGObjectWithPoints)go).UpdateObjectTranslateTransform();
            ((AbstractGObjectWithPoints)go).SetPointPosition(j, oldPData, oldLocation);


            // When the marker is set to stay centred, it is placed at half the object's size minus
            // 4. For example, a width of 100 and a height of 40 give _Left 46 and _Top 16. This
            // runs after SetPointPosition, so it uses the size after the restore.
            if (go is AbstractGObjectWithActionRotatable && (go as AbstractGObjectWithActionRotatable).CenterMarker.PositionCenter)
            {
                (go as AbstractGObjectWithActionRotatable).CenterMarker.InUndoRedo = true;
                (go as AbstractGObjectWithActionRotatable).CenterMarker._Left = (((AbstractGObjectWithPoints)go).Size._Width / 2) - 4;
                (go as AbstractGObjectWithActionRotatable).CenterMarker._Top = (((AbstractGObjectWithPoints)go).Size._Height / 2) - 4;
                (go as AbstractGObjectWithActionRotatable).CenterMarker.InUndoRedo = false;
            }

            // Unblocking runs in the same order as blocking: first the object if it is a group,
            // then each ancestor up the chain.
            if (go is GGrouping)
            {
                ((GGrouping)go).CanChangeSizeLocation = true;
            }

            par = go.ParentGroup;
            while (par != null)
            {
                par.CanChangeSizeLocation = true;
                par = par.ParentGroup;
            }


            // These flags are cleared last, after the groups are unblocked.
            go.Location.Top.InUndoRedo = false;
            go.Location.Left.InUndoRedo = false;
            go.Size.Width.InUndoRedo = false;
            go.Size.Height.InUndoRedo = false;

            return oldMovePoint_;
        }
    }
}
