using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using Graphics.Objects;
using Graphics.Mementos;
using Editors;

namespace Graphics
{
	/// <summary>
	/// Lógica de interacción para GView.xaml
	/// </summary>
	public partial class GView : Grid, IView, ISelectable
	{
#if false // repeat of GView.14.xaml.cs
		private void MoveTo(IGraphicObject oGraphicObject, int zindex)
		{
			if (zindex < 0)
				return;

			// The top two document slots are out of reach; with 10 items the highest accepted
			// target is 8.
			if (zindex > _document.Items.Count - 2)
				return;

			int deltaZIndex = zindex - oGraphicObject.ZIndex;

			if (deltaZIndex == 0)
				return;

			int oldArrayZIndex = m_oGraphicsArray.IndexOf(oGraphicObject);

			if (oldArrayZIndex < 0)
				return;

			int oldCanvasZIndex = topCanvas.Children.IndexOf(oGraphicObject.Component);

			if (oldCanvasZIndex < 0)
				return;

            int oldDocumentZIndex = _document.Items.IndexOf(oGraphicObject);

			if (oldDocumentZIndex < 0)
				return;

			m_oGraphicsArray.RemoveAt(oldArrayZIndex);

			// The slot is clamped to 2 or above after removal, so the first two array entries
			// never move; a target before them lands at index 2.
			int newArrayZIndex = Math.Clamp(oldArrayZIndex + deltaZIndex, 2, m_oGraphicsArray.Count - 1);

			m_oGraphicsArray.Insert(newArrayZIndex, oGraphicObject);

			// Undo/Redo
			m_oUndoRedoHistory.Do(new GGraphicObjectMovedMemento(oldArrayZIndex, newArrayZIndex, oldDocumentZIndex));

			topCanvas.Children.RemoveAt(oldCanvasZIndex);

			int numChildren = topCanvas.Children.Count;

			// The canvas slot moves by the same delta as the array but is clamped to the shortened
			// child count, so a large delta appends at the end.
			int indexDelta = Math.Clamp(oldCanvasZIndex + deltaZIndex, 0, numChildren);

			topCanvas.Children.Insert(indexDelta, oGraphicObject.Component);

			_document.MoveObjectTo(oGraphicObject, deltaZIndex);
			(oGraphicObject as AbstractGObject).RefreshZIndex();
		}
#endif

		private void ReorderGraphicsArray()
		{
			if (m_oGraphicsArray.Find(obj => obj is GGrouping) == null)
				return;

			// A copy is taken first because the list is cleared before it is refilled.
			List<object> graphicsArray = m_oGraphicsArray.ToList();
			m_oGraphicsArray.Clear();
			m_oGraphicsArray.Capacity = graphicsArray.Capacity;

			// The first three entries keep their place; groupings follow them, then every other
			// object, each run in its existing order.
			m_oGraphicsArray.AddRange(graphicsArray.GetRange(0, 3));
			m_oGraphicsArray.AddRange(graphicsArray.Skip(3).Where(obj => obj is GGrouping));
			m_oGraphicsArray.AddRange(graphicsArray.Skip(3).Where(obj => !(obj is GGrouping)));
		}

		private void RemoveObjectFromArray(IGraphicObject graphicObject, int indexador)
		{
			topCanvas.Children.Remove(graphicObject.Component);

			int CurrentGView = m_oGraphicsArray.IndexOf(Document);

			// The removal is recorded before the object leaves the array, so the memento gets the
			// index the caller found.
			m_oUndoRedoHistory.Do(new RemoveMemento(indexador, CurrentGView, graphicObject));

			m_oGraphicsArray.Remove(graphicObject);

			if (graphicObject is GBitmap img)
			{
				img.DisposeImage();
			}
			
			_document.removeObjectFromList(graphicObject, true);
			_document.IsDirty = true;

			GraphicObjectsRemove(graphicObject);
		}

