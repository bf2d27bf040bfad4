/*
 * Aligns graphic objects to a reference object and changes their stacking order inside the GView,
 * with each batch wrapped in one compound undo step. The alignment methods work out a target
 * coordinate from the reference object's location and size. They then move every other object
 * returned by GetObjectsToAlignResizeOrSpacing, calling Canvas.SetLeft or SetTop only for objects
 * that are not point-based, while Location is updated for all of them. The ordering methods sort
 * the list they are given by ZIndex, then step each object or send it to an end through MoveTo.
 */
using System;
using System.Collections.Generic;
using Graphics.Mementos;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Graphics.Objects;

namespace Graphics
{
	public partial class GView : Grid, IView
	{
		#region alignment and ordering

		#region align objects along or relative to X and Y axis

		private void AlignMiddles(IGraphicObject oGraphicObject)
		{
			// y is the reference's vertical midpoint: top 10 and height 40 give 30, so an object
			// 20 high gets top 20.
			double y = oGraphicObject.Size._Height / 2d + oGraphicObject.Location._Top;
			// Begin and End bracket the loop so the whole alignment undoes as one step.
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject2 in GetObjectsToAlignResizeOrSpacing())
			{
				// The reference object is skipped so it keeps its position.
				if (oGraphicObject2 != oGraphicObject)
				{
					double height = oGraphicObject2.Size._Height/2;
					double top = y - height;
					// Point-based objects get only their Location changed, with no Canvas.SetTop
					// call.
					if (!(oGraphicObject2 is AbstractGObjectWithPoints))
					{
						Canvas.SetTop((UIElement)oGraphicObject2.Component, top);
					}
					oGraphicObject2.Location._Top = top;
				}
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void AlignRights(IGraphicObject oGraphicObject)
		{
			// x is the reference's right edge: left 10 and width 50 give 60, so an object 20 wide
			// gets left 40.
			double x = oGraphicObject.Location._Left + oGraphicObject.Size._Width;
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject2 in GetObjectsToAlignResizeOrSpacing())
			{
				if (oGraphicObject2 != oGraphicObject)
				{
					double width = oGraphicObject2.Size._Width;
					double left = x - width;
					if (!(oGraphicObject2 is AbstractGObjectWithPoints))
					{
						Canvas.SetLeft((UIElement)oGraphicObject2.Component, left);
					}
					oGraphicObject2.Location._Left = left;
				}
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void AlignCenters(IGraphicObject oGraphicObject)
		{
			// x is the reference's horizontal midpoint: left 10 and width 50 give 35, so an object
			// 20 wide gets left 25.
			double x = oGraphicObject.Size._Width/2d + oGraphicObject.Location._Left;
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject2 in GetObjectsToAlignResizeOrSpacing())
			{
				if (oGraphicObject2 != oGraphicObject)
				{
					double width = oGraphicObject2.Size._Width/2;
					double left = x - width;
					if (!(oGraphicObject2 is AbstractGObjectWithPoints))
					{
						Canvas.SetLeft((UIElement)oGraphicObject2.Component, left);
					}
					oGraphicObject2.Location._Left = left;
				}
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void AlignLefts(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject2 in GetObjectsToAlignResizeOrSpacing())
			{
				if (oGraphicObject2 != oGraphicObject)
				{
					if (!(oGraphicObject2 is AbstractGObjectWithPoints))
					{
						// The reference's left edge is copied directly, and the moved object's
						// width plays no part.
						Canvas.SetLeft((UIElement)oGraphicObject2.Component, oGraphicObject.Location._Left);
					}
					oGraphicObject2.Location._Left = oGraphicObject.Location._Left;
				}
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void AlignTops(IGraphicObject oGraphicObject)
		{
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject2 in GetObjectsToAlignResizeOrSpacing())
			{
				if (oGraphicObject2 != oGraphicObject)
				{
					if (!(oGraphicObject2 is AbstractGObjectWithPoints))
					{
						Canvas.SetTop((UIElement)oGraphicObject2.Component, oGraphicObject.Location._Top);
					}
					oGraphicObject2.Location._Top = oGraphicObject.Location._Top;
				}
			}
			m_oUndoRedoHistory.EndCompoundDo();
		}

		#endregion

		#region order graphic objects

		private void MoveToBack(List<IGraphicObject> listObj)
		{
			// Ascending ZIndex, so the lowest selected object is lowered first.
			listObj.Sort((IGraphicObject oGraphicObject1, IGraphicObject oGraphicObject2) =>
				oGraphicObject1.ZIndex.CompareTo(oGraphicObject2.ZIndex));
			bool move_cell_underlying = false;
			// When the two lowest selected objects already sit at ZIndex 0 and 1, the lowest is
			// also sent to 0 after the loop.
			if (listObj.Count > 1 && listObj[0].ZIndex == 0 && listObj[1].ZIndex == 1)
			{
				move_cell_underlying = true;
			}

			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject in listObj)
				MoveToBack(oGraphicObject);
			if (move_cell_underlying)
				MoveBackmost(listObj[0]);
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void MoveToBack(IGraphicObject oGraphicObject)
		{
			// Steps down one level; any bounds handling is left to MoveTo.
			MoveTo(oGraphicObject, oGraphicObject.ZIndex - 1);
		}

		private void MoveToFront(List<IGraphicObject> listObj)
		{
			// Descending ZIndex, so the highest selected object is raised first.
			listObj.Sort((IGraphicObject oGraphicObject1, IGraphicObject oGraphicObject2) =>
				oGraphicObject2.ZIndex.CompareTo(oGraphicObject1.ZIndex));
			bool move_cell_underlying = false;
			// Mirrors MoveToBack, with Items.Count - 2 as the top index: with 10 items, this
			// checks for ZIndex 8 and 7.
			if (listObj.Count > 1 && listObj[0].ZIndex == _document.Items.Count - 2 && listObj[1].ZIndex == _document.Items.Count - 3)
			{
				move_cell_underlying = true;
			}

			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject in listObj)
				MoveToFront(oGraphicObject);
			if (move_cell_underlying)
				MoveTopmost(listObj[0]);
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void MoveToFront(IGraphicObject oGraphicObject)
		{
			MoveTo(oGraphicObject, oGraphicObject.ZIndex + 1);
		}

		private void MoveTopmost(List<IGraphicObject> listObj)
		{
			// Ascending ZIndex, so the highest original object is moved last.
			listObj.Sort((IGraphicObject oGraphicObject1, IGraphicObject oGraphicObject2) =>
				oGraphicObject1.ZIndex.CompareTo(oGraphicObject2.ZIndex));
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject in listObj)
				MoveTopmost(oGraphicObject);
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void MoveTopmost(IGraphicObject oGraphicObject)
		{
			// Items.Count - 2 is the highest ZIndex these methods assign.
			MoveTo(oGraphicObject, _document.Items.Count - 2);
		}

		private void MoveBackmost(List<IGraphicObject> listObj)
		{
			// Descending ZIndex, so the lowest original object is moved last to 0.
			listObj.Sort((IGraphicObject oGraphicObject1, IGraphicObject oGraphicObject2) =>
				oGraphicObject2.ZIndex.CompareTo(oGraphicObject1.ZIndex));
			m_oUndoRedoHistory.BeginCompoundDo();
			foreach (var oGraphicObject in listObj)
				MoveBackmost(oGraphicObject);
			m_oUndoRedoHistory.EndCompoundDo();
		}

		private void MoveBackmost(IGraphicObject oGraphicObject)
		{
			MoveTo(oGraphicObject, 0);
		}

		#endregion

		#endregion
	}
}
