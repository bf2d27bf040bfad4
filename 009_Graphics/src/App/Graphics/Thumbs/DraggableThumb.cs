/*
 * Provides a draggable handle for one vertex of a point-based graphic object, picked by
 * PointIndex, plus a context menu that deletes that vertex. The constructor wires the drag and
 * load handlers and builds the menu. On Loaded, the thumb takes its graphic object from the Tag of
 * the DataContext ContentControl, finds the center marker in a MarkersGrid, snapshots the location
 * and subscribes to its point's changes. Removing a point backs up location and size, records
 * thumb and point undo entries inside one compound undo step around the removal, then recomputes
 * the object's bounds.
 */
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;

#pragma warning disable S2589 // Boolean expressions should not be gratuitous

namespace App.Graphics.Thumbs
{
    /// <summary>
    /// It modifies the selected thumb properties for the an AbstractGObjectWithPoints.
    /// </summary>
    internal partial class DraggableThumb : ControlThumb, System.IDisposable
    {
        #region Public and private fields, properties, constructor

        /// <summary>
        /// Gets the <see cref="AbstractGObject"/> to which this <see cref="ControlThumb"/> belongs to.
        /// </summary>
        public AbstractGObject GetGraphicObject()
        {
            // Null until OnThumbLoaded has run.
            return GraphicObject;
        }

        /// <summary>
        /// Hard cast, so it throws if MarkerRect holds anything other than a Rectangle; it is null
        /// when the constructor without a marker was used.
        /// </summary>
        public System.Windows.Shapes.Rectangle Marker => (System.Windows.Shapes.Rectangle)MarkerRect;

        private double RotationAngle;
        /// <summary>
        /// Index into the object's Points list; the parameterless constructor leaves it at 0, and
        /// -1 marks a thumb that no longer stands for a point.
        /// </summary>
        public int PointIndex;
        private object PendingState;
        private System.Windows.Documents.Adorner CachedState;
        private System.Windows.Controls.ContentControl DataContextControl;
        private AbstractGObject GraphicObject;
        private System.Windows.Controls.Canvas canvas;
        private object HostDynamicCanvas;
        private object CenterMarker;
        private object InitialLocation;
        private System.Windows.Point DragOrigin;
        private object AnchorState;
        private object PreviousState;
        private object ScratchState;
        private object ActiveSession;
        /// <summary>
        /// Location and size backups taken before a point removal; each is disposed before being
        /// replaced.
        /// </summary>
        private object LocationBackup;
        private object OldSize;
        private System.Collections.Generic.List<GPosition> PointList = new System.Collections.Generic.List<GPosition>();
        private object MarkerRect;
        private double BaseLeft;
        private double BaseTop;
        private double BaseWidth;
        private double BaseHeight;
        private double DeltaX;
        private double DeltaY;
        private double TranslateX;
        private double TranslateY;
        public object ExternalState;
        private object TranslateBackup;
        private object translateTransform;
        private bool IsAltPressed;
        private System.Collections.Generic.List<DraggableThumb> ChildThumbs = new System.Collections.Generic.List<DraggableThumb>();
        private System.Threading.Timer OwnerState;
        protected object ParentSession;
        private bool HasMovement;
        private object PendingUndo;
        private object view;
        private bool IsRemovable;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DraggableThumb"/> class.
        /// </summary>
        public DraggableThumb()
        {
            // The chained constructors run this body first and only then set the index and marker.
            DragCompleted += OnThumbDragCompleted;
            DragStarted += HandleDragStarted;
            DragDelta += OnThumbDragDelta;
            Loaded += OnThumbLoaded;
            BuildContextMenu();
        }

        public DraggableThumb(int index) : this()
        {
            PointIndex = index;
        }

        public DraggableThumb(int index, System.Windows.Shapes.Rectangle marker) : this(index)
        {
            MarkerRect = marker;
        }

        #endregion

        #region Override methods

        private void OnThumbLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Throws when DataContext is not a ContentControl; the result is null if the Tag is
            // not an AbstractGObject.
            GraphicObject = (DataContext as System.Windows.Controls.ContentControl).Tag as AbstractGObject;
            // Expects the visual parent to be a Grid inside another Grid that holds a named
            // MarkersGrid whose first child is a CenterThumb.
            CenterMarker = (((VisualParent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).FindName("MarkersGrid") as System.Windows.Controls.Grid).Children[0] as CenterThumb;

            // WPF can raise Loaded more than once, so the previous snapshot is disposed before a
            // new one is taken.
            if (InitialLocation != null)
            {
                (InitialLocation as GLocation).Dispose();
                InitialLocation = null;
            }

            InitialLocation = GetGraphicObject().Location.Clone() as GLocation;

            // Subscribes only for a valid index; with 4 points, indexes 0 to 3 qualify.
            if (PointIndex > -1 && PointIndex < ((GraphicObject as AbstractGObjectWithPoints).Points).Count)
            {
                ((GraphicObject as AbstractGObjectWithPoints).Points)[PointIndex].RegisterOnPropertyChanged(HandleTargetPropertyChanged);

            }

        }