		private void Grouping()
		{
			GGrouping oGrouping;

			// Undo / Redo
			m_oUndoRedoHistory.BeginCompoundDo();

			oGrouping = new GGrouping();

			RegisterGetObjectStyle(oGrouping);

			ReorderGraphicsArray();

			SelectedObjects.Sort((a, b) => a.ZIndex.CompareTo(b.ZIndex));

			List<IGraphicObject> graphicObjects = new List<IGraphicObject>();

			// Compute the grouping object insertion point
			int canvasZIndex = -1;

			for (int i = 0; i < SelectedObjects.Count; ++i)
			{
				if (topCanvas.Children.IndexOf(SelectedObjects[i].Component) > canvasZIndex)
					canvasZIndex = topCanvas.Children.IndexOf(SelectedObjects[i].Component);
			}

			IGraphicObject insertionObject = null;

			// When the topmost selected object is already last on the canvas there is no insertion
			// point and the group is appended.
			if (canvasZIndex < topCanvas.Children.Count - 1)
				insertionObject = _document.Items.FirstOrDefault(obj => IsInsertionPoint(obj, canvasZIndex));

			while (SelectedObjects.Count > 0)
			{
				int selectedIndex = -1;
				int index = 0;
				int minZIndex = int.MaxValue;

				// Each pass takes the lowest remaining ZIndex, so clones enter the group bottom to
				// top.
				for (int i = 0; i < SelectedObjects.Count; i++)
				{
					if (SelectedObjects[i].ZIndex < minZIndex)
					{
						minZIndex = SelectedObjects[i].ZIndex;
						selectedIndex = i;
						// The array index is read before removal, while the object is still in the
						// array.
						index = m_oGraphicsArray.IndexOf(SelectedObjects[i]);
					}
				}

				IGraphicObject objeto = SelectedObjects[selectedIndex];
				// The group receives clones; the originals are removed from the drawing and the
				// history.
				IGraphicObject abstractObjeto = objeto.Clone() as IGraphicObject;
				abstractObjeto.CleanContainer();
				abstractObjeto.LoadContainer();
				graphicObjects.Add(abstractObjeto);

                RemoveObjectFromArray(objeto, index);

				SelectedObjects.RemoveAt(selectedIndex);
			}

			oGrouping.AddChildren(graphicObjects);

			((GDocument)Document).RemoveChildName(oGrouping);
			((GDocument)Document).UpdateGrouping(oGrouping);

			ClearSelection();
			oGrouping.UpdateLocationAndHelpers();
			InsertObject(oGrouping, new System.Windows.Point(oGrouping.Location._Left, oGrouping.Location._Top), false);

			if (insertionObject != null)
			{
				// The insertion object's index is read again because removing the grouped children
				// has shifted the canvas.
				canvasZIndex = topCanvas.Children.IndexOf(insertionObject.Component);
				topCanvas.Children.Insert(canvasZIndex, oGrouping.Component);
				_document.reorderObject(oGrouping, canvasZIndex);
			}
			else
			{
				topCanvas.Children.Add(oGrouping.Component);
			}

			RegisterObjectPreviewMouseWheelEvent(oGrouping);
			_document.UpdateObjectsMap();

			UpdateComboBoxItems();
            SetSelectedObject(oGrouping);

            // The compound step closes after insertion and selection so one undo reverts the whole
            // grouping.
            m_oUndoRedoHistory.EndCompoundDo();

            oGrouping.SetNotificationChange();

			oGrouping.Location.Top.RegisterCanChanging(Location_CanChanging);
			oGrouping.Location.Left.RegisterCanChanging(Location_CanChanging);
            oGrouping.Size.Width.RegisterCanChanging(Size_CanChanging);
			oGrouping.Size.Height.RegisterCanChanging(Size_CanChanging);

			oGrouping.RegisterIsLockedChanged(GGrouping_IsLockedChanged);
			oGrouping.RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
			oGrouping.Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
			oGrouping.Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
		}

		public bool CanExecuteRibbons()
		{
			// Multi-object ribbon commands need at least two selected objects.
			if (m_oSelectedObjects.Count > 1)
			{
				return true;
			}
			return false;
		}

		public bool CanExecuteZIndex()
		{
			if (m_oSelectedObjects.Count > 0)
			{
				return true;
			}
			return false;
		}
		
		private List<IGraphicObject> GetObjectsToAlignResizeOrSpacing()
		{
			List<IGraphicObject> oListaSelect = new List<IGraphicObject>();

			foreach (IGraphicObject oElemento in m_oSelectedObjects)
			{
				oListaSelect.Add(oElemento);
			}
			return oListaSelect;
		}
	}
}
