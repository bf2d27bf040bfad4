/*
 * Gives a points-based graphic object one draggable handle and one marker rectangle per point,
 * placed over the object at the canvas zoom. On load, the thumb takes the graphic object from its
 * DataContext's Tag and builds the handles. Each handle goes into the thumb's parent Grid, and its
 * marker goes into a grid named "MarkersGrid" that is found through the parent Grid's parent. It
 * then listens for changes to the point collection, location, size and chrome style. A change to
 * the point collection removes and rebuilds every handle, while location, size and zoom changes
 * move or rescale the handles that are not being dragged.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System;

using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;

using System.Windows.Input;

namespace App.Designer.Canvas {
    class PointThumb : Thumb {		
        /// <summary>
        /// Holds the Tag as AbstractGObjectWithPoints, or null when the Tag is another type; it is
        /// set in OnLoaded.
        /// </summary>
        private object graphicObject;
        /// <summary>
        /// Keeps handles in point order, so each handle's PointIndex, counted from 0 by
        /// CreatePointThumbs, matches both its list position and its point's index.
        /// </summary>
        private List<PointEditing.PointThumb> pointThumbs;
        /// <summary>
        /// Later Loaded events still register the handlers but skip building the handles again.
        /// </summary>
        private bool isInitialized;
        public static readonly DependencyProperty CanvasZoomLevelProperty;

        public double CanvasZoomLevel {
            get { return (double) GetValue(CanvasZoomLevelProperty); }
            set { SetValue(CanvasZoomLevelProperty, value); }
        }

        public PointThumb() {
            pointThumbs = new List<PointEditing.PointThumb>();
            Loaded += OnLoaded;
		}

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // The ContentControl cast throws for any other DataContext type, while the `as` cast
            // yields null for a Tag that has no points, which hides this thumb.
            graphicObject = (((ContentControl) DataContext).Tag as AbstractGObjectWithPoints);
            if (graphicObject == null) {
                Visibility = Visibility.Hidden;
                e.Handled = true;
                return;
            }

            ((AbstractGObjectWithPoints) graphicObject).Points.CollectionChanged += OnPointsCollectionChanged;
            ((AbstractGObject) graphicObject).Location.RegisterOnPropertyChanged(OnGeometryPropertyChanged);
            ((AbstractGObject) graphicObject).Size.RegisterOnPropertyChanged(OnGeometryPropertyChanged);

			((ResizeRotateChrome) TemplatedParent).RegisterOnStyleChangeEvent(OnStyleChanged);

			if (!isInitialized) {
                CreatePointThumbs();
            }
            isInitialized = true;
        }
		
	private void OnPointsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { RebuildPointThumbs(); }
		
        /// <summary>
        /// Both the handle and its marker must leave their grids before CreatePointThumbs clears
        /// the list, or the old elements would stay on screen.
        /// </summary>
        private void RebuildPointThumbs() {
            foreach (PointEditing.PointThumb thumb in pointThumbs) {
                ((Grid) VisualParent).Children.Remove(thumb);
                ((Grid) ((Grid) ((Grid) VisualParent).Parent).FindName("MarkersGrid")).Children.Remove(thumb.Marker);
            }
			
            CreatePointThumbs();
        }

        private void CreatePointThumbs() {
			TransformGroup e;
			PointEditing.PointThumb f;
			TransformGroup g;
			
            // When Points is null, the list is neither cleared nor refilled.
            if (((AbstractGObjectWithPoints) graphicObject).Points != null) {

                pointThumbs.Clear();
                int c = 0;

                foreach (var h in ((AbstractGObjectWithPoints) graphicObject).Points) {                    

                    var i = new Rectangle();
                    i.Style = Application.Current.TryFindResource("NormalMarker") as Style;
                    i.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    i.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    i.IsHitTestVisible = false;

                    e = new TransformGroup();
                    // The offset from Location is divided by the zoom and the ScaleTransform
                    // multiplies it back. For example, a point at (50,30) with Location (10,10) at
                    // zoom 2 translates by (20,10), which the scale turns into (40,20).
                    e.Children.Add(new TranslateTransform((h._X - ((AbstractGObject) graphicObject).Location._Left) / CanvasZoomLevel,
                                                          (h._Y - ((AbstractGObject) graphicObject).Location._Top) / CanvasZoomLevel));
                    e.Children.Add(new ScaleTransform(CanvasZoomLevel, CanvasZoomLevel));
                    i.RenderTransform = e;
                    i.RenderTransformOrigin = new Point(0.5, 0.5);

                    f = new PointEditing.PointThumb(c, i);
                    f.Width = f.Height = 8;
                    f.Cursor = Cursors.SizeAll;
                    f.Template = Application.Current.TryFindResource("PointThumbTemplate") as ControlTemplate;
                    f.RenderTransformOrigin = new Point(0.5, 0.5);
                    // Holds the point's absolute coordinates, not adjusted for zoom.
                    f.ParentView = new TranslateTransform(h._X, h._Y);

                    g = new TransformGroup();
                    // Uses the same placement as the marker, shifted 2 units further up and left.
                    g.Children.Add(new TranslateTransform((h._X - ((AbstractGObject) graphicObject).Location._Left - 2) / CanvasZoomLevel,
                                                          (h._Y - ((AbstractGObject) graphicObject).Location._Top - 2) / CanvasZoomLevel));
                    g.Children.Add(new ScaleTransform(CanvasZoomLevel, CanvasZoomLevel));
                    f.RenderTransform = g;

                    f.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    f.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                    ((Grid) VisualParent).Children.Add(f);

                    ((Grid) ((Grid) ((Grid) VisualParent).Parent).FindName("MarkersGrid")).Children.Add(f.Marker);

					pointThumbs.Add(f);

                    c++;
                }

            }
        }

        /// <summary>
        /// Handles that are being dragged keep their scale so that the active drag is not
        /// disturbed.
        /// </summary>
        private static void OnCanvasZoomLevelChanged(object d, DependencyPropertyChangedEventArgs e) {
            PointThumb g = (d as PointThumb);
            if (g == null) { return; }

            double i = (double) e.NewValue;

            foreach (PointEditing.PointThumb f in g.pointThumbs) {
                if (f.IsDragging) { continue; }
                f.SetScale(i);
            }
        }
		
		/// <summary>
		/// Only changes coming from GLocation or GSize move handles, and handles whose index lies
		/// outside the current point list are skipped.
		/// </summary>
		protected void OnGeometryPropertyChanged(object sender, PropertyChangedEventArgs e) {			
           foreach (PointEditing.PointThumb f in pointThumbs) {
				if (f.IsDragging) { continue; }
				
				if (sender is GLocation || sender is GSize) {
					if (f.PointIndex < 0) { continue; }
					if (f.PointIndex >= ((AbstractGObjectWithPoints) graphicObject).Points.Count) { continue; }

					f.SetPosition(((AbstractGObjectWithPoints) graphicObject).Points[f.PointIndex]);
				}             
			}
        }

        /// <summary>
        /// Passes the chrome's style number to each handle, which applies it to its marker.
        /// </summary>
        private void OnStyleChanged(int style) {
            foreach (PointEditing.PointThumb c in pointThumbs) {
                c.MarkerStyle = style;
            }
        }

        /// <summary>
        /// The zoom defaults to 1, and each change runs OnCanvasZoomLevelChanged.
        /// </summary>
        static PointThumb() {
            CanvasZoomLevelProperty = DependencyProperty.Register("CanvasZoomLevel", typeof(double), typeof(PointThumb), new FrameworkPropertyMetadata((double) (1), new PropertyChangedCallback(OnCanvasZoomLevelChanged)));
        }
    }
}