        #endregion


        #region ContextMenus

        private void BuildContextMenu()
        {
            ContextMenu = new System.Windows.Controls.ContextMenu();
            CreateMenuItem(StringTable.GView_ContextMenuItem_RemovePoint);
        }

        private System.Windows.Controls.MenuItem CreateMenuItem(string header)
        {
            System.Windows.Controls.MenuItem mi = new();
            mi.Click += OnRemovePointClicked;
            mi.Header = header;
            ContextMenu.Items.Add(mi);
            // The name is the header with spaces stripped, so a header such as "Remove Point"
            // becomes "RemovePoint".
            mi.Name = header.Replace(" ", "");
            return mi;
        }

        private void OnRemovePointClicked(object sender, System.Windows.RoutedEventArgs e)
        {

            // Every menu item shares this handler, so it dispatches on the header text; a header
            // that matches no case does nothing.
            switch (((((sender as System.Windows.Controls.MenuItem).Header).ToString())))
            {
                //Remove Point
                case string d when ((sender as System.Windows.Controls.MenuItem).Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_RemovePoint) == 0):
                    // A GLine, or any object with two points or fewer, keeps its points; removing
                    // one from 2 would leave a single point, so only a warning is logged.
                    if (GetGraphicObject() is GLine || GetPointCount() <= 2)
                    {
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new Kernel.Messages.MessageData(StringTable.Graphics_Line_CantRemovePoint, GetGraphicObject().ParentDocument.FullNameDocument, GetGraphicObject().GetEditorReference()));
                        return;
                    }

                    // The GView that brackets the compound undo step is this control's
                    // DataContext.
                    DataContextControl = DataContext as System.Windows.Controls.ContentControl;

                    if (LocationBackup != null)
                    {
                        (LocationBackup as GLocation).Dispose();
                        LocationBackup = null;
                    }

                    LocationBackup = GetGraphicObject().Location.Clone() as GLocation;

                    if (OldSize != null)
                    {
                        (OldSize as GSize).Dispose();
                        OldSize = null;
                    }

                    OldSize = GetGraphicObject().Size.Clone() as GSize;

                    // Base bounds and transforms are captured while the object still has every
                    // point.
                    CaptureBaseBounds();
                    InitializeTransforms();

                    // These four values stay flagged as in undo/redo until the bounds have been
                    // recomputed below.
                    GetGraphicObject().Location.Top.InUndoRedo = true;
                    GetGraphicObject().Location.Left.InUndoRedo = true;
                    GetGraphicObject().Size.Width.InUndoRedo = true;
                    GetGraphicObject().Size.Height.InUndoRedo = true;

                    ((DataContextControl.DataContext as GView)).BeginCompoundDo();

                    // Must run before RemovePoint, because it reads Points[PointIndex], which
                    // after removal would be a different point or out of range.
                    RecordThumbUndoState();

                    (GraphicObject as AbstractGObjectWithPoints).RemovePoint(PointIndex, this);

                    CapturePoints();
                    // From here the thumb stands for no point, and a later RecordThumbUndoState
                    // returns at once.
                    PointIndex = -1;

                    RecordPointUndo();

                    ((DataContextControl.DataContext as GView)).EndCompoundDo();

                    // Bounds are applied after the compound step is closed, so these updates
                    // happen outside it.
                    ApplyBoundsChange();

                    (GraphicObject as AbstractGObjectWithActionRotatable).UpdateTranslateOffset();

                    (GraphicObject as AbstractGObjectWithPoints).UpdateLocationAndSize(TranslateX, TranslateY, true);
                    // The flags are cleared only after UpdateLocationAndSize, which receives
                    // TranslateX and TranslateY as the steps above left them.
                    GetGraphicObject().Location.Top.InUndoRedo = false;
                    GetGraphicObject().Location.Left.InUndoRedo = false;
                    GetGraphicObject().Size.Width.InUndoRedo = false;
                    GetGraphicObject().Size.Height.InUndoRedo = false;

                    break;
            }
        }

        private void RecordThumbUndoState()
        {
            // Records nothing for an out-of-range index, such as -1 or Count.
            if (PointIndex <= -1 || (PointIndex >= (GraphicObject as AbstractGObjectWithPoints).Points.Count))
            {
                return;
            }

            GPosition point = (GraphicObject as AbstractGObjectWithPoints).Points[PointIndex];

            // CreateThumbUndoRedo reads the entries by position: point coordinates, index,
            // location clone, translate clone.
            System.Collections.Generic.List<object> val = new System.Collections.Generic.List<object>();

            val.Add(new System.Windows.Point(point._X, point._Y));
            val.Add(PointIndex);
            // Clones are stored rather than the backups themselves, because LocationBackup is
            // disposed and replaced on the next removal.
            val.Add((LocationBackup as GLocation).Clone() as GLocation);
            val.Add((TranslateBackup as TranslateTransform).Clone());

            ((DataContextControl.DataContext as GView)).CreateThumbUndoRedo(GraphicObject, val, this);

            val.Clear();
        }

        #endregion
    }
}
