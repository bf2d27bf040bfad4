/*
 * Lays out an inner canvas, ChildCanvas, inside a parent ScrollViewer, and checks graphic-object
 * edits against the space around that canvas. When SizeWidthToContent or SizeHeightToContent is
 * set, MeasureOverride finds the bounding box of each child after its rotation and translation.
 * From these boxes it builds margins around ChildCanvas, up to one canvas width or height per
 * side, so that drawn content beyond the canvas edge can still be scrolled to. The public Validate
 * methods use the same rotated-box math to accept or reject a move, resize, point drag or
 * rotation. A change is accepted when the resulting box stays within one canvas size of each edge.
 * Static flags shared by every instance (CanShrink, AdjustScroll, IsMoving, IsScrolling) steer how
 * margins and scroll offsets change between measure passes.
 */
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Controls
{
    /// <summary>
    /// Canvas that can report a desired size larger than ChildCanvas by surrounding it with
    /// computed margins, and that validates edits against the same extended area.
    /// </summary>
    public class DynamicCanvas : Canvas
    {
        #region Properties
        /// <summary>
        /// Defaults to false, so by default no content-driven margins are computed and
        /// MeasureOverride falls back to plain Canvas measuring.
        /// </summary>
        public static readonly DependencyProperty SizeWidthToContentProperty = DependencyProperty.Register("SizeWidthToContent", typeof(bool), typeof(DynamicCanvas), new PropertyMetadata(false, SizeWidthToContentPropChanged));
        public bool SizeWidthToContent
        {
            get => (bool)GetValue(SizeWidthToContentProperty);
            set
            {
                SetValue(SizeWidthToContentProperty, value);
            }
        }
        /// <summary>
        /// Static change callback registered in the metadata; it casts the owner and forwards the
        /// old and new values to the overridable instance hook.
        /// </summary>
        private static void SizeWidthToContentPropChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (DynamicCanvas)d;
            var oldPropValue = (bool)e.OldValue;
            var newPropValue = (bool)e.NewValue;
            obj.OnSizeWidthToContentPropertyChanged(oldPropValue, newPropValue);
        }
        /// <summary>
        /// Any change re-runs Invalidate, which picks measure or arrange from the current flag
        /// values.
        /// </summary>
        protected virtual void OnSizeWidthToContentPropertyChanged(bool oldValue, bool newValue)
        {
            Invalidate();
        }

        public static readonly DependencyProperty SizeHeightToContentProperty = DependencyProperty.Register("SizeHeightToContent", typeof(bool), typeof(DynamicCanvas), new PropertyMetadata(false, SizeHeightToContentPropChanged));
        public bool SizeHeightToContent
        {
            get => (bool)GetValue(SizeHeightToContentProperty);
            set
            {
                SetValue(SizeHeightToContentProperty, value);
            }
        }

        /// <summary>
        /// Static callback for SizeHeightToContent; it mirrors the width callback and forwards to
        /// the virtual hook below.
        /// </summary>
        private static void SizeHeightToContentPropChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (DynamicCanvas)d;
            var oldPropValue = (bool)e.OldValue;
            var newPropValue = (bool)e.NewValue;
            obj.OnSizeHeightToContentPropertyChanged(oldPropValue, newPropValue);
        }
        protected virtual void OnSizeHeightToContentPropertyChanged(bool oldValue, bool newValue)
        {
            Invalidate();
        }
        /// <summary>
        /// Static, so it is shared by every DynamicCanvas. When true, each measure pass adds 20
        /// pixels of padding to the margins; when false, the margins are kept from shrinking below
        /// the previous pass.
        /// </summary>
        public static bool CanShrink { get; set; } = true;
        /// <summary>
        /// One-shot request, cleared by the next MeasureOverride that sees it, to scroll back by
        /// however much the top or left margin shrank.
        /// </summary>
        public static bool AdjustScroll { get; set; } = false;
        /// <summary>
        /// Read only in the non-shrinking branch of MeasureOverride, together with IsScrolling, to
        /// decide whether to compensate scroll offsets when the top or left margins grow.
        /// </summary>
        public static bool IsMoving { get; set; } = false;
        public static bool IsScrolling { get; set; } = false;
        /// <summary>
        /// Last vertical offset MeasureOverride asked the ScrollViewer to scroll to when
        /// compensating for a grown top margin.
        /// </summary>
        private double expectedScrollVertical;
        public double ExpectedScrollVertical
        {
            get => expectedScrollVertical;
            set => expectedScrollVertical = value;
        }
        private double expectedScrollHorizontal;
        public double ExpectedScrollHorizontal
        {
            get => expectedScrollHorizontal;
            set => expectedScrollHorizontal = value;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Sizing to content changes the desired size, which only a measure pass recomputes;
        /// InvalidateMeasure also leads to a new arrange. Without content sizing, only the
        /// positions of the children need refreshing.
        /// </summary>
        public void Invalidate()
        {
            if (SizeHeightToContent || SizeWidthToContent)
            {
                InvalidateMeasure();
                return;
            }

            InvalidateArrange();
        }
        /// <summary>
        /// Canvas whose children are measured and whose Margin receives the computed offsets; when
        /// unset the control treats itself as that canvas.
        /// </summary>
        private Canvas childCanvas = null;
        public Canvas ChildCanvas
        {
            get
            {
                return childCanvas ?? this;
            }
            set
            {
                childCanvas = value;
            }
        }
        /// <summary>
        /// Margins from the previous measure pass, captured before the current pass resets the
        /// accumulators, so growth and shrinkage can be measured against them.
        /// </summary>
        private double previousOffsetLeft;
        private double previousOffsetRight;
        private double previousOffsetTop;
        private double previousOffsetBottom;
        /// <summary>
        /// Accumulated left margin for the current measure pass; it is reset directly on the field
        /// because the property setter can only raise it.
        /// </summary>
        private double offsetOriginToPixelLeft;
        /// <summary>
        /// Max-only accumulator: it stores the magnitude of a negative left coordinate and keeps
        /// the largest seen. For example, lefts of -30 and then -10 leave 30.
        /// </summary>
        private double OffsetOriginToPixelLeft
        {
            get => offsetOriginToPixelLeft;
            set
            {
                if (Math.Abs(value) > offsetOriginToPixelLeft)
                    offsetOriginToPixelLeft = Math.Abs(value);
            }
        }
        private double offsetOriginToPixelTop;
        private double OffsetOriginToPixelTop
        {
            get => offsetOriginToPixelTop;
            set
            {
                if (Math.Abs(value) > offsetOriginToPixelTop)
                    offsetOriginToPixelTop = Math.Abs(value);
            }
        }
        /// <summary>
        /// Accumulated right margin; the setter compares the raw value, so only positive values
        /// larger than the current one replace it.
        /// </summary>
        private double offsetOriginToPixelRight;
        private double OffsetOriginToPixelRight
        {
            get => offsetOriginToPixelRight;
            set
            {
                if (value > offsetOriginToPixelRight)
                    offsetOriginToPixelRight = Math.Abs(value);
            }
        }
        private double offsetOriginToPixelBottom;
        private double OffsetOriginToPixelBottom
        {
            get => offsetOriginToPixelBottom;
            set
            {
                if (value > offsetOriginToPixelBottom)
                    offsetOriginToPixelBottom = Math.Abs(value);
            }
        }
        /// <summary>
        /// Computes the margins around ChildCanvas from its children and returns margin plus canvas
        /// size as the desired size. It also nudges the ScrollViewer so visible content does not
        /// jump when margins change. It casts Parent to ScrollViewer, so the control is expected to
        /// sit directly inside one whenever content sizing is on.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // Children are measured without limits, as a Canvas does, so their desired sizes are
            // not clipped by this control.
            var infinite = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

            // Snapshot the last pass before resetting; the shrink guard and the scroll adjustments
            // later in this method compare against these values.
            previousOffsetLeft = offsetOriginToPixelLeft;
            previousOffsetRight = offsetOriginToPixelRight;
            previousOffsetTop = offsetOriginToPixelTop;
            previousOffsetBottom = offsetOriginToPixelBottom;

            // Written to the fields, not the properties, because the max-only setters could never
            // lower the values back to zero.
            offsetOriginToPixelLeft = 0d;
            offsetOriginToPixelRight = 0.0;
            offsetOriginToPixelTop = 0.0;
            offsetOriginToPixelBottom = 0.0;

            // With neither flag set the pass behaves like a normal Canvas, and ChildCanvas.Margin
            // is left as it was.
            if (SizeHeightToContent == false && SizeWidthToContent == false)
            {
                return base.MeasureOverride(constraint);
            }

            foreach (var item in base.Children)
            {
                (item as UIElement).Measure(infinite);
            }

            var scroll = Parent as ScrollViewer;
            var index = 0;

            // Only ChildCanvas children affect the margins, and the one at index 0 is skipped by
            // the index > 0 test.
            foreach (UIElement element in ChildCanvas.Children)
            {
                if (element != null && index > 0)
                {
                    double left = 0d;
                    double top = 0d;
                    var size = default(Size);
                    Rect bounds;

                    // Children wrapping a graphic object through their Tag get a box computed from
                    // the object model, including its rotation about the center marker. Any other
                    // element gets the box of its visual transform relative to ChildCanvas.
                    if (element is ContentControl content && content.Tag is AbstractGObject graphicObject)
                        bounds = GetElementBoundingBox(graphicObject, ChildCanvas);
                    else
                        bounds = SetElementBoundingBox(element, new Point(0, 0), new TranslateTransform(), ChildCanvas);

                    // Convert.ToInt32 rounds to the nearest whole pixel and throws on NaN,
                    // infinity or out-of-range values. When that happens the catch leaves left and
                    // top at 0 and, if the size line was not reached, the size at 0x0, so the
                    // element adds no margin.
                    try
                    {
                        top = Convert.ToInt32(bounds.Top);
                        left = Convert.ToInt32(bounds.Left);
                        size = new Size(bounds.Width, bounds.Height);
                    }
                    catch (Exception)
                    {
                    }

                    // Three cases for horizontal overhang, shown with ChildCanvas.Width 800. An
                    // element wider than the canvas starting at left -50 with width 1000 gives
                    // left 50 and right 1000-800-50 = 150. An element at 700 with width 300 sticks
                    // out by 200 on the right. An element at -100 gives left 100.
                    if (SizeWidthToContent)
                    {
                        if (size.Width > ChildCanvas.Width && left <= 0)
                        {
                            OffsetOriginToPixelLeft = left;
                            OffsetOriginToPixelRight = size.Width - ChildCanvas.Width + left;
                        }
                        else if (left + size.Width - ChildCanvas.Width > OffsetOriginToPixelRight && left > ChildCanvas.Width - size.Width)
                        {
                            // An element starting past the right edge gets a right margin equal to
                            // how far it ends past that edge. For example left 900 with width 100
                            // gives 200, capped at one canvas width once the end reaches twice the
                            // width: left 1700 with width 100 ends at 1800, which is at least
                            // 1600, so the right margin is 800.
                            if (left > ChildCanvas.Width)
                            {
                                if (left + size.Width < ChildCanvas.Width * 2)
                                    OffsetOriginToPixelRight = left + size.Width - ChildCanvas.Width;
                                else
                                    OffsetOriginToPixelRight = ChildCanvas.Width;
                            }
                            else if (left + size.Width > ChildCanvas.Width)
                                OffsetOriginToPixelRight = left + size.Width - ChildCanvas.Width;
                            else
                                OffsetOriginToPixelRight = left;
                        }
                        else if (left < OffsetOriginToPixelLeft && left < 0)
                        {
                            // The stored left margin is never negative, so any negative left
                            // passes the test above. The overhang is capped at one canvas width,
                            // matching the band that ValidatePointsInView allows.
                            if (left < -ChildCanvas.Width)
                                OffsetOriginToPixelLeft = -ChildCanvas.Width;
                            else
                                OffsetOriginToPixelLeft = left;
                        }
                    }

                    // Vertical counterpart of the width logic, using top and height against
                    // ChildCanvas.Height with the same three cases and caps.
                    if (SizeHeightToContent)
                    {
                        if (size.Height > ChildCanvas.Height & top <= 0)
                        {
                            OffsetOriginToPixelTop = top;
                            OffsetOriginToPixelBottom = size.Height - ChildCanvas.Height + top;
                        }
                        else if (top + size.Height - ChildCanvas.Height > OffsetOriginToPixelBottom && top > ChildCanvas.Height - size.Height)
                        {
                            if (top > ChildCanvas.Height)
                            {
                                if (top + size.Height < ChildCanvas.Height * 2)
                                    OffsetOriginToPixelBottom = top + size.Height - ChildCanvas.Height;
                                else
                                    OffsetOriginToPixelBottom = ChildCanvas.Height;
                            }
                            else if (top + size.Height > ChildCanvas.Height)
                                OffsetOriginToPixelBottom = top + size.Height - ChildCanvas.Height;
                            else
                                OffsetOriginToPixelBottom = top;
                        }
                        else if (top < OffsetOriginToPixelTop && top < 0)
                        {
                            if (top < -ChildCanvas.Height)
                                OffsetOriginToPixelTop = -ChildCanvas.Height;
                            else
                                OffsetOriginToPixelTop = top;
                        }
                    }
                }
                // The counter advances for null entries too, so only the very first slot is
                // excluded.
                index++;
            }

            // Padding step. The setters raise a margin when value + 20 exceeds it, so each += 20
            // here takes effect.
            if (CanShrink)
            {
                // With a visible horizontal scroll bar, a side already holding an overhang gains
                // 20 pixels. A zero side gains 20 when the other side is non-zero or
                // ScrollableWidth is non-negative. Left is handled first, so right then sees the
                // padded left. For example left 50 and right 0 become 70 and 20.
                if (scroll.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    if (OffsetOriginToPixelLeft > 0.0 || (OffsetOriginToPixelLeft == 0.0 && (OffsetOriginToPixelRight > 0.0 || scroll.ScrollableWidth >= 0)))
                        OffsetOriginToPixelLeft += 20;

                    if (OffsetOriginToPixelRight > 0.0 || (OffsetOriginToPixelRight == 0.0 && (OffsetOriginToPixelLeft > 0.0 || scroll.ScrollableWidth >= 0)))
                        OffsetOriginToPixelRight += 20;
                }
                else
                {
                    // Without a horizontal scroll bar, only sides with no overhang get the
                    // 20-pixel pad; sides that already have a margin keep it unchanged.
                    if (OffsetOriginToPixelLeft == 0.0)
                        OffsetOriginToPixelLeft += 20;

                    if (OffsetOriginToPixelRight == 0.0)
                        OffsetOriginToPixelRight += 20;
                }

                // Same padding rules on the vertical axis, using the vertical scroll bar and
                // ScrollableHeight.
                if (scroll.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    if (OffsetOriginToPixelTop > 0.0 || (OffsetOriginToPixelTop == 0.0 && (OffsetOriginToPixelBottom > 0.0 || scroll.ScrollableHeight >= 0)))
                        OffsetOriginToPixelTop += 20;

                    if (OffsetOriginToPixelBottom > 0.0 || (OffsetOriginToPixelBottom == 0.0 && (OffsetOriginToPixelTop > 0.0 || scroll.ScrollableHeight >= 0)))
                        OffsetOriginToPixelBottom += 20;
                }
                else
                {
                    if (OffsetOriginToPixelTop == 0.0)
                        OffsetOriginToPixelTop += 20;

                    if (OffsetOriginToPixelBottom == 0.0)
                        OffsetOriginToPixelBottom += 20;
                }
            }
            else
            {
                // Non-shrinking mode: when the control is already wider than the new total, last
                // pass's margins are offered again. Because the setters are max-only, each
                // previous value wins only where it is larger.
                if (ActualWidth > OffsetOriginToPixelLeft + ChildCanvas.Width + OffsetOriginToPixelRight)
                {
                    OffsetOriginToPixelLeft = previousOffsetLeft;
                    OffsetOriginToPixelRight = previousOffsetRight;
                }

                if (ActualHeight > OffsetOriginToPixelTop + ChildCanvas.Height + OffsetOriginToPixelBottom)
                {
                    OffsetOriginToPixelTop = previousOffsetTop;
                    OffsetOriginToPixelBottom = previousOffsetBottom;
                }

                // While an object is being moved, and not during a scroll, a grown top or left
                // margin shifts content down or right. The scroll offset is advanced by the growth
                // so the content stays still on screen.
                if (IsMoving && IsScrolling == false)
                {
                    if (OffsetOriginToPixelTop > previousOffsetTop)
                    {
                        // Example: previous top 20, new top 70 and VerticalOffset 100 give a
                        // requested offset of 150; the value is also kept in
                        // ExpectedScrollVertical.
                        ExpectedScrollVertical = scroll.VerticalOffset + OffsetOriginToPixelTop - previousOffsetTop;
                        scroll.ScrollToVerticalOffset(ExpectedScrollVertical);
                    }

                    if (OffsetOriginToPixelLeft > previousOffsetLeft)
                    {
                        ExpectedScrollHorizontal = scroll.HorizontalOffset + OffsetOriginToPixelLeft - previousOffsetLeft;
                        scroll.ScrollToHorizontalOffset(ExpectedScrollHorizontal);
                    }

                    // Growth on the bottom or right does not move existing content, so the current
                    // offset is only requested again rather than changed.
                    if (OffsetOriginToPixelBottom > previousOffsetBottom)
                        scroll.ScrollToVerticalOffset(scroll.VerticalOffset);

                    if (OffsetOriginToPixelRight > previousOffsetRight)
                        scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset);
                }
            }

            // Static flag shared by every instance; it is cleared before use so only this one pass
            // scrolls back.
            if (AdjustScroll)
            {
                AdjustScroll = false;

                // A shrunken top margin pulls content up, so the offset is reduced by the same
                // amount. For example previous 70, new 20 and offset 150 scroll to 100.
                if (OffsetOriginToPixelTop < previousOffsetTop)
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset - previousOffsetTop + OffsetOriginToPixelTop);

                if (OffsetOriginToPixelLeft < previousOffsetLeft)
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - previousOffsetLeft + OffsetOriginToPixelLeft);
            }

            if (OffsetOriginToPixelLeft > this.ChildCanvas.Width + 20)
            {
                OffsetOriginToPixelLeft = this.ChildCanvas.Width + 20;
            }

            if (OffsetOriginToPixelRight > this.ChildCanvas.Width + 20)
            {
                OffsetOriginToPixelRight = this.ChildCanvas.Width + 20;
            }

            if (OffsetOriginToPixelTop > this.ChildCanvas.Height + 20)
            {
                OffsetOriginToPixelTop = this.ChildCanvas.Height + 20;
            }

            if (OffsetOriginToPixelBottom > this.ChildCanvas.Height + 20)
            {
                OffsetOriginToPixelBottom = this.ChildCanvas.Height + 20;
            }

            // Applying the margins to ChildCanvas places it inside this control; when ChildCanvas
            // is this control itself, its own Margin is set.
            ChildCanvas.Margin = new Thickness(OffsetOriginToPixelLeft, OffsetOriginToPixelTop, OffsetOriginToPixelRight, OffsetOriginToPixelBottom);

            // Desired size is margins plus the explicit ChildCanvas size. For example margins 70
            // and 20 around an 800-wide canvas request 890.
            return new Size(OffsetOriginToPixelLeft + ChildCanvas.Width + OffsetOriginToPixelRight, OffsetOriginToPixelTop + ChildCanvas.Height + OffsetOriginToPixelBottom);
        }
        /// <summary>
        /// Scrolls so the given point sits 20 pixels inside the top-left corner, the same 20 used
        /// as margin padding. For example (300, 200) scrolls to offsets 280 and 180.
        /// </summary>
        public void ChangeFocus(ScrollViewer scroll, Point zero)
        {   
            if (scroll == null)
                return;

            scroll.ScrollToVerticalOffset(zero.Y - 20);
            scroll.ScrollToHorizontalOffset(zero.X - 20);
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Checks a drag of a single vertex by the given deltas and zeroes both deltas when the
        /// result would leave the allowed band, so the caller can apply them unchanged. pointIndex
        /// must address a vertex of a Line (two endpoints), Polyline or Polygon; for any other
        /// shape the list stays empty and indexing throws.
        /// </summary>
        public bool ValidatePointPosition(AbstractGObjectWithPoints graphicObject, int pointIndex, ref double deltaHorizontal, ref double deltaVertical)
        {
            var shape = graphicObject.ContentControlComponent as Shape;
            var vertices = new List<Point>();
            if (shape is Line)
            {
                vertices.Add(new Point((shape as Line).X1, (shape as Line).Y1));
                vertices.Add(new Point((shape as Line).X2, (shape as Line).Y2));
            }
            else if (shape is Polyline)
            {
                vertices = (shape as Polyline).Points.ToList();
            }
            else if (shape is Polygon)
            {
                vertices = (shape as Polygon).Points.ToList();
            }

            // Point is a struct, so the moved copy has to be written back into the list for the
            // new position to count.
            var point = vertices[pointIndex];
            point.X += deltaHorizontal;
            point.Y += deltaVertical;
            vertices[pointIndex] = point;

            var center = graphicObject.CenterMarker;
            var angleTransform = graphicObject.GAngle.AngleTranslateTransform;
            // The rotation pivot is the center marker turned into absolute coordinates from the
            // object's current location and size.
            var move = new Point(center.GetAbsolutePositionX(graphicObject.Location._Left, graphicObject.Size._Width), center.GetAbsolutePositionY(graphicObject.Location._Top, graphicObject.Size._Height));
            var angle = graphicObject.GAngle.DoubleAngle;
            // The moved vertex list is rotated by the current angle about that pivot and boxed,
            // then tested against the band around ChildCanvas.
            var r = GetBoundingBoxFromPoints(angle, move, angleTransform, vertices);

            ViewEdge viewConflict;
            var result = ValidatePointsInView(r, out viewConflict);
            if (!result)
            {
                deltaHorizontal = 0;
                deltaVertical = 0;
            }
            return result;
        }
        /// <summary>
        /// Checks a move of a whole object by the given deltas. When it fails, it rewrites the
        /// deltas so the object lands exactly on the band edge it crossed. Conflicts are recorded
        /// into edges when that dictionary is supplied.
        /// </summary>
        public bool ValidateObjectLocation(IGraphicObject graphicObject, ref double deltaHorizontal, ref double deltaVertical, ref Dictionary<ViewEdge, bool> edges)
        {
            ViewEdge viewConflict = ViewEdge.None;
            // The vertices already include the deltas, so the rotated box below reflects the
            // proposed position.
            var vertices = GetObjectMoveVertices(graphicObject, deltaHorizontal, deltaVertical);

            Rect r = Rect.Empty;
            // Objects without their own point lists start from their unrotated rectangle at the
            // new position.
            if (!(graphicObject is AbstractGObjectWithPoints))
            {
                r = new Rect(graphicObject.Location._Left + deltaHorizontal, graphicObject.Location._Top + deltaVertical, graphicObject.Size._Width, graphicObject.Size._Height);
            }
            // Rotatable objects replace that rectangle with the box of the rotated corners or
            // points, with the pivot recomputed at the moved location.
            if (graphicObject is AbstractGObjectWithActionRotatable g)
            {
                var center = g.CenterMarker;
                var angleTransform = g.GAngle.AngleTranslateTransform;
                var move = new Point(center.GetAbsolutePositionX(g.Location._Left + deltaHorizontal, g.Size._Width), center.GetAbsolutePositionY(g.Location._Top + deltaVertical, g.Size._Height));
                var angle = g.GAngle.DoubleAngle;
                r = GetBoundingBoxFromPoints(angle, move, angleTransform, vertices);
            }

            // Current bounds, before the move, used below to compute how far the object may still
            // travel.
            var bounds = GetElementBoundingBox(graphicObject as AbstractGObject, ChildCanvas);

            var result = ValidatePointsInView(r, out viewConflict);

            // The key is the whole combined flag value, so a corner conflict is stored under
            // Left|Top rather than under each edge; the indexer adds or overwrites.
            if (edges != null && viewConflict != ViewEdge.None)
            {
                edges[viewConflict] = true;
            }
            if (!result)
            {
                // Left takes precedence over Right and Top over Bottom, since each pair is an
                // else-if.
                if ((viewConflict & ViewEdge.Left) != 0)
                {
                    // Moves the left edge to -ActualWidth. For example ActualWidth 800 and
                    // bounds.Left -700 give a delta of -100.
                    deltaHorizontal = -ChildCanvas.ActualWidth - bounds.Left;
                }
                else if ((viewConflict & ViewEdge.Right) != 0)
                {
                    // Moves the right edge to twice the canvas width; a right edge at 1550 on an
                    // 800 canvas gets a delta of 50.
                    deltaHorizontal = 2 * ChildCanvas.ActualWidth - bounds.BottomRight.X;
                }
                if ((viewConflict & ViewEdge.Top) != 0)
                {
                    deltaVertical = -ChildCanvas.ActualHeight - bounds.Top;
                }
                else if ((viewConflict & ViewEdge.Bottom) != 0)
                {
                    deltaVertical = 2 * ChildCanvas.ActualHeight - bounds.BottomRight.Y;
                }
            }
            return result;
        }
        /// <summary>
        /// Checks a proposed resize or relocation without changing anything. The four corners of
        /// the new rectangle are rotated about the center marker placed for the new size, and only
        /// the band test result is returned.
        /// </summary>
        public bool ValidateObjectSizeLocation(IGraphicObject graphicObject, double newLeft, double newTop, double newWidth, double newHeight)
        {
            ViewEdge viewConflict;
            var vertices = new List<Point>
            {
                new Point { X = newLeft, Y = newTop },
                new Point { X = newLeft + newWidth, Y = newTop },
                new Point { X = newLeft, Y = newTop + newHeight },
                new Point { X = newLeft + newWidth, Y = newTop + newHeight }
            };
            Rect r = new Rect(newLeft, newTop, newWidth, newHeight);
            if (graphicObject is AbstractGObjectWithActionRotatable g)
            {
                var center = g.CenterMarker;
                var angleTransform = g.GAngle.AngleTranslateTransform;
                var move = new Point(center.GetAbsolutePositionX(newLeft, newWidth), center.GetAbsolutePositionY(newTop, newHeight));
                var angle = g.GAngle.DoubleAngle;
                r = GetBoundingBoxFromPoints(angle, move, angleTransform, vertices);
            }
            return ValidatePointsInView(r, out viewConflict);
        }
        /// <summary>
        /// Checks whether rotating the object to newAngle keeps its box in the band. The current
        /// vertices are rotated by the proposed angle instead of the stored one. newAngle is only
        /// read, so the caller's value is unchanged whatever the result.
        /// </summary>
        public bool ValidateObjectAngle(AbstractGObjectWithActionRotatable graphicObject, ref double newAngle)
        {
            var vertices = GetObjectMoveVertices(graphicObject, 0, 0);
            Rect r = Rect.Empty;
            if (graphicObject != null)
            {
                var center = graphicObject.CenterMarker;
                var angleTransform = graphicObject.GAngle.AngleTranslateTransform;
                var move = new Point(center.GetAbsolutePositionX(graphicObject.Location._Left, graphicObject.Size._Width), center.GetAbsolutePositionY(graphicObject.Location._Top, graphicObject.Size._Height));
                r = GetBoundingBoxFromPoints(newAngle, move, angleTransform, vertices);
            }
            ViewEdge viewConflict;
            return ValidatePointsInView(r, out viewConflict);
        }
        /// <summary>
        /// Allowed band is one ChildCanvas size beyond each side. With a width of 800, x may run
        /// from -800 to 1600. result is true exactly when no conflict flag is set.
        /// </summary>
        private bool ValidatePointsInView(Rect r, out ViewEdge viewConflict)
        {
            viewConflict = ViewEdge.None;

            var p = r.BottomRight;
            // Uses the declared Width and Height of ChildCanvas, not its actual size.
            var result = r.Left >= -this.ChildCanvas.Width && p.X <= 2 * this.ChildCanvas.Width && r.Top >= -this.ChildCanvas.Height && p.Y <= 2 * this.ChildCanvas.Height;

            // Flags accumulate, so a box crossing two edges reports both, for example Left and Top
            // together.
            if (r.Left < -this.ChildCanvas.Width)
                viewConflict |= ViewEdge.Left;

            p = r.BottomRight;
            if (p.X > 2 * this.ChildCanvas.Width)
                viewConflict |= ViewEdge.Right;

            if (r.Top < -this.ChildCanvas.Height)
                viewConflict |= ViewEdge.Top;

            p = r.BottomRight;
            if (p.Y > 2 * this.ChildCanvas.Height)
                viewConflict |= ViewEdge.Bottom;
            return result;
        }
        /// <summary>
        /// Returns the object's vertices shifted by the deltas. Objects without point lists yield
        /// their four rectangle corners, in top-left, top-right, bottom-left, bottom-right order.
        /// Point-based objects yield their shape's points, and other shapes give an empty list.
        /// </summary>
        private List<Point> GetObjectMoveVertices(IGraphicObject a, double deltaHorizontal, double deltaVertical)
        {
            var result = new List<Point>();
            if (!(a is AbstractGObjectWithPoints))
            {
                var left = a.Location._Left + deltaHorizontal;
                var top = a.Location._Top + deltaVertical;
                var width = a.Size._Width;
                var height = a.Size._Height;

                result.Add(new Point { X = left, Y = top });
                result.Add(new Point { X = left + width, Y = top });
                result.Add(new Point { X = left, Y = top + height });
                result.Add(new Point { X = left + width, Y = top + height });
            }
            else
            {
                // ToList copies the Point values, so shifting them below never moves the shape
                // itself.
                Shape shape = a.ContentControlComponent as Shape;
                if (!(shape is Line))
                {
                    if (!(shape is Polyline))
                    {
                        if (shape is Polygon)
                        {
                            result = (shape as Polygon).Points.ToList();
                        }
                    }
                    else
                    {
                        result = (shape as Polyline).Points.ToList();
                    }
                }
                else
                {
                    result.Add(new Point((shape as Line).X1, (shape as Line).Y1));
                    result.Add(new Point((shape as Line).X2, (shape as Line).Y2));
                }
                // Each struct copy is modified and stored back by index; changing point alone
                // would leave the list untouched.
                for (int i = 0, n = result.Count; i < n; i++)
                {
                    var point = result[i];
                    point.X += deltaHorizontal;
                    point.Y += deltaVertical;
                    result[i] = point;
                }
            }
            return result;
        }
        /// <summary>
        /// Computes an object's axis-aligned box within the given canvas. Point-based objects use
        /// their shape vertices, rotatable objects their rotated rectangle corners, and anything
        /// else the visual transform of its component.
        /// </summary>
        public Rect GetElementBoundingBox(AbstractGObject graphicObject, Canvas ancestor)
        {
            UIElement comp = graphicObject.Component;
            var cont = comp as ContentControl;
            var origin = new Point(0, 0);
            var angleTransform = new TranslateTransform();
            var angle = 0d;
            // Rotation data is picked up only when the component is a ContentControl and a center
            // marker exists. Otherwise the pivot stays at (0,0), the angle at 0 and the
            // translation at zero.
            if (cont != null && graphicObject is AbstractGObjectWithActionRotatable g)
            {
                var center = g.CenterMarker;
                if (center != null)
                {
                    angleTransform = g.GAngle.AngleTranslateTransform;
                    origin = new Point(center.GetAbsolutePositionX(g.Location._Left, g.Size._Width), center.GetAbsolutePositionY(g.Location._Top, g.Size._Height));
                    angle = g.GAngle.DoubleAngle;
                }
            }
            Rect r;
            // The shape must be a Line, Polyline or Polygon with points, because the box
            // calculation takes Min and Max over the points and Enumerable.Min throws on an empty
            // sequence.
            if (graphicObject is AbstractGObjectWithPoints)
            {
                comp = graphicObject.ContentControlComponent as Shape;
                r = SetShapeBoundingBox(angle, comp as Shape, origin, angleTransform);
                if (r != Rect.Empty)
                {
                    return r;
                }
            }
            else if (graphicObject is AbstractGObjectWithActionRotatable rotatable)
            {
                // Corners of the unrotated rectangle at the current location, in the same order
                // GetObjectMoveVertices uses.
                var corners = new List<Point>
                {
                    new Point { X = rotatable.Location._Left, Y = rotatable.Location._Top },
                    new Point { X = rotatable.Location._Left + rotatable.Size._Width, Y = rotatable.Location._Top },
                    new Point { X = rotatable.Location._Left, Y = rotatable.Location._Top + rotatable.Size._Height },
                    new Point { X = rotatable.Location._Left + rotatable.Size._Width, Y = rotatable.Location._Top + rotatable.Size._Height }
                };
                r = GetBoundingBoxFromPoints(angle, origin, angleTransform, corners);
                if (r != Rect.Empty)
                {
                    return r;
                }
            }
            // The fallback passes the pivot and translation along, so the visual box can still be
            // stretched to include the pivot.
            return SetElementBoundingBox(comp, origin, angleTransform, ancestor);
        }
        /// <summary>
        /// Collects the endpoints of a Line, or the points of a Polyline or Polygon, and boxes them
        /// after rotation; other shapes yield no points.
        /// </summary>
        private Rect SetShapeBoundingBox(double angle, Shape shape, Point cP, TranslateTransform translateTransform)
        {
            var points = new List<Point>();
            if (!(shape is Line))
            {
                if (!(shape is Polyline))
                {
                    if (shape is Polygon)
                    {
                        points = (shape as Polygon).Points.ToList();
                    }
                }
                else
                {
                    points = (shape as Polyline).Points.ToList();
                }
            }
            else
            {
                points.Add(new Point((shape as Line).X1, (shape as Line).Y1));
                points.Add(new Point((shape as Line).X2, (shape as Line).Y2));
            }
            return GetBoundingBoxFromPoints(angle, cP, translateTransform, points);
        }
        /// <summary>
        /// Rotates each point about center, adds the translation, and returns the axis-aligned box
        /// of the results, enlarged to contain the shifted pivot. For example a 100x100 square at
        /// the origin turned 45 degrees about (50,50) yields a box from about -20.7 to 120.7 on
        /// each axis.
        /// </summary>
        private Rect GetBoundingBoxFromPoints(double angle, Point center, TranslateTransform translateTransform, List<Point> points)
        {
            var rotated = new List<Point>();
            // Degrees to radians. In WPF's y-down coordinates the formula below turns positive
            // angles clockwise on screen.
            var radians = angle * Math.PI / 180;
            var cos = Math.Cos(radians);
            var sin = Math.Sin(radians);

            foreach (var point in points)
            {
                var dx = point.X - center.X;
                var dy = point.Y - center.Y;
                // Standard 2D rotation of the offset from the pivot; the pivot and translation are
                // added back after.
                var rotatedPoint = new Point(cos * dx - sin * dy, sin * dx + cos * dy);
                rotatedPoint.X += center.X + translateTransform.X;
                rotatedPoint.Y += center.Y + translateTransform.Y;
                rotated.Add(rotatedPoint);
            }

            var location = new Point(rotated.Min(p => p.X), rotated.Min(p => p.Y));
            var size = new Size(rotated.Max(p => p.X) - location.X, rotated.Max(p => p.Y) - location.Y);

            // A degenerate box, such as a horizontal line with zero height, is widened to 1 pixel.
            if (size.Width < 1)
                size.Width = 1;
            if (size.Height < 1)
                size.Height = 1;

            // The shifted pivot is forced inside the box. For example a line from (0,0) to (100,0)
            // with pivot (50,60) grows from height 1 to height 60.
            var pivotX = center.X + translateTransform.X;
            var pivotY = center.Y + translateTransform.Y;

            if (pivotX < location.X)
            {
                size.Width += location.X - pivotX;
                location.X = pivotX;
            }
            else if (pivotX - location.X > size.Width)
            {
                size.Width = pivotX - location.X;
            }

            if (pivotY < location.Y)
            {
                size.Height += location.Y - pivotY;
                location.Y = pivotY;
            }
            else if (pivotY - location.Y > size.Height)
            {
                size.Height = pivotY - location.Y;
            }

            return new Rect(location, size);
        }
        /// <summary>
        /// Boxes an element through its transform to the ancestor, which throws if the ancestor is
        /// not actually above the element. A non-zero relPoint plus the translation is then folded
        /// into the box. A relPoint of (0,0) skips that step even when the translation is non-zero.
        /// </summary>
        private Rect SetElementBoundingBox(UIElement element, Point relPoint, TranslateTransform tTransform, Canvas ancestor)
        {
            var transform = ((Visual)element).TransformToAncestor(ancestor);

            double width = ((FrameworkElement)element).ActualWidth;
            double height = ((FrameworkElement)element).ActualHeight;

            // All four corners are transformed because rotation or skew can make any of them the
            // extreme one.
            Point topLeft = transform.Transform(new Point(0, 0));
            Point topRight = transform.Transform(new Point(width, 0));
            Point bottomLeft = transform.Transform(new Point(0, height));
            Point bottomRight = transform.Transform(new Point(width, height));

            double elementTop = Math.Min(Math.Min(topLeft.Y, bottomLeft.Y), Math.Min(topRight.Y, bottomRight.Y));
            double elementLeft = Math.Min(Math.Min(topLeft.X, bottomLeft.X), Math.Min(topRight.X, bottomRight.X));

            double elementRight = Math.Max(Math.Max(topLeft.X, bottomLeft.X), Math.Max(topRight.X, bottomRight.X));
            double elementBottom = Math.Max(Math.Max(topLeft.Y, bottomLeft.Y), Math.Max(topRight.Y, bottomRight.Y));

            // One check per side suffices on each axis, since the extra point cannot be both left
            // of the left edge and right of the right edge.
            if (relPoint.X != 0 || relPoint.Y != 0)
            {
                if (relPoint.X + tTransform.X < elementLeft)
                    elementLeft = relPoint.X + tTransform.X;
                else if (relPoint.X + tTransform.X > elementRight)
                    elementRight = relPoint.X + tTransform.X;

                if (relPoint.Y + tTransform.Y < elementTop)
                    elementTop = relPoint.Y + tTransform.Y;
                else if (relPoint.Y + tTransform.Y > elementBottom)
                    elementBottom = relPoint.Y + tTransform.Y;
            }
            return new Rect(elementLeft, elementTop, elementRight - elementLeft, elementBottom - elementTop);
        }
        /// <summary>
        /// Reads an instance property by name through reflection, including non-public ones. It
        /// throws ArgumentNullException for a null source and ArgumentOutOfRangeException when the
        /// type has no such property.
        /// </summary>
        private static object GetPropValue(object src, string propName)
        {
            if (src == null) throw new ArgumentNullException("obj");
            var pro = src.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (pro == null)
                throw new ArgumentOutOfRangeException("propName",
                    string.Format("Field {0} was not found in Type {1}", propName, src.GetType().FullName));
            return pro.GetValue(src, null);
        }
        #endregion M

    }
}
