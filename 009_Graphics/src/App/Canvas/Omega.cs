/*
 * Two WPF thumb classes for a canvas. DragResizeThumb's Dispose tears the thumb down once. It
 * unhooks its handlers on the UI thread, disposes its owned containers, position entries, child
 * thumbs and timer, and then drops its other references. DraggableThumb moves the ContentControl
 * held in its DataContext. A drag start caches that item and its rotation, and each delta shifts
 * the item's Canvas.Left and Canvas.Top by the pointer change mapped through that rotation.
 */
using System;
using Graphics.Objects.Thumbs;


namespace App.Canvas
{
    internal partial class DragResizeThumb : ControlThumb, IDisposable
    {
        private void AdjustParentPanel()
        {
            view.AdjustPanel();
        }

        private void DetachHandlers()
        {
            Loaded -= OnThumbLoaded;
            DragStarted -= OnDragStarted;
            DragDelta -= OnThumbDragDelta;
            DragCompleted -= OnThumbDragCompleted;
        }

        public void Dispose(bool disposing)
        {
            // Once IsDisposed is set, later calls return at once, so nothing is disposed twice.
            if (IsDisposed)
                return;

            if (disposing)
            {
                // Handlers are removed through Dispatcher.Invoke so that they are unsubscribed on
                // the thread that owns the thumb. Any exception is dropped, so the rest of the
                // cleanup still runs.
                try { Dispatcher.Invoke(new Action(DetachHandlers)); } catch (Exception e) { }

                Label = null;
                StatusBar = null;
                HostControl = null;
                TargetObject = null;

                canvas = null;

                DynamicHost = null;
                CenterThumbRef = null;

                HeaderPropertyContainer?.Dispose();
                HeaderPropertyContainer = null;

                FooterPropertyContainer?.Dispose();
                FooterPropertyContainer = null;

                OriginalSize?.Dispose();
                OriginalSize = null;

                BodyPropertyContainer?.Dispose();
                BodyPropertyContainer = null;

                if (Positions != null)
                {
                    // Each entry is disposed from the front and removed until the list is empty.
                    // ChildThumbs below uses the same pattern, so each child thumb is disposed in
                    // turn.
                    while (Positions.Count > 0)
                    {
                        Positions[0].Dispose();
                        Positions[0] = null;
                        Positions.RemoveAt(0);
                    }

                    Positions.Clear();
                    Positions = null;
                }

                Badge = null;
                DragTransform = null;
                Border = null;
                MoveTransform = null;

                if (ChildThumbs != null)
                {
                    while (ChildThumbs.Count > 0)
                    {
                        ChildThumbs[0].Dispose();
                        ChildThumbs[0] = null;
                        ChildThumbs.RemoveAt(0);
                    }

                    ChildThumbs.Clear();
                    ChildThumbs = null;
                }

                RefreshTimer?.Dispose();
                RefreshTimer = null;

                Content = null;
                Overlay = null;
                view = null;
            }

            // This is set whether or not disposing is true, so the guard at the top also covers
            // calls made with false.
            IsDisposed = true;
        }
    }
}

namespace App.DragThumbs
{
    internal class DraggableThumb : System.Windows.Controls.Primitives.Thumb
    {
        private object oldContent;
        private object dragItem;

        public DraggableThumb()
        {
            DragStarted += Thumb_DragStarted;
            DragDelta += Thumb_DragDelta;
            Loaded += Thumb_Loaded;
        }
        void Thumb_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // If the DataContext is not a ContentControl, dragItem stays null and every delta of
            // that drag does nothing.
            dragItem = DataContext as System.Windows.Controls.ContentControl;
            if (dragItem != null)
            {
                // Only a RotateTransform is kept here. Any other RenderTransform leaves oldContent
                // null, and deltas are then applied unrotated.
                oldContent = ((System.Windows.UIElement)dragItem).RenderTransform as System.Windows.Media.RotateTransform;
            }
        }
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (dragItem == null)
            {
                return;
            }

            System.Windows.Point translation = new System.Windows.Point(e.HorizontalChange, e.VerticalChange);

            double x;
            double y;

            if (oldContent != null)
            {
                // The pointer change is mapped through the item's rotation. With a 90° rotation
                // about the origin, a change of (10, 0) becomes (0, 10).
                translation = ((System.Windows.Media.GeneralTransform)oldContent).Transform(translation);
            }

            // The new position is the current attached Left or Top plus the mapped change, so
            // movement accumulates across successive deltas.
            x = System.Windows.Controls.Canvas.GetLeft((System.Windows.UIElement)dragItem) + translation.X;
            y = System.Windows.Controls.Canvas.GetTop((System.Windows.UIElement)dragItem) + translation.Y;

            System.Windows.Controls.Canvas.SetLeft((System.Windows.UIElement)dragItem, x);
            System.Windows.Controls.Canvas.SetTop((System.Windows.UIElement)dragItem, y);
        }
    }
}
