using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xaml;
using Graphics.Objects.Properties;
using Editors;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Printing;
using System.Runtime.CompilerServices;
using WPFHelpers;
using System.Windows.Forms;
using Graphics.Objects;
using Graphics.Mementos;
using WPFHelpers.Controls;
using Containers;

namespace Graphics
{
    /// <summary>
    /// Lógica de interacción para GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
#if false // repeat of GView.7.cs
        private void UpdatePanMarkerPosition()
        {
            VOffset = scroll.VerticalOffset;
            HOffset = scroll.HorizontalOffset;
            double yOffset;

            // With no vertical scrollbar the canvas is centred in the viewport. The gap is
            // converted to canvas units, e.g. viewport 1000, height 400, zoom 2 gives (1000 - 800)
            // / 4 = 50.
            if (scroll.ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
                yOffset = (scroll.ViewportHeight - (topCanvas.Height * ZoomControler.ZoomLevel)) / (2 * ZoomControler.ZoomLevel);
            else
                yOffset = 0;

            double xOffset;

            if (scroll.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
                xOffset = (scroll.ViewportWidth - (topCanvas.Width * ZoomControler.ZoomLevel)) / (2 * ZoomControler.ZoomLevel);
            else
                xOffset = 0;

            // Converts the drag start from viewport pixels to canvas units, then subtracts half
            // the marker width so the marker is centred on the point.
            panMarkerPosition.X = ((scroll.HorizontalOffset + startmovepoint.X) / ZoomControler.ZoomLevel) - (panMarker.Width / 2) - xOffset;
            Canvas.SetLeft(panMarker, panMarkerPosition.X); 

            panMarkerPosition.Y = ((scroll.VerticalOffset + startmovepoint.Y) / ZoomControler.ZoomLevel) - (panMarker.Height / 2) - yOffset;
            Canvas.SetTop(panMarker, panMarkerPosition.Y);
        }
#endif

        private void Pan()
        {
            // Panning only applies when the content is larger than the viewport on at least one
            // axis.
            if (scroll.ExtentHeight > scroll.ViewportHeight
                || scroll.ExtentWidth > scroll.ViewportWidth)
            {
                UpdatePanMarkerPosition();
            }
            else
                return;

            int xSign;

            // When the points are equal the sign is -1, but the difference is 0, so nothing
            // scrolls.
            if (startmovepoint.X < endmovepoint.X)
                xSign = 1;
            else
                xSign = -1;

            int ySign;

            if (startmovepoint.Y < endmovepoint.Y)
                ySign = 1;
            else
                ySign = -1;

            double xDifference = Math.Abs(startmovepoint.X - endmovepoint.X);
            double yDifference = Math.Abs(startmovepoint.Y - endmovepoint.Y);

            // Drags of 20 or less are a dead zone. Speed rises with distance, and dividing by zoom
            // keeps the step in canvas units.
            if (xDifference > 20 && xDifference < 100)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + (0.05 * xSign) / ZoomControler.ZoomLevel);
            else if (xDifference > 100 && xDifference < 200)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + (0.3 * xSign) / ZoomControler.ZoomLevel);
            else if (xDifference > 200)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + (0.8 * xSign) / ZoomControler.ZoomLevel);

            if (yDifference > 20 && yDifference < 100)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + (0.05 * ySign) / ZoomControler.ZoomLevel);
            else if (yDifference > 100 && yDifference < 200)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + (0.3 * ySign) / ZoomControler.ZoomLevel);
            else if (yDifference > 200)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + (0.8 * ySign) / ZoomControler.ZoomLevel);
        }

        private void DuplicateObjects()
        {
            // Re-entry guard: while a duplicate drag is in progress, another duplicate would nest
            // a second compound step.
            if (m_bDuplicating)
                return;

            m_oUndoRedoHistory.BeginCompoundDo();

            GraphicContainer oContainer = new GraphicContainer();

            // Cloning in ascending ZIndex keeps the copies in the same stacking order as the
            // originals.
            m_oSelectedObjects = m_oSelectedObjects.OrderBy(obj=>obj.ZIndex).ToList();

            foreach (IGraphicObject oObject in m_oSelectedObjects)
                oContainer.AddGraphicObject((IGraphicObject)oObject.Clone());

            ClearSelection();

            HideMarkers();

            paste(oContainer, false);

            this.m_oOriginalSize.Clear();
            this.m_oOriginalLocation.Clear();

            // Reads m_oSelectedObjects as it stands after paste. New GSize and GLocation objects
            // keep these records fixed while the objects are later moved or resized.
            foreach (IGraphicObject oObject in m_oSelectedObjects)
            {
                GSize oSize = new GSize();
                oSize._Height = oObject.Size._Height;
                oSize._Width = oObject.Size._Width;
                oSize.DisplayHeightTag = oObject.Size.DisplayHeightTag;
                oSize.DisplayWidthTag = oObject.Size.DisplayWidthTag;
                this.m_oOriginalSize.Add(oSize);

                GLocation oLocation = new GLocation();
                oLocation._Top = oObject.Location._Top;
                oLocation._Left = oObject.Location._Left;
                oLocation.DisplayLeftTag = oObject.Location.DisplayLeftTag;
                oLocation.DisplayTopTag = oObject.Location.DisplayTopTag;
                this.m_oOriginalLocation.Add(oLocation);
            }

            // With the left button still held, the compound step stays open so the drag that
            // follows joins the duplicate in one undo step, and m_bDuplicating blocks further
            // duplicates until it is reset.
            if (MouseButtonState.Pressed != Mouse.LeftButton)
            {
                m_oUndoRedoHistory.EndCompoundDo();
            }
            else
            {
                m_bDuplicating = true;
            }

            m_bMoving = true;
        }
    }
}
