/*
 * Scrolls the view during a pan drag, and turns the current selection into a copy that is ready to
 * be moved. Pan compares startmovepoint with endmovepoint and nudges the scroll viewer by a step
 * that grows with their distance and shrinks as zoom rises. DuplicateObjects clones the selection
 * inside one compound undo step and pastes the clones. It then records their sizes and locations
 * in m_oOriginalSize and m_oOriginalLocation and sets m_bDuplicating and m_bMoving, so a second
 * call returns at once while m_bDuplicating stays set.
 */
using Editors;
using Graphics.Commands;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Events;
using Graphics.Objects.Properties;
using Graphics.Objects.Utils;
using App.Containers;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Helpers;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        private void Pan()
        {
            // Panning is skipped only when the content fits the viewport on both axes.
            if (scroll.ExtentHeight <= scroll.ViewportHeight && scroll.ExtentWidth <= scroll.ViewportWidth)
                return;

            UpdatePanMarkerPosition();

            int dx = startmovepoint.X < endmovepoint.X ? 1 : -1;
            int dy = startmovepoint.Y < endmovepoint.Y ? 1 : -1;
            double a, b;
            a = Math.Abs(startmovepoint.X - endmovepoint.X);
            b = Math.Abs(startmovepoint.Y - endmovepoint.Y);

            // Each axis picks its step from its own distance, divided by zoom; for example a=150
            // at zoom 2 scrolls 0.3/2 = 0.15 per call, and a distance of exactly 100 or 200
            // matches no tier.
            if (a > 20 && a < 100) scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 0.05 * dx / ZoomControler.ZoomLevel);
            else if (a > 100 && a < 200) scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 0.3 * dx / ZoomControler.ZoomLevel);
            else if (a > 200) scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 0.8 * dx / ZoomControler.ZoomLevel);

            if (b > 20 && b < 100) scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 0.05 * dy / ZoomControler.ZoomLevel);
            else if (b > 100 && b < 200) scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 0.3 * dy / ZoomControler.ZoomLevel);
            else if (b > 200) scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 0.8 * dy / ZoomControler.ZoomLevel);
        }

        #region Duplicate

        private void DuplicateObjects()
        {
            if (m_bDuplicating)
                return;

            this.m_oUndoRedoHistory.BeginCompoundDo();

            GraphicContainer oParameters = new GraphicContainer();

            // Cloning in ZIndex order keeps the copies stacked in the same order as the originals.
            this.m_oSelectedObjects = this.m_oSelectedObjects.OrderBy(obj => obj.ZIndex).ToList();
            foreach (IGraphicObject item in this.m_oSelectedObjects)
            {
                oParameters.AddGraphicObject((IGraphicObject)((ICloneable)item).Clone());
            }

            ClearSelection();

            HideMarkers();

            paste(oParameters, false);

            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();
            // The snapshot copies values into new GSize and GLocation objects, so later edits to
            // the objects do not change it.
            foreach (IGraphicObject item in this.m_oSelectedObjects)
            {
                GSize gSize = new GSize();
                gSize._Height = item.Size._Height;
                gSize._Width = item.Size._Width;
                gSize.DisplayHeightTag = item.Size.DisplayHeightTag;
                gSize.DisplayWidthTag = item.Size.DisplayWidthTag;

                GLocation gLocation = new GLocation();
                gLocation._Top = item.Location._Top;
                gLocation._Left = item.Location._Left;
                gLocation.DisplayLeftTag = item.Location.DisplayLeftTag;
                gLocation.DisplayTopTag = item.Location.DisplayTopTag;

                m_oOriginalSize.Add(gSize);
                m_oOriginalLocation.Add(gLocation);
            }

            // The compound undo step closes here only when the mouse button is already released;
            // otherwise it stays open.
            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Released)
            {
                m_oUndoRedoHistory.EndCompoundDo();
            }

            m_bDuplicating = true;
            m_bMoving = true;
        }
        #endregion
    }
}
