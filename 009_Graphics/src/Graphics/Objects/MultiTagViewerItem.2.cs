/*
 * Models one configurable column of a multi-tag viewer grid. It holds serialized settings such as
 * header, alignment, width, tag path, brushes, a visibility expression and the graphic object that
 * renders each cell. Most setters raise PropertyChanging before the store, unless an undo/redo is
 * being applied, and PropertyChanged after it. After deserialization, Deserialized fills in
 * defaults and moves dynamicSource into backgroundDynamicSource. SetNotificationChanges then
 * routes child events into this item's own events, LoadComponentData attaches the viewer container
 * and reloads image brushes, and CleanContainer detaches it again. Dispose(true) unhooks the
 * children, disposes them and nulls them.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// The KnownType list lets the data contract serializer read the graphicObject field, which is
    /// declared as the abstract base type, and the expression fields when the stored object is one
    /// of these concrete subclasses.
    /// </summary>
    [KnownType(typeof(GItemExpr))]
    [KnownType(typeof(GItemText))]
    [KnownType(typeof(GItemButton))]
    [KnownType(typeof(GItemCheckBox))]
    [KnownType(typeof(GItemImage))]
    [KnownType(typeof(GItemComboBox))]
    [DataContract(Name = "MultiTagViewerItem", Namespace = "Graphics.Dialogs")]
    public class MultiTagViewerItem : INotifyPropertyChanged, INotifyPropertyChanging, IIndexableItem, ICloneable, IComparable
    {
        /// <summary>
        /// Set only by SetNotificationChanges. While it is true, the GraphicObject setter and
        /// SetNotificationChanges skip wiring PropertyChanging handlers, while PropertyChanged
        /// handlers are still wired.
        /// </summary>
        private bool isSubscribed;
        /// <summary>
        /// Holds a single handler. It is forwarded to the graphic object and both dynamic sources
        /// when GraphicObject is assigned or SetNotificationChanges runs, and Dispose unregisters
        /// it from them.
        /// </summary>
        private AcceptExpressionValueHandler acceptExpressionValueHandler;

        /// <summary>
        /// Replaces any earlier handler instead of adding to it. Nothing is registered here; the
        /// handler reaches the children only on the next GraphicObject assignment or
        /// SetNotificationChanges call.
        /// </summary>
        public void AddItemExpressionValueHandler(AcceptExpressionValueHandler handler)
        {
            acceptExpressionValueHandler = handler;
        }

        /// <summary>
        /// Clears only the stored reference. Children that already received the handler keep it,
        /// and Dispose(true) skips unregistering it while the field is null.
        /// </summary>
        public void RemoveItemExpressionValueHandler()
        {
            acceptExpressionValueHandler = null;
        }

        /// <summary>
        /// Identity used by Equals together with Path. Deserialized creates a new Guid when the
        /// stream leaves this as Guid.Empty.
        /// </summary>
        [DataMember(Name = "ItemID")]
        private Guid itemId;
        public Guid ItemID
        {
            get
            {
                return itemId;
            }
        }

        public bool IsSubscribed { get { return isSubscribed; } }

        [DataMember(Name = "Header")]
        private string header;
        public string Header
        {
            get
            {
                return header;
            }
            set
            {
                // Setter pattern used across the class: return when unchanged, raise
                // PropertyChanging only when InUndoRedo is false, store the value, then raise
                // PropertyChanged.
                if (value != header)
                {
                    if (!InUndoRedo)
                        SetChanging("Header");
                    header = value;
                    OnPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Alignment is serialized as an index. HeaderAlign turns it into a HorizontalAlignment on
        /// every read.
        /// </summary>
        [DataMember(Name = "HeaderAlign")]
        private int headerAlignIndex;
        public HorizontalAlignment HeaderAlign
        {
            get
            {
                // Index 0, 1 and 2 map to Left, Center and Right. Any other index leaves the
                // cached headerAlign unchanged, so index 7 returns the last mapped value, or Left
                // if none has been mapped yet, because Left is the enum's default.
                switch (headerAlignIndex)
                {
                    case 0: headerAlign = HorizontalAlignment.Left; break;
                    case 1: headerAlign = HorizontalAlignment.Center; break;
                    case 2: headerAlign = HorizontalAlignment.Right; break;
                }

                return headerAlign;
            }
        }
        public int HeaderAlignIndex
        {
            get
            {
                return headerAlignIndex;
            }
            set
            {
                if (headerAlignIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("HeaderAlignIndex");

                headerAlignIndex = value;
                // HeaderAlign is derived from the index, so both names are raised and bindings on
                // either one refresh.
                OnPropertyChanged("HeaderAlignIndex");
                OnPropertyChanged("HeaderAlign");
            }
        }
        [DataMember(Name = "IsVisible")]
        private GExpr isVisible;
        public GExpr IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // There is no equality check here, so assigning the same GExpr again still raises
                // both events.
                if (!InUndoRedo)
                    SetChanging("IsVisible");
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        [DataMember(Name = "Path")]
        private string path;
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                if (value == path)
                    return;

                if (!InUndoRedo)
                    SetChanging("Path");

                path = value;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Returns Path unchanged.
        /// </summary>
        public string InternalPath
        {
            get
            {
                return Path;
            }
        }

        [DataMember(Name = "InputEnabled")]
        private bool inputEnabled;
        public bool InputEnabled
        {
            get
            {
                return inputEnabled;
            }
            set
            {
                if (inputEnabled == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("InputEnabled");

                inputEnabled = value;
                OnPropertyChanged("InputEnabled");
            }
        }

        [DataMember(Name = "SelectTextOnFocus")]
        private bool selectTextOnFocus;
        public bool SelectTextOnFocus
        {
            get
            {
                return selectTextOnFocus;
            }
            set
            {
                if (selectTextOnFocus == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("SelectTextOnFocus");

                selectTextOnFocus = value;
                OnPropertyChanged("SelectTextOnFocus");
            }
        }

        /// <summary>
        /// Deserialized defaults this to White when the stream has none.
        /// </summary>
        [DataMember(Name = "LastBackgroundColor")]
        private Brush lastBackgroundColor;
        public Brush LastBackgroundColor
        {
            get
            {
                return lastBackgroundColor;
            }
            set
            {
                // Neither this setter nor any equality check raises PropertyChanging, so this
                // value is not reported before a change the way the other settings are.
                lastBackgroundColor = value;
                OnPropertyChanged("LastBackgroundColor");
            }
        }

        [DataMember(Name = "Background")]
        private GPropBrush background;

        public GPropBrush Background
        {
            get { return background; }
            set
            {
                // Equality is decided by GPropBrush.CompareTo, where 0 means equal. The current
                // background must be non-null here.
                if (background.CompareTo(value) == 0)
                    return;

                if (!InUndoRedo)
                    SetChanging("Background");

                background = value;
                OnPropertyChanged("Background");
            }
        }

        [DataMember(Name = "Foreground")]
        private GPropBrush foreground;

        public GPropBrush Foreground
        {
            get { return foreground; }
            set 
            {
                // Same rule as Background: CompareTo returning 0 skips the update, and foreground
                // must be non-null.
                if (foreground.CompareTo(value) == 0)
                    return;

                if (!InUndoRedo)
                    SetChanging("Foreground");

                foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        /// <summary>
        /// Optional in the stream. Deserialized copies its expression into backgroundDynamicSource
        /// when that one is missing or empty, and clears this field when the program is not the
        /// runtime.
        /// </summary>
        [DataMember(Name = "DynamicSource", IsRequired = false)]
        private GItemExpr dynamicSource;
        public GItemExpr DynamicSource
        {
            get
            {
                return dynamicSource;
            }
            protected set
            {
                dynamicSource = value;
            }
        }

        [DataMember(Name = "BackgroundDynamicSource", IsRequired = false)]
        private GItemExpr backgroundDynamicSource;
        public GItemExpr BackgroundDynamicSource
        {
            get
            {
                // Each read points the expression's Container at the current GraphicObject through
                // InitExpr, so it follows later graphic object swaps.
                InitExpr(backgroundDynamicSource);

                return backgroundDynamicSource;
            }
            protected set
            {
                backgroundDynamicSource = value;
            }
        }
        [DataMember(Name = "ForegroundDynamicSource", IsRequired = false)]
        private GItemExpr foregroundDynamicSource;
        public GItemExpr ForegroundDynamicSource
        {
            get
            {
                InitExpr(foregroundDynamicSource);

                return foregroundDynamicSource;
            }
            protected set
            {
                foregroundDynamicSource = value;
            }
        }

        /// <summary>
        /// Sets the expression's Container to GraphicObject. It does nothing on a thread named
        /// "SaveHTMLThread" or when the expression is null.
        /// </summary>
        public void InitExpr(GItemExpr e)
        {
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;
            else if (e == null)
                return;

            e.Container = GraphicObject;
        }

        [DataMember(Name = "Width")]
        private double width;
        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Width");

                width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// The field is typed as the abstract base. The setter casts with as, so an
        /// IItemGraphicObject that does not derive from AbstractItemGraphicObject is stored as
        /// null.
        /// </summary>
        [DataMember(Name = "GraphicObject")]
        private AbstractItemGraphicObject graphicObject;
        public IItemGraphicObject GraphicObject
        {
            get
            {
                return graphicObject;
            }
            set
            {
                graphicObject = value as AbstractItemGraphicObject;

                if (graphicObject != null)
                {
                    // Wiring happens only for a non-null object. It turns on the object's change
                    // notifications, then forwards the accept handler if one is set.
                    graphicObject.SetNotificationChange();

                    if (acceptExpressionValueHandler != null)
                    {
                        // In the constructor acceptExpressionValueHandler is still null when
                        // GraphicObject is assigned, so these lines do not run before the dynamic
                        // sources exist.
                        graphicObject.SetItemsExprNotificationChanges(acceptExpressionValueHandler);
                        backgroundDynamicSource.RegisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);
                        foregroundDynamicSource.RegisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);
                    }

                    // Delegates are immutable, so this passes the subscriber list as it is now.
                    // Handlers added to this item later are not forwarded to the graphic object.
                    graphicObject.RegisterOnPropertyChanged(propertyChanged);

                    // PropertyChanging is forwarded only when SetNotificationChanges has not
                    // marked the item as subscribed.
                    if (!isSubscribed)
                        graphicObject.RegisterOnPropertyChanging(propertyChanging);
                }
                
                // Every assignment clears both brushes' IsDynamic flag. Both brushes must already
                // exist, which is why the constructor creates them before assigning GraphicObject.
                background.IsDynamic = false;
                foreground.IsDynamic = false;

                OnPropertyChanged("GraphicObject");
            }
        }

        /// <summary>
        /// Collects logic units only from the graphic object. With no graphic object, units is left
        /// untouched.
        /// </summary>
        public void GetLogics(IList<ILogicalUnit> units)
        {
            if (GraphicObject != null)
                GraphicObject.GetLogics(units);
        }

        /// <summary>
        /// When true, setters skip PropertyChanging. Not serialized, so a deserialized item starts
        /// with false.
        /// </summary>
        public bool InUndoRedo { get { return inUndoRedo; } set { inUndoRedo = value; } }

        [DataMember(Name = "DataSourceType")]
        private Kernel.Logic.EnumLogicalExprItemReferenceType dataSourceType;

        public Kernel.Logic.EnumLogicalExprItemReferenceType DataSourceType
        {
            get
            {
                return dataSourceType;
            }
            // Raises no change events. It only pushes the new value down to the graphic object
            // when one is present.
            set
            {
                if (dataSourceType == value)
                    return;

                dataSourceType = value;
                if (GraphicObject != null)
                {
                    GraphicObject.DataSourceType = DataSourceType;
                }
            }
        }
        /// <summary>
        /// Searches the cell's visual tree for the control type that matches the graphic object's
        /// kind, with TextBox used for every other kind. It returns null for a null cell or when no
        /// such child is found.
        /// </summary>
        public System.Windows.Controls.Control GetControl(DataGridCell cell)
        {
            System.Windows.Controls.Control c=null;
            if (cell != null)
            {
                if (GraphicObject is GItemCheckBox)
                {
                    c = WPFHelper.FindVisualChild<System.Windows.Controls.CheckBox>(cell);
                }
                else if (GraphicObject is GItemButton)
                {

                    c = WPFHelper.FindVisualChild<System.Windows.Controls.Button>(cell);

                }
                else if (GraphicObject is GItemComboBox)
                {
                    c = WPFHelper.FindVisualChild<System.Windows.Controls.ComboBox>(cell);
                }
                else
                {
                    c = WPFHelper.FindVisualChild<TextBox>(cell);
                }
            }

            return c;
        }
        /// <summary>
        /// Not serialized directly. Deserialized rebuilds it from dataGridColumnObjectBytes.
        /// </summary>
        public DataGridTemplateColumn DataGridColumnObject
        {
            get
            {
                return dataGridColumnObject;
            }
            set
            {
                dataGridColumnObject = value;
            }
        }
        [DataMember(Name = "DataGridColumnObjectBytes")]
        private byte[] dataGridColumnObjectBytes;

        /// <summary>
        /// Cache written by the HeaderAlign getter, not a source of truth.
        /// </summary>
        [IgnoreDataMember]
        private HorizontalAlignment headerAlign;

        [IgnoreDataMember]
        private bool inUndoRedo;

        [IgnoreDataMember]
        private DataGridTemplateColumn dataGridColumnObject;

        [IgnoreDataMember]
        private PropertyChangingEventHandler propertyChanging;
        [IgnoreDataMember]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The data contract serializer does not run constructors, so a deserialized item has index
        /// 0 here rather than the -1 the constructor sets.
        /// </summary>
        [IgnoreDataMember]
        private int index;

        [IgnoreDataMember]
        private bool disposed;

        /// <summary>
        /// Header starts out equal to the dotted tree path, and Width starts at 60.
        /// </summary>
        public MultiTagViewerItem(TreeViewItem item)
          : this()
        {
            Width = 60;
            Path = GetTreeViewItemPath(item);
            Header = Path;
        }

        /// <summary>
        /// Order matters: background and foreground must exist before GraphicObject is assigned,
        /// because its setter writes their IsDynamic flags.
        /// </summary>
        public MultiTagViewerItem()
            : base()
        {
            itemId = Guid.NewGuid();
            // -1 marks an item that has not been placed at a column position yet.
            Index = -1;

            isVisible = new GExpr();
            isVisible.Expression = "true";
            isVisible.PropertyName = "Is Visible";

            background = new GPropBrush();
            background.SelectedBrush = Brushes.Transparent;

            foreground = new GPropBrush();
            foreground.SelectedBrush = Brushes.Black;

            GraphicObject = new GItemText();

            dynamicSource = new GItemExpr();
            backgroundDynamicSource = new GItemExpr();
            foregroundDynamicSource = new GItemExpr();

            selectTextOnFocus = true;
        }

        /// <summary>
        /// Builds a dotted path by recursing through TreeViewItem parents until a parent is not a
        /// TreeViewItem. For example, "Temp" under "Tank1" under a root "Plant" gives
        /// "Plant.Tank1.Temp". A null item gives "".
        /// </summary>
        private string GetTreeViewItemPath(TreeViewItem item)
        {
            if (item == null)
                return "";

            if (!(item.Parent is TreeViewItem parent))
                return item.Header.ToString();

            return $"{GetTreeViewItemPath(parent)}.{item.Header.ToString()}";
        }

        /// <summary>
        /// Two items are equal only if both Path and ItemID match. Clone creates a fresh ItemID, so
        /// a clone is never Equals to its source, even when IsEquals is true.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as MultiTagViewerItem;
            if (item == null)
                return false;

            if (Path != item.Path)
                return false;

            var id = ItemID;
            if (!(id.Equals(item.ItemID)))
                return false;

            return true;
        }
        // because I defined Equals, I need to define GetHashCode too
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares visible settings one by one and returns at the first difference. ItemID,
        /// LastBackgroundColor, the dynamic sources and DataSourceType are not compared.
        /// </summary>
        public bool IsEquals(MultiTagViewerItem item)
        {
            if (item == null)
                return true;

            if (Path != item.Path)
                return false;

            if (Background.CompareTo(item.Background) != 0)
                return false;

            if (Foreground.CompareTo(item.Foreground) != 0)
                return false;

            if (Header != item.Header)
                return false;

            if (HeaderAlignIndex != item.HeaderAlignIndex)
                return false;

            if (Index != item.Index)
                return false;

            if (InputEnabled != item.InputEnabled)
                return false;

            if (IsVisible.CompareTo(item.IsVisible) != 0)
                return false;

            // A null GraphicObject matches only another null one. Otherwise the graphic object's
            // own CompareTo decides.
            if (GraphicObject != null)
            {
                if (GraphicObject.CompareTo(item.GraphicObject) != 0)
                    return false;
            }
            else if (GraphicObject != item.GraphicObject)
                return false;

            if (Width != item.Width)
                return false;

            if (SelectTextOnFocus != item.SelectTextOnFocus)
                return false;

            return true;
        }

        /// <summary>
        /// Activator creates the runtime type, so subclasses clone as themselves. The parameterless
        /// constructor gives the copy a new ItemID and defaults, which the assignments below then
        /// overwrite.
        /// </summary>
        public object Clone()
        {
            var r = Activator.CreateInstance(GetType()) as MultiTagViewerItem;

            // Setters on the new item raise events, but nothing has subscribed to it yet.
            // DataSourceType, LastBackgroundColor and the column template are not copied.
            r.GraphicObject = GraphicObject != null ? ((AbstractItemGraphicObject)GraphicObject).Clone() as IItemGraphicObject : null;
            r.Path = Path;
            r.Header = Header;
            r.InputEnabled = InputEnabled;
            r.SelectTextOnFocus = SelectTextOnFocus;
            r.Width = Width;
            r.Background = Background.Clone() as GPropBrush;
            r.Foreground = Foreground.Clone() as GPropBrush;
            r.BackgroundDynamicSource = BackgroundDynamicSource.Clone() as GItemExpr;
            r.ForegroundDynamicSource = ForegroundDynamicSource.Clone() as GItemExpr;
            r.Index = Index;
            r.HeaderAlignIndex = HeaderAlignIndex;
            r.IsVisible = IsVisible.Clone() as GExpr;

            return r;
        }

        /// <summary>
        /// Gives only equal or not equal: 0 when the other item's IsEquals accepts this one, 1 in
        /// every other case. It does not define an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            var item = obj as MultiTagViewerItem;

            if (item == null)
                return 1;
            else if (item.IsEquals(this))
                return 0;

            return 1;
        }

        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
        {
            // Uses the non-short-circuit & operator, so every validator runs and adds its messages
            // to errors even after an earlier one has failed.
            return
            isVisible.Validate(isVisible.Expression, ref errors, "Column IsVisible", objectName, fileName) &
            background.Validate("", ref errors, "Column Background", objectName, fileName) &
            foreground.Validate("", ref errors, "Column Foreground", objectName, fileName) &
            backgroundDynamicSource.Validate(backgroundDynamicSource.Expression, ref errors, "Column Background DynamicSource", objectName, fileName) &
            foregroundDynamicSource.Validate(foregroundDynamicSource.Expression, ref errors, "Column Foreground DynamicSource", objectName, fileName) &
            (graphicObject == null || graphicObject.Validate(ref errors, "Column GraphicObject", objectName, fileName));// only child must be tested, check if no child; the validation is true!
        }

        /// <summary>
        /// Runs Dispose(false), which only sets the disposed flag and releases no children.
        /// </summary>
        ~MultiTagViewerItem()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calling it again after the first call does nothing. Managed cleanup happens only when
        /// called from Dispose().
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (backgroundDynamicSource != null)
                {
                    if (acceptExpressionValueHandler != null)
                        backgroundDynamicSource.UnregisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);

                    // Fresh delegates for ProcessPropertyChanged and ProcessPropertyChanging are
                    // passed, so removal depends on how the child matches handlers.
                    backgroundDynamicSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    backgroundDynamicSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    backgroundDynamicSource.Dispose();
                    backgroundDynamicSource = null;
                }

                if (foregroundDynamicSource != null)
                {
                    if (acceptExpressionValueHandler != null)
                        foregroundDynamicSource.UnregisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);

                    foregroundDynamicSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    foregroundDynamicSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    foregroundDynamicSource.Dispose();
                    foregroundDynamicSource = null;
                }

                if (graphicObject != null)
                {
                    if (acceptExpressionValueHandler != null)
                        graphicObject.UnsetItemsExprNotificationChanges(acceptExpressionValueHandler);

                    graphicObject.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    graphicObject.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    graphicObject.Dispose();
                    graphicObject = null;
                }

                if (background != null)
                {
                    background.Dispose();
                    background = null;
                }

                if (foreground != null)
                {
                    foreground.Dispose();
                    foreground = null;
                }

                // Header and path are nulled directly, without going through the setters, so no
                // change events are raised during disposal.
                header = null;
                path = null;
            }

            disposed = true;
        }

        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (lastBackgroundColor == null)
                lastBackgroundColor = Brushes.White;

            if (foreground == null)
            {
                foreground = new GPropBrush();
                foreground.SelectedBrush = Brushes.Black;
            }

            if (foreground.DynamicColors == null)
                foreground.DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();

            if (background == null)
            {
                background = new GPropBrush();
                background.SelectedBrush = Brushes.Transparent;
            }

            if (background.DynamicColors == null)
                background.DynamicColors = new PHIObservableCollectionWpf<DynamicColorColumns>();

            // Moves the older single dynamicSource into backgroundDynamicSource. For example, a
            // stream with DynamicSource "x" and an empty BackgroundDynamicSource ends with
            // BackgroundDynamicSource.Expression "x".
            if (dynamicSource != null)
            {
                if (backgroundDynamicSource == null || string.IsNullOrEmpty(backgroundDynamicSource.Expression))
                {
                    backgroundDynamicSource = new GItemExpr();
                    // GraphicObject is only defaulted further down, so the container set here can
                    // be null. The BackgroundDynamicSource getter runs InitExpr again on each
                    // read.
                    InitExpr(backgroundDynamicSource);
                    backgroundDynamicSource.Expression = dynamicSource.Expression;

                    if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        dynamicSource = null;
                }
            }

            if (backgroundDynamicSource == null)
            {
                backgroundDynamicSource = new GItemExpr();
                InitExpr(backgroundDynamicSource);
            }

            if (foregroundDynamicSource == null)
            {
                foregroundDynamicSource = new GItemExpr();
                InitExpr(foregroundDynamicSource);
            }

            if (!string.IsNullOrEmpty(backgroundDynamicSource.Expression))
            {
                // This compares references. Background takes the very same GItemExpr instance, and
                // only when it has dynamic colors defined.
                if (background.Expression != backgroundDynamicSource)
                {
                    if (background.DynamicColors.Count > 0)
                        background.Expression = backgroundDynamicSource;
                }
            }

            if (!string.IsNullOrEmpty(foregroundDynamicSource.Expression))
            {
                // Foreground gets a new GExpr copying the expression only when its own expression
                // is empty, the dynamic expression is exactly "val", and at least one dynamic
                // color exists.
                if (foreground.Expression == null || string.IsNullOrEmpty(foreground.Expression.Expression))
                {
                    if (foregroundDynamicSource.Expression == "val")
                    {
                        if (foreground.DynamicColors.Count > 0)
                        {
                            foreground.Expression = new GExpr();
                            foreground.Expression.Expression = foregroundDynamicSource.Expression;
                        }
                    }
                }
            }

            // A stored visibility expression is re-enabled. A missing one defaults to "true". The
            // display name is set in both cases.
            if (isVisible != null)
                isVisible.IsEnabled = true;
            else
            {
                isVisible = new GExpr();
                isVisible.Expression = "true";
            }

            isVisible.PropertyName = "Is Visible";

            if (GraphicObject == null)
            {
                // This setter call also clears both brushes' IsDynamic. The Component read
                // discards its value and is done only for the getter's side effects.
                GraphicObject = new GItemText();
                _ = GraphicObject.Component;
                ((GItemText)GraphicObject).WasDefaulColumn = true;
            }
            else if (GraphicObject is GItemText)
            {
                ((GItemText)GraphicObject).IsDynamic = Background.IsDynamic || Foreground.IsDynamic;
            }

            // Rebuilds the column template from bytes when any exist. For image columns this
            // happens only when their dynamic images are dynamic.
            if (dataGridColumnObjectBytes != null && dataGridColumnObjectBytes.Length != 0)
            {
                if (GraphicObject is GItemImage)
                {
                    if (((GItemImage)GraphicObject).DynamicImages.IsDynamic)
                    {
                        dataGridColumnObject = WPFHelper.ConvertByteArrayToObject(dataGridColumnObjectBytes) as DataGridTemplateColumn;
                    }
                }
                else
                    dataGridColumnObject = WPFHelper.ConvertByteArrayToObject(dataGridColumnObjectBytes) as DataGridTemplateColumn;
            }

            if (itemId == Guid.Empty)
                itemId = Guid.NewGuid();
        }

        /// <summary>
        /// Stores the flag first, then returns without wiring anything if there is no graphic
        /// object. For an accept handler to reach the children, it must be set before this call.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            isSubscribed = subscribed;

            if (graphicObject == null)
                return;

            graphicObject.SetNotificationChange();

            if (acceptExpressionValueHandler != null)
            {
                graphicObject.SetItemsExprNotificationChanges(acceptExpressionValueHandler);
                backgroundDynamicSource.RegisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);
                foregroundDynamicSource.RegisterOnAcceptExpressionValueEvent(acceptExpressionValueHandler);
            }

            // PropertyChanging wiring is skipped when subscribed is true. PropertyChanged wiring
            // below always runs.
            if (!isSubscribed)
            {
                // The graphic object and the dynamic sources receive this item's current delegate
                // lists directly. The brushes and the visibility expression report through
                // ProcessPropertyChanging, which re-raises under this item's property name.
                graphicObject.RegisterOnPropertyChanging(propertyChanging);

                Background.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                Foreground.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                backgroundDynamicSource.RegisterOnPropertyChanging(propertyChanging);
                foregroundDynamicSource.RegisterOnPropertyChanging(propertyChanging);

                isVisible.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            }

            graphicObject.RegisterOnPropertyChanged(propertyChanged);

            // Each brush gets the same subscribed flag before its changed handler is attached.
            Background.SetNotificationChanges(isSubscribed);
            Background.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            Foreground.SetNotificationChanges(isSubscribed);
            Foreground.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            backgroundDynamicSource.RegisterOnPropertyChanged(propertyChanged);
            foregroundDynamicSource.RegisterOnPropertyChanged(propertyChanged);

            isVisible.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
        }

        /// <summary>
        /// Attaches the viewer to the visibility expression and the brush expressions and reloads
        /// image brushes from their picture paths. It is skipped on the "SaveHTMLThread" thread,
        /// and it also returns if reading the thread name throws.
        /// </summary>
        public void LoadComponentData(MultiTagViewer container)
        {
            try
            {
                if (Thread.CurrentThread.Name == "SaveHTMLThread")
                    return;
            }
            catch
            {
                return;
            }

            isVisible.Container = container;

            if (graphicObject != null)
                graphicObject.LoadContainer();

            var imageBrush = background.SelectedBrush as ImageBrush;
            if (imageBrush != null)
            {
                // A frozen WPF Freezable cannot be changed, so a frozen brush is cloned before its
                // ImageSource is replaced, and the clone is stored back.
                if (imageBrush.IsFrozen)
                    imageBrush = imageBrush.Clone();

                imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(background.PathPicture));
                background.SelectedBrush = imageBrush;
            }

            if (background.IsDynamic)
            {
                if (background.DynamicColors != null)
                {
                    // Dynamic color image brushes are changed in place, with no frozen check.
                    foreach (var dynamicColorColumn in background.DynamicColors)
                    {
                        if (dynamicColorColumn.Color is ImageBrush)
                        {
                            ((ImageBrush)dynamicColorColumn.Color).ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(dynamicColorColumn.PathPicture));
                        }
                    }
                }
            }

            var foregroundImageBrush = foreground.SelectedBrush as ImageBrush;
            if (foregroundImageBrush != null)
            {
                if (foregroundImageBrush.IsFrozen)
                    foregroundImageBrush = foregroundImageBrush.Clone();

                foregroundImageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(foreground.PathPicture));
                foreground.SelectedBrush = foregroundImageBrush;
            }

            if (foreground.IsDynamic)
            {
                if (foreground.DynamicColors != null)
                {
                    foreach (var dynamicColorColumn in foreground.DynamicColors)
                    {
                        if (dynamicColorColumn.Color is ImageBrush)
                        {
                            ((ImageBrush)dynamicColorColumn.Color).ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(dynamicColorColumn.PathPicture));
                        }
                    }
                }
            }

            // Both brush expressions must be non-null at this point.
            background.Expression.Container = container;
            foreground.Expression.Container = container;
        }

        /// <summary>
        /// Undoes the container links set by LoadComponentData. Image brushes are left as they are.
        /// </summary>
        public void CleanContainer()
        {
            isVisible.Container = null;
            if (graphicObject != null)
            {
                graphicObject.CleanContainer();
            }

            foreground.Expression.Container = null;
            background.Expression.Container = null;
        }

        /// <summary>
        /// Raises no change events.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                if (index == value)
                    return;

                index = value;
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            // Lock-free subscribe: the loop retries the compare-exchange until the field did not
            // change between read and write, so concurrent adds are not lost.
            add
            {
                PropertyChangingEventHandler current, original, combined;
                current = propertyChanging;
                do
                {
                    original = current;
                    combined = (PropertyChangingEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanging, combined, original);
                } while (current != original);
            }
            remove
            {
                PropertyChangingEventHandler current, original, combined;
                current = propertyChanging;
                do
                {
                    original = current;
                    combined = (PropertyChangingEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanging, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// Raises PropertyChanging only when there are subscribers.
        /// </summary>
        protected void SetChanging(string propertyName)
        {
            if (propertyChanging != null)
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }
        /// <summary>
        /// Re-raises a child's change under this item's property name, so "IsVisible", "Background"
        /// or "Foreground" replaces whatever name the child reported. Any other sender is ignored.
        /// </summary>
        protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == isVisible)
            {
                SetChanging("IsVisible");
                return;
            }
            else if (obj == background)
            {
                SetChanging("Background");
                return;
            }
            else if (obj == foreground)
            {
                SetChanging("Foreground");
                return;
            }
        }

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Any existing entry with
        /// the same method is removed first, so registering the same handler twice leaves one
        /// entry.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (propertyChanging != null)
                UnregisterOnPropertyChanging(handler);

            PropertyChanging += handler;
        }
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChanging == null)
                return;

            // Works over a copy of the invocation list and removes every entry whose Method
            // matches, whatever its target. Handlers for the same method on two different objects
            // therefore remove each other.
            var invocationList = propertyChanging.GetInvocationList();

            for (int k = 0; k < invocationList.Length; k++)
            {
                var registered = invocationList[k];
                if (registered.Method == handler.Method)
                    PropertyChanging -= (PropertyChangingEventHandler)registered;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Same compare-exchange retry loop as PropertyChanging, applied to propertyChanged.
            add
            {
                PropertyChangedEventHandler current = propertyChanged, original, combined;
                do
                {
                    original = current;
                    combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged, original, combined;

                do
                {
                    original = current;
                    combined = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, combined, original);
                } while (current != original);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A visibility change is applied to the viewer at once. The column position comes from
        /// IndexOf in the config's ColumnsFields, which uses Equals, so it depends on Path and
        /// ItemID. It relies on LoadComponentData having set isVisible.Container to the
        /// MultiTagViewer.
        /// </summary>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == isVisible)
            {
                var container = (obj as GExpr).Container as MultiTagViewer;
                container.SetColumnVisibility(container.Config.ColumnsFields.IndexOf(this), isVisible.ExpressionBool);

                OnPropertyChanged("IsVisible");
                return;
            }
            else if (obj == background)
            {
                OnPropertyChanged("Background");
                return;
            }
            else if (obj == foreground)
            {
                OnPropertyChanged("Foreground");
                return;
            }
        }

        /// <summary>
        /// Same rules as RegisterOnPropertyChanging: no-op while validating, and one entry per
        /// method.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (propertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged == null)
                return;

            int i = 0;

            Delegate[] un;
            un = propertyChanged.GetInvocationList();

            Delegate d;
            while (i < un.Length)
            {
                d = un[i];
                if (d.Method == handler.Method)
                    PropertyChanged -= (PropertyChangedEventHandler)d;

                i++;
            }
        }
        /// <summary>
        /// Image and Combobox columns report no background, and only Image columns report no
        /// foreground.
        /// </summary>
        public bool HasBackground
        {
            get
            {
                return ColumnType != "Image" && ColumnType != "Combobox";
            }
        }

        public bool HasForeground
        {
            get
            {
                return ColumnType != "Image";
            }
        }

        public string ColumnType
        {
            // With no graphic object the column counts as "Text".
            get
            {
                if (GraphicObject != null)
                    return GraphicObject.ObjectType;

                return "Text";
            }

            // Null is ignored. A different type raises "MTVConfig" as the changing name, and the
            // same type as the current graphic object returns before any swap.
            set
            {
                if (value == null)
                    return;

                if (ColumnType != value)
                {
                    if (!InUndoRedo)
                        SetChanging("MTVConfig");
                }

                if (GraphicObject != null && GraphicObject.ObjectType == value)
                    return;

                IItemGraphicObject io;
                // Any unrecognized type string falls back to a text item.
                if (value == StringTable.ItemObject_Button)
                    io = new GItemButton();
                else if (value == StringTable.ItemObject_CheckBox)
                    io = new GItemCheckBox();
                else if (value == StringTable.ItemObject_Image)
                    io = new GItemImage();
                else if (value == StringTable.ItemObject_Combobox)
                    io = new GItemComboBox();
                else
                    io = new GItemText();

                _ = io.Component;
                // The new instance supplies only its type. The current GraphicObject is cloned
                // into that type so its settings carry over, which requires GraphicObject to be
                // non-null here. Assigning it clears both brushes' IsDynamic and rewires
                // notifications.
                io = GraphicObject.Clone(io.GetType()) as IItemGraphicObject;
                GraphicObject = io;

                OnPropertyChanged("HasBackground");
                OnPropertyChanged("HasForeground");
            }
        }
    }
}
