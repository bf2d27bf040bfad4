/*
 * Records the pre-drag state of graphic objects so that the view can build undo entries
 * afterwards. CaptureGroupState walks a group and creates one child thumb for each descendant
 * other than this thumb's own object. Each child thumb keeps clones of its object's location and
 * size, and the object's undo flags are raised. ApplyUndoRedo then passes each saved size and
 * location to the view's CreateThumbUndoRedo and lowers those flags. CapturePoints clones the
 * points of a point-bearing object, and RecordPointUndo creates undo entries from those clones.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using System;
using System.Collections.Generic;
using System.Windows;

namespace App.Graphics.Thumbs;

internal partial class DraggableThumb : ControlThumb, IDisposable
{
    #region methods

    private void CaptureGroupState(GGrouping group)
    {
        if (group is null)
            return;

        foreach (AbstractGObject child in group.Children)
        {
            // The object this thumb drives is skipped, so it never gets a duplicate child thumb.
            if (ReferenceEquals(child, GraphicObject))
                continue;

            // A nested group is recursed into first and then gets its own thumb, so its
            // descendants come before it in ChildThumbs.
            if (child is GGrouping childGroup)
                CaptureGroupState(childGroup);

            ChildThumbs.Add(new DraggableThumb());
            ChildThumbs[^1].GraphicObject = child;

            // These flags are set on the live object's properties and stay set until ApplyUndoRedo
            // clears them.
            child.Location.Top.InUndoRedo = true;
            child.Location.Left.InUndoRedo = true;
            child.Size.Width.InUndoRedo = true;
            child.Size.Height.InUndoRedo = true;

            if (ChildThumbs[^1].targetLocation is GLocation displayLocation)
            {
                displayLocation.DisplayTopTag.InUndoRedo = true;
                displayLocation.DisplayLeftTag.InUndoRedo = true;
            }

            if (ChildThumbs[^1].ScratchState is GSize displaySize)
            {
                displaySize.DisplayWidthTag.InUndoRedo = true;
                displaySize.DisplayHeightTag.InUndoRedo = true;
            }

            if (ChildThumbs[^1] is not null)
                ChildThumbs[^1].targetLocation = child.Location;

            if (ChildThumbs[^1].ScratchState is not null)
                ChildThumbs[^1].ScratchState = child.Size;

            // These are clones, so later changes to the object's location and size leave the
            // backups holding the earlier values.
            ChildThumbs[^1].LocationBackup = child.Location.Clone() as GLocation;
            ChildThumbs[^1].OldSize = child.Size.Clone() as GSize;
        }
    }

    /// <summary>
    /// This relies on ChildThumbs having been filled by CaptureGroupState, and old values are
    /// passed in the order size, then location.
    /// </summary>
    private void ApplyUndoRedo()
    {
        foreach (var item in ChildThumbs)
        {
            var graphicObject = item.GraphicObject;

            List<object?> oldValues = new();

            oldValues.Add(item.OldSize);
            oldValues.Add(item.LocationBackup);
            ((GView)DataContextControl.DataContext).CreateThumbUndoRedo(graphicObject, oldValues, this);

            graphicObject.Location.Top.InUndoRedo = false;
            graphicObject.Location.Left.InUndoRedo = false;
            graphicObject.Size.Width.InUndoRedo = false;
            graphicObject.Size.Height.InUndoRedo = false;
            graphicObject.Location.DisplayTopTag.InUndoRedo = false;
            graphicObject.Location.DisplayLeftTag.InUndoRedo = false;
            graphicObject.Size.DisplayWidthTag.InUndoRedo = false;
            graphicObject.Size.DisplayHeightTag.InUndoRedo = false;
        }
    }

    public void CapturePoints()
    {
        // Each old point is disposed before removal, so the previous snapshot is released before a
        // new one is taken.
        while (PointList.Count > 0)
        {
            PointList[0].Dispose();
            PointList[0] = null;
            PointList.RemoveAt(0);
        }

        PointList.Clear();

        // GraphicObject must be an AbstractGObjectWithPoints, or this cast yields null and the
        // loop throws.
        foreach (GPosition gPosition in (GraphicObject as AbstractGObjectWithPoints).Points)
        {
            PointList.Add(gPosition.Clone() as GPosition);
        }
    }

    public void RecordPointUndo()
    {
        List<object?> oldValues = new();

        int index = 0;

        foreach (GPosition gPosition in PointList)
        {
            // The point at PointIndex is skipped. For example, with three points and PointIndex 1,
            // entries are made only for points 0 and 2.
            if (index != PointIndex)
            {
                oldValues.Clear();
                oldValues.Add(index);
                oldValues.Add(gPosition);
                oldValues.Add(LocationBackup);
                oldValues.Add(startTranslateTransform);

                ((GView)DataContextControl.DataContext).CreateThumbUndoRedo(GraphicObject, oldValues, this);
            }

            index++;
        }
    }

    #endregion
}
