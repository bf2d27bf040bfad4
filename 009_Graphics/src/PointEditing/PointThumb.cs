/*
 * Provides the draggable thumb that sits on one vertex of a graphic object with points and lets
 * the user delete that vertex from a context menu. The constructors wire the load, drag and menu
 * handlers. On load, the thumb resolves its graphic object from the DataContext's Tag, finds the
 * center thumb in a nearby MarkersGrid, snapshots the object's location and subscribes to changes
 * of its own point. Removing a point first clones location and size and records the state before
 * removal inside one compound undo step on the owning GView. It then removes the point and resizes
 * the object to the remaining points.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Graphics.Objects;
using Graphics.Objects.Thumbs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PointEditing
{
    /// <summary>
    /// Thumb placed on a point of an object with points. It offers a context menu to remove that point.
    /// </summary>
    internal partial class PointThumb : ControlThumb, IDisposable
    {
        private double Angle;
        /// <summary>
        /// Index of the point this thumb sits on in the object's Points list. It becomes -1 once
        /// that point is removed, and the range checks in OnLoaded and RecordUndoState then skip
        /// it.
        /// </summary>
        public int PointIndex;
        private object pointerCache;
        private object activeAdorner;
        private ContentControl ContentHost;
        private AbstractGObject graphicObject;
        private object canvas;
        private object ParentCanvas;
        private CenterThumb CenterThumbPart;
        /// <summary>
        /// <see cref="locationSnapshot"/> stores a clone of the location of the object, taken when the thumb is loaded
        /// </summary>
        private Graphics.Objects.Properties.GLocation? locationSnapshot = null;
        private System.Windows.Point dragOrigin = new System.Windows.Point();
        private object StartPoint;
        private object LocationSnapshot;
        private object SizeSnapshot;
        private object PositionClone;
        /// <summary>
        /// <see cref="LocationClone"/> stores the initial location of clone of the object, to be used in a <see cref="UndoRedoIndexer"/>
        /// </summary>
        private Graphics.Objects.Properties.GLocation? LocationClone = null;
        /// <summary>
        /// <see cref="SizeClone"/> stores the initial size of clone of the object, to be used in a <see cref="UndoRedoIndexer"/>
        /// </summary>
        private Graphics.Objects.Properties.GSize? SizeClone = null;
        private List<GPosition> PointCopies = new List<GPosition>();
        private Rectangle adornerElement;
        private double originalTop;
        private double originalLeft;
        private double originalHeight;
        private double originalWidth;
        private double deltaX;
        private double deltaY;
        private double newWidth;
        private double newHeight;
        public object ParentView;
        private TranslateTransform ExtraState;
        private object pointSnapshot;
        private bool AltPressed;
        private List<PointThumb> siblingThumbs = new List<PointThumb>();
        private object UpdateTimer;
        protected object UpdateCallback;
        private bool IsScrolling;
        private object ScrollViewerHost;
        private object ViewHost;
        private bool isDisposed;

        /// <summary>
        /// Returns the object resolved in OnLoaded, so it is null until the thumb has loaded.
        /// </summary>
        public AbstractGObject GetGraphicObject()
        {
            return graphicObject;
        }

        public Rectangle Marker
        {
            get
            {
                return adornerElement;
            }
        }

        public PointThumb()
        {
            Loaded += OnLoaded;
            DragStarted += OnThumbDragStarted;
            DragDelta += HandleDragDelta;
            DragCompleted += OnDragCompleted;
            BuildContextMenu();
        }

        public PointThumb(int index) : this()
        {
            PointIndex = index;
        }

        /// <summary>
        /// The marker rectangle is stored as given and returned by the Marker property.
        /// </summary>
        public PointThumb(int index, Rectangle marker) : this(index)
        {
            adornerElement = marker;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be a ContentControl or the cast throws. If its Tag is not an
            // AbstractGObject, graphicObject is null and the Location access below throws.
            graphicObject = ((ContentControl)DataContext).Tag as AbstractGObject;
            // Walks up from the visual parent Grid to its parent Grid, looks up the grid named
            // MarkersGrid and takes its first child. That child yields null here if it is not a
            // CenterThumb.
            CenterThumbPart = ((Grid)((Grid)((Grid)VisualParent).Parent).FindName("MarkersGrid")).Children[0] as CenterThumb;
            // Loaded can fire again when the thumb re-enters the visual tree, so any earlier
            // snapshot is disposed before a fresh clone replaces it.
            if (locationSnapshot != null)
            {
                locationSnapshot.Dispose();
                locationSnapshot = null;
            }
            locationSnapshot = graphicObject.Location.Clone() as Graphics.Objects.Properties.GLocation;
            // Subscribes only when the index is in range, so a thumb whose point was removed
            // (index -1) does not subscribe.
            if (PointIndex > -1 && PointIndex < ((AbstractGObjectWithPoints)graphicObject).Points.Count)
            {
                ((AbstractGObjectWithPoints)graphicObject).Points[PointIndex].RegisterOnPropertyChanged(HandlePointChanged);
            }
        }

        private void BuildContextMenu()
        {
            ContextMenu = new ContextMenu();
            CreateMenuItem(StringTable.GView_ContextMenuItem_RemovePoint);
        }

        private MenuItem CreateMenuItem(string header)
        {
            MenuItem item = new MenuItem();
            // WPF validates element names, so a header containing characters other than spaces
            // that are invalid in a name makes this assignment throw.
            item.Name = header.Replace(" ", "");
            item.Header = header;
            item.Click += OnRemovePointClick;
            ContextMenu.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Method that removes the point of this thumb, recording the changes performed in the Document in a <see cref="UndoRedoIndexer"/>.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Click event</param>
        private void OnRemovePointClick(object sender, RoutedEventArgs e)
        {
            // Every item built by CreateMenuItem shares this handler, so the header is compared
            // with the remove-point text and any other item is ignored.
            if (((MenuItem)sender).Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_RemovePoint) != 0)
            {
                return;
            }
            // Lines, and objects with two or fewer points, keep their points. For example, a
            // 3-point object can drop to 2, but a 2-point object logs an error against its
            // document and is left unchanged.
            if (graphicObject is GLine || GetPointCount() <= 2)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, new Kernel.Messages.MessageData(ConfigSuite.Internationalization.StringTable.Graphics_Line_CantRemovePoint, graphicObject.ParentDocument.FullNameDocument, graphicObject.GetEditorReference()));
                return;
            }
            ContentHost = this.DataContext as System.Windows.Controls.ContentControl;
            #region Location
            if (LocationClone != null)
            {
                LocationClone.Dispose();
                LocationClone = null;
            }
            // Location and size are re-cloned on every click, so they reflect the object just
            // before this removal. RecordUndoState reads LocationClone, so this step must come
            // first.
            LocationClone = graphicObject.Location.Clone() as Graphics.Objects.Properties.GLocation;
            #endregion
            #region Size
            if (SizeClone != null)
            {
                SizeClone.Dispose();
                SizeClone = null;
            }
            SizeClone = graphicObject.Size.Clone() as Graphics.Objects.Properties.GSize;
            #endregion
            CaptureBounds();
            LoadTransforms();
            #region UndoRedo registration
            // All four InUndoRedo flags stay set across the compound undo step and the resize
            // below. They are cleared only after UpdateLocationAndSize.
            graphicObject.Location.Top.InUndoRedo = true;
            graphicObject.Location.Left.InUndoRedo = true;
            graphicObject.Size.Width.InUndoRedo = true;
            graphicObject.Size.Height.InUndoRedo = true;
            (ContentHost.DataContext as Graphics.GView).BeginCompoundDo();
            // Must run before RemovePoint, because it reads the coordinates at PointIndex, which
            // after removal belong to another point or lie out of range.
            RecordUndoState();
            // Remove the point
            ((AbstractGObjectWithPoints)graphicObject).RemovePoint(PointIndex, this);
            SnapshotPoints();
            // After removal this thumb stands for no point, so -1 makes later range checks skip
            // it.
            PointIndex = -1;
            RecordPointUndo();
            (ContentHost.DataContext as Graphics.GView).EndCompoundDo();
            #endregion
            // ApplyResize runs before newWidth and newHeight are passed to UpdateLocationAndSize
            // below.
            ApplyResize();
            ((AbstractGObjectWithActionRotatable)graphicObject).UpdateTranslateOffset();
            ((AbstractGObjectWithPoints)graphicObject).UpdateLocationAndSize(newWidth, newHeight, true);
            graphicObject.Location.Top.InUndoRedo = false;
            graphicObject.Location.Left.InUndoRedo = false;
            graphicObject.Size.Width.InUndoRedo = false;
            graphicObject.Size.Height.InUndoRedo = false;
        }

        private void RecordUndoState()
        {
            // Records nothing when the index is -1 or past the end. For example, index 3 on a
            // 3-point object records nothing.
            if (PointIndex > -1 && PointIndex < ((AbstractGObjectWithPoints)graphicObject).Points.Count)
            {
                #region CenterPosition

                Graphics.Objects.Properties.GPosition point = ((AbstractGObjectWithPoints)graphicObject).Points[PointIndex];
                List<object> undoData = new List<object>();
                // Save the Edited Point as a Resource of the UndoRedoIndexer
                undoData.Add(new Point(point._X, point._Y));
                undoData.Add(PointIndex);
                // LocationClone is cloned again rather than added directly, because the next
                // removal click disposes LocationClone itself.
                undoData.Add(LocationClone.Clone() as Graphics.Objects.Properties.GLocation);
                // ExtraState must already hold a transform here, or this Clone call throws.
                undoData.Add(ExtraState.Clone());
                (ContentHost.DataContext as Graphics.GView).CreateThumbUndoRedo(graphicObject, undoData, this);
                undoData.Clear();
                #endregion
            }
        }
    }
}
