/*
 * Saves the state an edit starts from, so it can be undone. CaptureGroupState walks a grouping and
 * adds one helper PointThumb to siblingThumbs for every other child, holding its location and
 * size, clones of both, and marking the display tags as in undo/redo. CreateUndoRedo then passes
 * each helper's clones to the view. SnapshotPoints refreshes PointCopies, which RecordPointUndo
 * turns into one undo entry per point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;

namespace PointEditing;

internal partial class PointThumb : ControlThumb, IDisposable
{
	private void CaptureGroupState(GGrouping a)
	{
		if (a == null)
		{
			return;
		}
		foreach (IGraphicObject child in a.Children)
		{
			AbstractGObject abstractGObject = (AbstractGObject)(object)child;
			// The object being edited is skipped, so only its siblings get helpers.
			if (abstractGObject == graphicObject)
			{
				continue;
			}
			siblingThumbs.Add(new PointThumb());
			siblingThumbs[siblingThumbs.Count - 1].graphicObject = abstractGObject;
			siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot = abstractGObject.Location;
			// A null location is kept as is, and no display tags are marked.
			if (siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot != null)
			{
				((GLocation)siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot).DisplayLeftTag.InUndoRedo = true;
				((GLocation)siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot).DisplayTopTag.InUndoRedo = true;
			}
			siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot = abstractGObject.Size;
			if (siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot != null)
			{
				((GSize)siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot).DisplayWidthTag.InUndoRedo = true;
				((GSize)siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot).DisplayHeightTag.InUndoRedo = true;
			}
			siblingThumbs[siblingThumbs.Count - 1].LocationClone = abstractGObject.Location.Clone() as GLocation;
			siblingThumbs[siblingThumbs.Count - 1].SizeClone = abstractGObject.Size.Clone() as GSize;
			// Nested groupings recurse, so children at any depth end up in the same flat list.
			if (abstractGObject is GGrouping)
			{
				CaptureGroupState(abstractGObject as GGrouping);
			}
		}
	}

	private void CreateUndoRedo()
	{
		List<object> list = default(List<object>);
		foreach (PointThumb item in siblingThumbs)
		{
            item.graphicObject.Location.Left.InUndoRedo = false;
            item.graphicObject.Location.Top.InUndoRedo = false;
            item.graphicObject.Size.Width.InUndoRedo = false;
            item.graphicObject.Size.Height.InUndoRedo = false;
			// Each sibling gets its own list of two items: the location clone first, then the size
			// clone.
			list = new List<object>();
			list.Add(item.LocationClone);
			list.Add(item.SizeClone);
			((GView)ContentHost.DataContext).CreateThumbUndoRedo((IGraphicObject)(object)item.graphicObject, list, this);
            item.graphicObject.Location.DisplayLeftTag.InUndoRedo = false;
            item.graphicObject.Location.DisplayTopTag.InUndoRedo = false;
            item.graphicObject.Size.DisplayWidthTag.InUndoRedo = false;
            item.graphicObject.Size.DisplayHeightTag.InUndoRedo = false;
		}
	}

	public void SnapshotPoints()
	{
		// Every old copy is disposed before it is removed, so the list starts empty.
		while (PointCopies.Count > 0)
		{
			PointCopies[0].Dispose();
			PointCopies[0] = null;
			PointCopies.RemoveAt(0);
		}
		PointCopies.Clear();
		foreach (GPosition point in ((AbstractGObjectWithPoints)graphicObject).Points)
		{
			PointCopies.Add(point.Clone() as GPosition);
		}
	}

	public void RecordPointUndo()
	{
		List<object> list = new List<object>();
		int index = 0;
		foreach (GPosition item in PointCopies)
		{
			// The point at PointIndex is skipped; with three copies and PointIndex 1, entries are
			// made for indices 0 and 2.
			if (index != PointIndex)
			{
				list.Clear();
				// Entry order is the index, the point copy, LocationClone, then ExtraState.
				list.Add(index);
				list.Add(item);
				list.Add(LocationClone);
				list.Add(ExtraState);
				((GView)ContentHost.DataContext).CreateThumbUndoRedo(graphicObject, list, this);
			}
			index++;
		}
	}
}
