/*
 * Works out how big a user object is from its contents, and routes its property change
 * notifications. GetObjectsBoundingBox merges the rotated corner boxes that GetRotatedBoundingBox
 * computes for each item. GetSize either measures the canvas children directly or loads the
 * template document on first use and measures its items, falling back to 100 by 100.
 * ProcessPropertyChanging turns changes in owned sub-objects into named property changes of this
 * object. ProcessPropertyChanged queues handling on the dispatcher at runtime unless
 * ForceProcessPropertyChanged is set.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;


namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region TemplateDocument

        public static (double X, double Y, double XBottom, double YBottom) GetObjectsBoundingBox(ReadOnlyCollection<IGraphicObject> items)
        {
            // Starting at the opposite infinities lets the first counted item set all four values.
            // If no item counts, the minimum stays above the maximum, and GetSize checks for that.
            double topLeftX = double.PositiveInfinity, topLeftY = double.PositiveInfinity, bottomRightX = double.NegativeInfinity, bottomRightY = double.NegativeInfinity;
            // The first item in the collection is never counted, whatever it is.
            foreach (var item in items.Skip(1))
            {
                // Items without a location or size add nothing to the box.
                if (item.Location != null && item.Size != null)
                {
                    var (topLeftXCurrent, topLeftYCurrent, bottomRightXCurrent, bottomRightYCurrent) = GetRotatedBoundingBox(item);
                    topLeftX = Math.Min(topLeftXCurrent, topLeftX);
                    topLeftY = Math.Min(topLeftYCurrent, topLeftY);
                    bottomRightX = Math.Max(bottomRightXCurrent, bottomRightX);
                    bottomRightY = Math.Max(bottomRightYCurrent, bottomRightY);
                }
            }

            return (topLeftX, topLeftY, bottomRightX, bottomRightY);
        }

        /// <summary>
        /// Return real min and max X and Y of object with rotation
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static (double X, double Y, double XBottom, double YBottom) GetRotatedBoundingBox(IGraphicObject item)
        {
            // The pivot is the centre of the unrotated rectangle.
            var center = new Point(item.Location._Left + item.Size._Width / 2d, item.Location._Top + item.Size._Height / 2d);
            var leftTop = new Point(item.Location._Left, item.Location._Top);
            var rightTop = new Point(item.Location._Left + item.Size._Width, item.Location._Top);
            var leftBottom = new Point(item.Location._Left, item.Location._Top + item.Size._Height);
            var rightBottom = new Point(item.Location._Left + item.Size._Width, item.Location._Top + item.Size._Height);

            // For a transform group only its first child is read. A null transform counts as the
            // identity.
            var transform = item.Component.RenderTransform is TransformGroup
                ? (item.Component.RenderTransform as TransformGroup).Children[0]
                : item.Component.RenderTransform ?? Transform.Identity;

            // Any transform that is not a RotateTransform gives a null here, so the angle is 0 and
            // the box equals the unrotated rectangle.
            var rotation = transform as RotateTransform;

            // For example, a 10x20 item at (0,0) rotated 90 degrees about (5,10) maps its corners
            // to give X from -5 to 15 and Y from 5 to 15, a box 20 wide and 10 tall.
            var matrix = new RotateTransform(rotation?.Angle ?? 0, center.X, center.Y);
            leftTop = matrix.Transform(leftTop);
            rightTop = matrix.Transform(rightTop);
            leftBottom = matrix.Transform(leftBottom);
            rightBottom = matrix.Transform(rightBottom);

            // Taking the minimum and maximum of the four turned corners gives the axis-aligned box
            // that encloses the rotated item.
            var realX = Math.Min(Math.Min(leftTop.X, rightTop.X), Math.Min(leftBottom.X, rightBottom.X));
            var realY = Math.Min(Math.Min(leftTop.Y, rightTop.Y), Math.Min(leftBottom.Y, rightBottom.Y));
            var realBottomX = Math.Max(Math.Max(leftTop.X, rightTop.X), Math.Max(leftBottom.X, rightBottom.X));
            var realBottomY = Math.Max(Math.Max(leftTop.Y, rightTop.Y), Math.Max(leftBottom.Y, rightBottom.Y));

            return (realX, realY, realBottomX, realBottomY);
        }

        private (double X, double Y, double XBottom, double YBottom) GetDocumentBoundingBox()
        {
            // Uses the loaded template's items when there are any, otherwise this object's own
            // child objects.
            return GetObjectsBoundingBox((TemplateDocument != null) ? TemplateDocument.Items : childObjects.ToList().AsReadOnly());
        }

        public GSize GetSize(bool canvasChildren = false)
        {
            double? minX = null, maxX = null, minY = null, maxY = null;

            if (canvasChildren)
            {
                // This path reads the canvas positions directly and takes no account of rotation.
                foreach (FrameworkElement item in canvas.Children)
                {
                    double width = item.Width;
                    double height = item.Height;
                    // For point-based objects the size comes from the object in Tag rather than
                    // from the element's Width and Height.
                    if (item.Tag is AbstractGObjectWithPoints)
                    {
                        width = ((AbstractGObjectWithPoints)item.Tag).getWidth();
                        height = ((AbstractGObjectWithPoints)item.Tag).getHeight();
                    }
                    if (!minX.HasValue || Canvas.GetLeft(item) < minX) minX = Canvas.GetLeft(item);
                    if (!maxX.HasValue || Canvas.GetLeft(item) + width > maxX) maxX = Canvas.GetLeft(item) + width;

                    if (!minY.HasValue || Canvas.GetTop(item) < minY) minY = Canvas.GetTop(item);
                    if (!maxY.HasValue || Canvas.GetTop(item) + height > maxY) maxY = Canvas.GetTop(item) + height;
                }

                // Only X is checked because any child sets all four values at once. An empty
                // canvas yields 100x100.
                if (minX.HasValue && maxX.HasValue)
                    return new GSize() { _Width = (int)(maxX.Value - minX.Value), _Height = (int)(maxY.Value - minY.Value) };
                else
                    return new GSize() { _Width = 100, _Height = 100 };
            }

            // Loads the template file named after the parent once. After that TemplateDocument is
            // non-null, so later calls reuse it.
            if (templateParent != null && !string.IsNullOrEmpty(templateParent.ParentName)
                && TemplateDocument == null)
                TemplateDocument = new GDocument(true).Open(Paths.TemplatesPath + templateParent.ParentName + ".tplt") as GDocument;

            var (x, y, xBottom, yBottom) = GetDocumentBoundingBox();
            // Rejects the inverted infinite box returned when no item was counted.
            if (x <= xBottom && y <= yBottom)
            {
                minX = x; minY = y; maxX = xBottom; maxY = yBottom;
            }

            // The int casts truncate, so a width of 20.7 becomes 20.
            if (minX.HasValue && maxX.HasValue)
                return new GSize() { _Width = (int)(maxX.Value - minX.Value), _Height = (int)(maxY.Value - minY.Value) };
            else
                return new GSize() { _Width = 100, _Height = 100 };
        }

        #endregion TemplateDocument


        #region ProcessPropertyChanging - ProcessPropertyChanged

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // While notifications are suppressed or an undo/redo is replaying, changes are not
            // recorded.
            if (isNotificationSuppressed)
                return;

            if (InUndoRedo)
                return;

            // Changes raised by owned sub-objects are reported under this object's own property
            // names, so undo tracks them here.
            if (obj == objectTags)
            {
                SetChanging("ObjectTags");
                return;
            }
            else if (obj == backgroundBrush)
            {
                SetChanging("UserObjectBackground");
                return;
            }
            else if (obj == backgroundBrush.Expression)
            {
                SetChanging("UserObjectBackground");
                return;
            }
            else if (obj == _RunOnTagChangedScriptOnBeggining)
            {
                SetChanging("UORunOnTagChangedScriptOnBeggining");
                return;
            }

            if (e.PropertyName == "SelectedIndex")
            {
                // A compound undo is opened on the enclosing GView only when none is already open.
                // The flag records whether this object opened it.
                isCompoundUndoActive = false;

                var parent = WPFHelpers.WPFHelper.GetVisualParent<GView>(Component);
                if (parent != null && !parent.IsCompoundindDo)
                {
                    parent.BeginCompoundDo();
                    isCompoundUndoActive = true;
                }

                // A SelectedIndex change is recorded as a Width change plus a UOStretch change.
                base.ProcessPropertyChanging(obj, new PropertyChangingEventArgs("Width"));
                SetChanging("UOStretch");
                return;
            }

            if (obj == Size)
            {
                // When resizing is not allowed, Size changes are dropped without being recorded.
                if (CanResize)
                    base.ProcessPropertyChanging(obj, e);
                return;
            }

            base.ProcessPropertyChanging(obj, e);
        }

        /// <summary>
        /// When true, property changes are handled synchronously even at runtime.
        /// </summary>
        [Browsable(false)]
        public bool ForceProcessPropertyChanged
        {
            get { return forceNotify; }
            set { forceNotify = value; }
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (!ForceProcessPropertyChanged)
            {
                // At runtime handling is queued on the dispatcher and runs later. With no
                // dispatcher the change is ignored.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    var dispatcher = DispatcherObject;
                    if (dispatcher == null)
                        return;
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        HandleSelfPropertyChanged(obj, e);
                    }));

                    return;
                }
            }

            // At design time, or when forced, the change is handled immediately on the calling
            // thread.
            HandleSelfPropertyChanged(obj, e);
        }
        #endregion ProcessPropertyChanging - ProcessPropertyChanged

    }
}
