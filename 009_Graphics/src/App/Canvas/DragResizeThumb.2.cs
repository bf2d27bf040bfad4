/*
 * Records the descendants of a grouping into child thumbs and turns those records into undo
 * entries, and does the same for the points of a point-based target. RecordGroup fills ChildThumbs
 * and sets InUndoRedo on the live location and size values. CommitRecords then passes each record
 * to the view's CreateThumbUndoRedo and clears those flags, so it is meant to run after
 * RecordGroup. SnapshotPositions fills Positions, which CreateUndoEntries later reads.
 */
using Graphics.Objects;
using Graphics;
using System.Collections.Generic;
using System.Windows;
using Graphics.Objects.Properties;

namespace App.Canvas
{
    internal partial class DragResizeThumb : global::Graphics.Objects.Thumbs.ControlThumb, System.IDisposable
    {
		/// <summary>
		/// Walks the children recursively and skips TargetObject. A nested grouping has its
		/// descendants recorded before it gets its own thumb. A null grouping records nothing.
		/// </summary>
		void RecordGroup(GGrouping oMainObject)
		{
			if (oMainObject != null)
			{
				foreach (AbstractGObject oObject in oMainObject.Children)
				{
					if (oObject == TargetObject)
						continue;

					// Recurrent
					if (oObject is GGrouping)
						RecordGroup(oObject as GGrouping);

					ChildThumbs.Add(new DragResizeThumb());
					ChildThumbs[ChildThumbs.Count - 1].TargetObject = oObject;

					ChildThumbs[ChildThumbs.Count - 1].Location = oObject.Location;
					((GLocation)ChildThumbs[ChildThumbs.Count - 1].Location).DisplayLeftTag.InUndoRedo = true;
					((GLocation)ChildThumbs[ChildThumbs.Count - 1].Location).DisplayTopTag.InUndoRedo = true;

					ChildThumbs[ChildThumbs.Count - 1].SavedSize = oObject.Size;
					((GSize)ChildThumbs[ChildThumbs.Count - 1].SavedSize).DisplayWidthTag.InUndoRedo = true;
					((GSize)ChildThumbs[ChildThumbs.Count - 1].SavedSize).DisplayHeightTag.InUndoRedo = true;

					// Clones keep the pre-change location and size for undo, while Location and
					// SavedSize keep the live objects.
					ChildThumbs[ChildThumbs.Count - 1].FooterPropertyContainer = oObject.Location.Clone() as GLocation;
					((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Location.Left.InUndoRedo = true;
					((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Location.Top.InUndoRedo = true;

					ChildThumbs[ChildThumbs.Count - 1].OriginalSize = oObject.Size.Clone() as GSize;
					((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Size.Width.InUndoRedo = true;
					((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Size.Height.InUndoRedo = true;
				}
			}
		}

		void CommitRecords()
		{
			foreach (DragResizeThumb oOriginalProperty in ChildThumbs)
			{
				List<object> oOriginalValues = new List<object>();

				// Size goes first and location second, which is the order CreateThumbUndoRedo
				// receives.
				oOriginalValues.Add(oOriginalProperty.OriginalSize);
				oOriginalValues.Add(oOriginalProperty.FooterPropertyContainer);

				((GView)((FrameworkElement)HostControl).DataContext).CreateThumbUndoRedo((IGraphicObject)oOriginalProperty.TargetObject, oOriginalValues, this);

				AbstractGObject oObject = (AbstractGObject)oOriginalProperty.TargetObject;
				// The value flags and display tags set true in RecordGroup are cleared here.
				oObject.Location.Top.InUndoRedo = false;
				oObject.Location.Left.InUndoRedo = false;
				oObject.Size.Width.InUndoRedo = false;
				oObject.Size.Height.InUndoRedo = false;
				oObject.Location.DisplayTopTag.InUndoRedo = false;
				oObject.Location.DisplayLeftTag.InUndoRedo = false;
				oObject.Size.DisplayWidthTag.InUndoRedo = false;
				oObject.Size.DisplayHeightTag.InUndoRedo = false;
			}
		}

		public void SnapshotPositions()
		{
			int nCount = 0;

			// Each old snapshot is disposed before it is removed from the front, so no stale clone
			// survives.
			while (Positions.Count > 0)
			{
				Positions[0].Dispose();
				Positions[0] = null;
				Positions.RemoveAt(0);
			}

			Positions.Clear();

			// The cast throws if TargetObject has no points. Cloning keeps each snapshot unchanged
			// by later edits.
			foreach (GPosition MyLogicObjectPoint in ((AbstractGObjectWithPoints)TargetObject).Points)
			{
				Positions.Add(MyLogicObjectPoint.Clone() as GPosition);
				++nCount;
			}
		}

		public void CreateUndoEntries()
		{
			List<object> oPositions = new List<object>();
			int nCount = 0;

			foreach (GPosition oPosition in Positions)
			{
				// The entry at PointIndex is skipped. For example, with three points and
				// PointIndex 1, entries are made for indices 0 and 2.
				if (nCount != PointIndex)
				{
					oPositions.Clear();
					// Each entry holds the index, the old position, FooterPropertyContainer and
					// Border, in that order.
					oPositions.Add(nCount);
					oPositions.Add(oPosition);
					oPositions.Add(FooterPropertyContainer);
					oPositions.Add(Border);

					((GView)((FrameworkElement)HostControl).DataContext).CreateThumbUndoRedo((IGraphicObject)TargetObject, oPositions, this);
				}

				++nCount;
			}
		}
    }
}
