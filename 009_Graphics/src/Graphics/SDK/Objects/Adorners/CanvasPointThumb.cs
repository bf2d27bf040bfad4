/*
 * Shows one draggable marker per point of the canvas object found in the data context's Tag, and
 * hides itself if the Tag is not an object with points. Each marker thumb goes into this control's
 * parent Grid, and its marker shape goes into the "MarkersGrid" found through the grandparent.
 * After loading, the control listens for changes to the points collection and rebuilds every
 * marker. It also updates idle markers when the object's location or size changes, rescales them
 * on zoom changes and restyles them when the chrome's style changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using App.Canvas;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;

namespace Graphics.SDK.Objects.Adorners
{
    /// <summary>
    /// Shows draggable markers for the points of an object on the canvas
    /// </summary>
    internal class CanvasPointThumb : Thumb
    {
        /// <summary>
        /// Stored as object and cast on each use; every handler below assumes it holds an
        /// AbstractGObjectWithPoints.
        /// </summary>
        private object m_gObj;
        private List<DragResizeThumb> m_markers = new List<DragResizeThumb>();
        /// <summary>
        /// Stops a second Loaded event from building a second set of markers on top of the first.
        /// </summary>
        private bool m_initialized = false;

        public static readonly DependencyProperty CanvasZoomLevelProperty =
            DependencyProperty.Register(
                    "CanvasZoomLevel",
                    typeof(double),
                    typeof(CanvasPointThumb),
                    new FrameworkPropertyMetadata(
                        1.0,
                        OnCanvasZoomLevelChanged));
        /// <summary>
        /// Gets and sets canvas zoom level.
        /// </summary>
        public double CanvasZoomLevel
        {
            get { return (double)GetValue(CanvasZoomLevelProperty); }
            set { SetValue(CanvasZoomLevelProperty, value); }
        } 

        /// <summary>
        /// Initializes instance of class
        /// </summary>
        public CanvasPointThumb()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a ContentControl or this cast throws; a Tag of any other
            // type leaves m_gObj null.
            m_gObj = ((ContentControl)this.DataContext).Tag as AbstractGObjectWithPoints;
            if (m_gObj == null)
            {
                this.Visibility = Visibility.Hidden;
                e.Handled = true;
                return;
            }

            (m_gObj as AbstractGObjectWithPoints).Points.CollectionChanged += Points_CollectionChanged;
            (m_gObj as AbstractGObject).Location.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnTargetPropertyChanged));
            (m_gObj as AbstractGObject).Size.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnTargetPropertyChanged));

            // The TemplatedParent must be a ResizeRotateChrome, or this cast throws.
            var resizeRotateChrome = (ResizeRotateChrome)TemplatedParent;
            resizeRotateChrome.RegisterOnStyleChangeEvent(OnMarkerStyleChanged);

            if (!m_initialized)
                UpdateMarkers();
            m_initialized = true;
        }

        private void Points_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RecreateMarkers();
        }

        private void RecreateMarkers()
        {
            // Each thumb and its marker shape live in two different grids, so both must be
            // removed, or stale markers stay on screen beside the rebuilt ones.
            foreach (var marker in m_markers)
            {
                (this.VisualParent as Grid).Children.Remove(marker);
                ((Grid)(((Grid)this.VisualParent).Parent as Grid).FindName("MarkersGrid")).Children.Remove(marker.Marker);
            }

            UpdateMarkers();
        }

        private void UpdateMarkers()
        {
            if ((m_gObj as AbstractGObjectWithPoints).Points == null)
                return;

            // Counts points in collection order, so each marker is built with its point's index.
            int id = 0;
            m_markers.Clear();

            foreach (var point in (m_gObj as AbstractGObjectWithPoints).Points)
            {
                var location = (m_gObj as AbstractGObject).Location;

                var imageBox = new System.Windows.Shapes.Rectangle()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    IsHitTestVisible = false
                };

                var imageTg = new TransformGroup();
                // The offset is divided by the zoom because the ScaleTransform that follows
                // multiplies it back. For example, a point at X=110 with Left=100 at zoom 2 is
                // translated by 5, then scaled to an offset of 10.
                imageTg.Children.Add(new TranslateTransform((point._X - location._Left) / CanvasZoomLevel, (point._Y - location._Top) / CanvasZoomLevel));
                imageTg.Children.Add(new ScaleTransform(CanvasZoomLevel, CanvasZoomLevel));
                imageBox.RenderTransform = imageTg;
                imageBox.RenderTransformOrigin = new Point(0.5, 0.5);
                imageBox.Style = Application.Current.TryFindResource("NormalMarker") as Style;

                DragResizeThumb marker = new DragResizeThumb(id, imageBox)
                {
                    Width = 8,
                    Height = 8,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    DragTransform = new TranslateTransform(point._X, point._Y)
                };

                var tg = new TransformGroup();
                // Same zoom handling as the marker shape, with the thumb also shifted 2 units up
                // and left of the point before scaling.
                tg.Children.Add(new TranslateTransform((point._X - location._Left - 2.0) / CanvasZoomLevel, (point._Y - location._Top - 2.0) / CanvasZoomLevel));
                tg.Children.Add(new ScaleTransform(CanvasZoomLevel, CanvasZoomLevel));
                marker.RenderTransform = tg;
                marker.RenderTransformOrigin = new Point(0.5, 0.5);
                marker.Cursor = Cursors.SizeAll;
                marker.Template = Application.Current.TryFindResource("PointThumbTemplate") as ControlTemplate;

                (this.VisualParent as Grid).Children.Add(marker);
                ((Grid)(((Grid)this.VisualParent).Parent as Grid).FindName("MarkersGrid")).Children.Add(marker.Marker);
                // The list is the only record of the created thumbs; RecreateMarkers and every
                // handler below walk it.
                m_markers.Add(marker);
                id++;
            }
        }

        private static void OnCanvasZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CanvasPointThumb;
            // Unboxing happens before the null check, so the zoom value is always read even when d
            // is not a CanvasPointThumb.
            double zoom = (double)e.NewValue;
            if (control == null)
                return;

            foreach (var marker in control.m_markers)
            {
                // A marker being dragged is left alone so the zoom change does not move it under
                // the pointer.
                if (marker.IsDragging)
                    continue;
                marker.SetScale(zoom);
            }
        }

        protected void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var marker in m_markers)
            {
                if (marker.IsDragging)
                    continue;

                // Only Location and Size notifications refresh markers; other senders are ignored.
                if (sender is GLocation || sender is GSize)
                {
                    // Indexes below zero or past the current point count are skipped, so a
                    // shrunken collection cannot cause an out-of-range read.
                    if (marker.PointIndex < 0)
                        continue;

                    var points = (m_gObj as AbstractGObjectWithPoints).Points;
                    if (marker.PointIndex < points.Count)
                        marker.UpdateDraggedPoint(points[marker.PointIndex]);
                }
            }
        }

        private void OnMarkerStyleChanged(int markerStyle)
        {
            foreach (var marker in m_markers)
            {
                // The style value from the chrome is passed to every marker unchanged, including
                // one being dragged.
                marker.MarkerStyle = markerStyle;
            }
        }

    }
}
