/*
 * Handles part of the graphic view's editing interaction: it limits drag offsets by the scroll
 * offset, sizes the rubber-band selection rectangle, pulls objects back onto the canvas after a
 * resize, and maintains the selection. Selection state is kept in m_oSelectedObjects and the
 * shared m_oCommonProperties, which UpdateGViewSelectedItems rebuilds whenever more than one
 * object is selected. ClearSelection and RemoveObjectFromSelection report the outcome through
 * selectionHandler, showing document or user-object properties when nothing is left selected.
 */
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Kernel;
using Memento;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Linq;
using System.ComponentModel;
using static Graphics.Objects.AbstractGObject;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Limits each drag offset so it never goes past the scroll offset in its own direction. At
        /// the left or top edge, it replaces a zero result with a minimum step so objects keep
        /// moving.
        /// </summary>
        private void updateOffsetMovingObjects(ref double offsetX, ref double offsetY, double scrollOffSetX, double scrollOffSetY, ViewEdge edge)
        {
            int delta;
            // For a negative offset the larger value wins: offsetX -10 with scrollOffSetX -4 gives
            // -4. For a positive offset the smaller wins: 5 with 0 gives 0.
            if (offsetX < 0)
            {
                offsetX = Math.Max(offsetX, scrollOffSetX);
            }
            else
            {
                offsetX = Math.Min(offsetX, scrollOffSetX);
            }
            if (offsetY < 0)//move backwards
            {
                offsetY = Math.Max(offsetY, scrollOffSetY);
            }
            else//move forward
            {
                offsetY = Math.Min(offsetY, scrollOffSetY);
            }
            // The minimum step is one grid cell when the grid is shown, so snapped objects stay on
            // the grid; otherwise it is one unit.
            if (ProjectSettingsHandler.ShowGrid)
            {
                delta = Document.GridSize;
            }
            else
            {
                delta = 1;
            }
            if (edge == ViewEdge.Left)
            {
                // When the limit has cut the offset to zero at this edge, the sign of the previous
                // offset picks the direction. With the grid size 10 and a positive m_dLastOffsetX,
                // offsetX becomes 10.
                if (offsetX == 0)
                {
                    offsetX = m_dLastOffsetX > 0 ? delta : -delta;
                }
            }
            if (edge == ViewEdge.Top)
            {
                if (offsetY == 0)
                {
                    offsetY = m_dLastOffsetY > 0 ? delta : -delta;
                }
            }
        }

        /// <summary>
        /// Stretches the selection rectangle from startmovepoint to the cursor. When dragging left
        /// or up, the rectangle's left or top edge is also moved to the cursor, so its width and
        /// height stay positive.
        /// </summary>
        private void SelectingObjects(Point currentPoint)
        {
            if (currentPoint.X > startmovepoint.X)
            {
                m_oRectangleSelection.Width = Math.Abs(currentPoint.X - startmovepoint.X);
            }
            if (currentPoint.X < startmovepoint.X)
            {
                m_oRectangleSelection.Width = Math.Abs(currentPoint.X - startmovepoint.X);
                Canvas.SetLeft(m_oRectangleSelection, currentPoint.X);
            }
            if (currentPoint.Y > startmovepoint.Y)
            {

                m_oRectangleSelection.Height = Math.Abs(currentPoint.Y - startmovepoint.Y);
            }
            if (currentPoint.Y < startmovepoint.Y)
            {
                m_oRectangleSelection.Height = Math.Abs(currentPoint.Y - startmovepoint.Y);
                Canvas.SetTop(m_oRectangleSelection, currentPoint.Y);
            }
            // Scrolls the view as needed so the rectangle can keep growing past the visible area.
            UpdateScrollViewerOffset();
        }

        /// <summary>
        /// Moves each AbstractGObject that sits too far off the resized canvas back to the centre
        /// of that axis, then lays out the panel again.
        /// </summary>
        private void GView_WindowResize()
        {
            foreach (IGraphicObject oIGraphicObject in _document.Items)
            {
                if (oIGraphicObject is AbstractGObject)
                {
                    // This flag is set around the location edits and is cleared once they are
                    // done.
                    oIGraphicObject.Location.InUndoRedo = true;
                    // An object counts as out of range when its far edge passes twice the canvas
                    // size, or its near edge is more than one canvas size below zero. The new
                    // position -((h - H) / 2) centres it: with H = 400 and h = 100, Top becomes
                    // 150.
                    if (oIGraphicObject.Location._Top + oIGraphicObject.Size._Height > 2 * topCanvas.Height)
                    {
                        oIGraphicObject.Location._Top = -((oIGraphicObject.Size._Height - topCanvas.Height) / 2);
                    }
                    if (oIGraphicObject.Location._Top < -1 * topCanvas.Height)
                    {
                        oIGraphicObject.Location._Top = -((oIGraphicObject.Size._Height - topCanvas.Height) / 2);
                    }
                    if (oIGraphicObject.Location._Left + oIGraphicObject.Size._Width > 2 * topCanvas.Width)
                    {
                        oIGraphicObject.Location._Left = -((oIGraphicObject.Size._Width - topCanvas.Width) / 2);
                    }
                    if (oIGraphicObject.Location._Left < -1 * topCanvas.Width)
                    {
                        oIGraphicObject.Location._Left = -((oIGraphicObject.Size._Width - topCanvas.Width) / 2);
                    }
                    oIGraphicObject.Location.InUndoRedo = false;
                }
            }
            AdjustPanel();
        }
        /// <summary>
        /// Empties the selection and the shared properties and hides the markers. It then shows
        /// document or user-object properties. Any exception is caught and discarded.
        /// </summary>
        public void ClearSelection()
        {
            try
            {
                if (m_oSelectedObjects != null)
                {
                    m_oSelectedObjects.Clear();
                }
                if (m_oCommonProperties != null)
                {
                    m_oCommonProperties.Clear();
                }
                HideMarkers();
                if (selectionHandler != null && _document != null)
                {
                    selectionHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
                }

            }
            catch { }

        }

        /// <summary>
        /// Returns the live list itself rather than a copy, so callers share it with the view.
        /// </summary>
        public List<IGraphicObject> SelectedObjects { get { return m_oSelectedObjects; } }

        /// <summary>
        /// Gives false when the list is null.
        /// </summary>
        public bool HasMultipleObjectsSelected => m_oSelectedObjects != null ? m_oSelectedObjects.Count > 1 : false;


        /// <summary>
        /// Rebuilds the shared properties from every selected object, but only when more than one
        /// is selected. Otherwise m_oCommonProperties is left unchanged.
        /// </summary>
        public void UpdateGViewSelectedItems()
        {
            if (m_oSelectedObjects.Count > 1)
            {
                m_oCommonProperties.Clear();
                for (int i = 0; i < m_oSelectedObjects.Count; i++)
                {
                    IGraphicObject oGraphicObject = m_oSelectedObjects[i];
                    // ClearHelpers runs just before the last object is added, so it sees all but
                    // the last item.
                    if (i == m_oSelectedObjects.Count - 1)
                    {
                        m_oCommonProperties.ClearHelpers();
                    }
                    m_oCommonProperties.SelectedItems.Add(oGraphicObject);
                }
                // Registers the begin, end and temp-memento callbacks. Setting ForceUpdate then
                // makes the property display refresh for this set.
                m_oCommonProperties.RegisterBeginPropertiesChanged(GViewSelectedItems_BeginPropertiesChangedEvent);
                m_oCommonProperties.RegisterEndPropertiesChanged(GViewSelectedItems_EndPropertiesChangedEvent);
                m_oCommonProperties.RegisterCanCleanTempMemento(GViewSelectedItems_CanCleanTempMemento);
                m_oCommonProperties.ForceUpdate = true;
                selectionHandler(m_oCommonProperties, null);
            }
        }

        /// <summary>
        /// Removes one object and updates its selected state. It recolours the marker of the
        /// remaining top object and tells the script view and the property display what is now
        /// selected.
        /// </summary>
        private void RemoveObjectFromSelection(IGraphicObject oGraphicObject)
        {
            m_oSelectedObjects.Remove(oGraphicObject);
            UpdateGViewSelectedItems();
            oGraphicObject.Component.SetValue(Selector.IsSelectedProperty, false);

            IGraphicObject oCurrentTopGraphicObject = null;
            if (m_oSelectedObjects.Count > 0)
            {
                oCurrentTopGraphicObject = m_oSelectedObjects[m_oSelectedObjects.Count - 1];
            }
            if (oCurrentTopGraphicObject != null)
            {
                // The marker of the last remaining object is black when it is selected alone and
                // blue when it is part of a group.
                if (m_oSelectedObjects.Count == 1)
                {
                    oCurrentTopGraphicObject.SetStrokeMarker(System.Windows.Media.Brushes.Black);
                }
                else
                {
                    oCurrentTopGraphicObject.SetStrokeMarker(System.Windows.Media.Brushes.Blue);
                }
            }
            // Selection-changed events from the script view are blocked while notifying here and
            // enabled again at the end.
            ScriptView.CanFireSelectionChanged = false;
            if (m_oSelectedObjects.Count >= 1)
            {
                if (selectionHandler != null)
                {
                    if (ScriptView.CanChangeSelectedLogics)
                    {
                        // A single remaining object is reported as itself; several are reported as
                        // the view.
                        if (m_oSelectedObjects.Count == 1)
                        {
                            GView_OnSelectedGraphicObject(m_oSelectedObjects[0], true);
                        }
                        else if (m_oSelectedObjects.Count > 1)
                        {
                            GView_OnSelectedGraphicObject(this, true);
                        }
                    }
                    selectionHandler(m_oCommonProperties, null);
                }

            }
            else
            {
                // Once the selection is empty, the view becomes the selected object and its
                // document or user-object properties are shown.
                if (selectionHandler != null)
                {
                    if (ScriptView.CanChangeSelectedLogics)
                    {
                        GView_OnSelectedGraphicObject(this, true);
                    }
                    selectionHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
                }
            }
            ScriptView.CanFireSelectionChanged = true;
        }
    }
}
