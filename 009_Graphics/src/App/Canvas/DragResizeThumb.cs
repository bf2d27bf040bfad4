/*
 * Implements a WPF Thumb that stands for one point of a graphic object on the canvas. On load it
 * takes the object from its DataContext's Tag and snapshots that object's location. If PointIndex
 * is in range, it also subscribes to changes of that point. Its context menu offers point removal.
 * The click handler refuses for lines or objects with two or fewer points. Otherwise it snapshots
 * location and size, records undo data inside a compound operation on the view, removes the point
 * and then recomputes the object's offset, location and size.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace App.Canvas
{
    internal partial class DragResizeThumb : ControlThumb, IDisposable
    {
        private double Angle;
		/// <summary>
		/// Index into the target's Points list. The parameterless constructor leaves it at 0. A
		/// negative or out-of-range value skips the change subscription on load and the undo
		/// capture, and it is set to -1 once its point is removed.
		/// </summary>
		public int PointIndex;
		private object Label;
		private object StatusBar;
		private object HostControl;
		private object TargetObject;
		private object canvas;
		private object DynamicHost;
		private object CenterThumbRef;
		/// <summary>
		/// Clone of the target's Location, retaken on every load after the previous clone is
		/// disposed.
		/// </summary>
		private GLocation HeaderPropertyContainer;
		private System.Windows.Point ResizeScale;
		private object AttachedData;
		private object Location;
		private object SavedSize;
		private GPosition BodyPropertyContainer;
		/// <summary>
		/// Location clone taken just before a point removal; CaptureUndoState clones it again into
		/// the undo values.
		/// </summary>
		private GLocation FooterPropertyContainer;
		private GSize OriginalSize;
		private System.Collections.Generic.List<GPosition> Positions;
		private object Badge;
		private double StartTop;
		private double StartLeft;
		private double StartHeightPoint;
		private double StartWidthPoint;
		private double HeightDelta;
		private double WidthDelta;
		private double LeftOffset;
		private double TopOffset;
		public object DragTransform;
		/// <summary>
		/// CaptureUndoState casts this to TranslateTransform, so it must hold one whenever a
		/// removal runs.
		/// </summary>
		private object Border;
		private object MoveTransform;
		private bool IsConstrainedDrag;
		private System.Collections.Generic.List<DragResizeThumb> ChildThumbs;
		private System.Threading.Timer RefreshTimer;
		protected object Content;
		private bool HasScrollDelta;
		private object Overlay;
		private GView view;
		private bool IsDisposed;
		/// <summary>
		/// Casts the stored target; returns null before the first Loaded event has set it.
		/// </summary>
		public AbstractGObject GetGraphicObject()
        {
            return (AbstractGObject)TargetObject;
        }
        /// <summary>
        /// Null unless the thumb was built with the marker constructor.
        /// </summary>
        public Rectangle Marker
        {
            get
            {
                return (Rectangle)Badge;
            }
        }
        /// <summary>
        /// Every constructor chains here, so each thumb gets empty lists, the three drag handlers
        /// and the remove-point menu.
        /// </summary>
        public DragResizeThumb()
        {
            Positions = new List<GPosition>();
            ChildThumbs = new List<DragResizeThumb>();
            Loaded += new RoutedEventHandler(OnThumbLoaded);
            DragStarted += new DragStartedEventHandler(OnDragStarted);
            DragDelta += new DragDeltaEventHandler(OnThumbDragDelta);
            DragCompleted += new DragCompletedEventHandler(OnThumbDragCompleted);
            BuildContextMenu();
        }

        public DragResizeThumb(int index) : this()
        {
            PointIndex = index;
        }

        public DragResizeThumb(int index, Rectangle marker) : this(index)
        {
            Badge = marker;
        }
        /// <summary>
        /// Loaded can fire again when the thumb re-enters the visual tree, which is why an earlier
        /// location clone is disposed before a new one is taken.
        /// </summary>
        private void OnThumbLoaded(object sender, RoutedEventArgs e)
        {

            TargetObject = ((ContentControl)DataContext).Tag as AbstractGObject;
            // Walks up three Grid levels, finds the grid named MarkersGrid and takes its first
            // child; the result is null if that child is not a CenterThumb.
            CenterThumbRef = ((Grid)((Grid)((Grid)VisualParent).Parent).FindName("MarkersGrid"))!.Children[0] as CenterThumb;

            if (HeaderPropertyContainer != null)
            {
                HeaderPropertyContainer.Dispose();
                HeaderPropertyContainer = null;
            }

            HeaderPropertyContainer = ((AbstractGObject)TargetObject).Location.Clone() as GLocation;

            // Both bounds are checked before indexing, so a thumb with index -1 never casts the
            // target to a point-bearing type here.
            if (PointIndex > -1)
            {
                if (PointIndex < ((AbstractGObjectWithPoints)TargetObject).Points.Count)
                {
                    ((AbstractGObjectWithPoints)TargetObject).Points[PointIndex].RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnPointPropertyChanged));
                }
            }
        }
        private void BuildContextMenu()
        {
            ContextMenu = new ContextMenu();
            AddMenuItem(StringTable.GView_ContextMenuItem_RemovePoint);
        }

        private MenuItem AddMenuItem(string header)
        {
            MenuItem item = new MenuItem();
            // The control Name is the header with its spaces stripped.
            item.Name = header.Replace(" ", "");
            item.Header = header;
            item.Click += new RoutedEventHandler(OnMenuItemClick);
            ContextMenu.Items.Add(item);
            return item;
        }
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Dispatches on the localized header text, so the comparison matches whatever text the
            // StringTable entry holds.
            if (((MenuItem)sender).Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_RemovePoint) == 0)
            {
                // Removal must leave at least two points; for example a polyline with three points
                // drops to two, but one with two points only logs an error.
                if (TargetObject is GLine || GetPointCount() <= 2)
                {
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(StringTable.Graphics_Line_CantRemovePoint, ((AbstractGObject)TargetObject).ParentDocument.FullNameDocument, ((AbstractGObject)TargetObject).GetEditorReference()));
                    return;
                }
                HostControl = DataContext as ContentControl;

                if (FooterPropertyContainer != null)
                {
                    FooterPropertyContainer.Dispose();
                    FooterPropertyContainer = null;
                }

                FooterPropertyContainer = ((AbstractGObject)TargetObject).Location.Clone() as GLocation;

                if (OriginalSize != null)
                {
                    OriginalSize.Dispose();
                    OriginalSize = null;
                }

                OriginalSize = ((AbstractGObject)TargetObject).Size.Clone() as GSize;

                CacheBounds();
                CaptureTransformState();

                ((AbstractGObject)TargetObject).Location.Top.InUndoRedo = true;
                ((AbstractGObject)TargetObject).Location.Left.InUndoRedo = true;
                ((AbstractGObject)TargetObject).Size.Width.InUndoRedo = true;
                ((AbstractGObject)TargetObject).Size.Height.InUndoRedo = true;

                ((GView)((FrameworkElement)HostControl).DataContext).BeginCompoundDo();

                // Must run before RemovePoint, because it reads the point at PointIndex, which the
                // removal takes away.
                CaptureUndoState();
                ((AbstractGObjectWithPoints)TargetObject).RemovePoint(PointIndex, this);
                SnapshotPositions();
                // With the index at -1, a later CaptureUndoState on this thumb returns without
                // recording anything.
                PointIndex = -1;
                CreateUndoEntries();

                ((GView)((FrameworkElement)HostControl).DataContext).EndCompoundDo();

                // Runs after EndCompoundDo, so the offset, location and size updates that follow
                // come after the recorded undo operation has been closed.
                ApplyResizeAdjust();
                ((AbstractGObjectWithActionRotatable)TargetObject).UpdateTranslateOffset();
                ((AbstractGObjectWithPoints)TargetObject).UpdateLocationAndSize(LeftOffset, TopOffset, true);

                ((AbstractGObject)TargetObject).Location.Top.InUndoRedo = false;
                ((AbstractGObject)TargetObject).Location.Left.InUndoRedo = false;
                ((AbstractGObject)TargetObject).Size.Width.InUndoRedo = false;
                ((AbstractGObject)TargetObject).Size.Height.InUndoRedo = false;
            }
        }

        /// <summary>
        /// Packs the point's coordinates, its index, the saved location and the current translate
        /// transform, and hands them to the view's CreateThumbUndoRedo.
        /// </summary>
        private void CaptureUndoState()
        {
            
            GPosition position = null;
            // Returns without recording anything for an out-of-range index.
            if (PointIndex <= -1 || PointIndex >= ((AbstractGObjectWithPoints)TargetObject).Points.Count)
            {
                return;
            }
            position = ((AbstractGObjectWithPoints)TargetObject).Points[PointIndex];

            List<object> values = null;
            values = new List<object>();
            values.Add(new Point(position._X, position._Y));
            values.Add(PointIndex);
            // Stores a Clone rather than the field itself, because the field is disposed and
            // replaced on the next removal.
            values.Add(FooterPropertyContainer.Clone() as GLocation);
            values.Add(((TranslateTransform)Border).Clone());

            ((GView)((FrameworkElement)HostControl).DataContext).CreateThumbUndoRedo((IGraphicObject)TargetObject, values, this);

            values.Clear();
            values = null;
            position = null;
        }

    }
}
