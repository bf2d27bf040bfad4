/*
 * Extends a WPF Canvas so that, when either content-sizing property is on, measuring works out how
 * far the content canvas's children reach past its edges. It turns those overhangs into margins
 * around that canvas and into the desired size, so a parent ScrollViewer can scroll to content
 * placed outside the canvas. The same bounding-box helpers back validation methods that test a
 * proposed move, resize, point shift or rotation of a graphic object against a band from minus one
 * to plus two canvas widths and heights. Static flags shared by every instance decide whether
 * margins may shrink and whether measuring also shifts the scroll offsets.
 */
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Controls
{
    /// <summary>
    /// Margins are rebuilt on every measure pass: MeasureOverride clears them, the grow-only
    /// setters widen them per child, and the result is written to ChildCanvas.Margin and returned
    /// as the desired size.
    /// </summary>
    public class DynamicCanvas : Canvas
    {
        /// <summary>
        /// Both properties default to false and are registered in the static constructor with
        /// change callbacks that call Invalidate.
        /// </summary>
        public static readonly DependencyProperty SizeWidthToContentProperty;
        public static readonly DependencyProperty SizeHeightToContentProperty;
        /// <summary>
        /// Static, like the other flags below, so one value is shared by every DynamicCanvas
        /// instance at once; the static constructor sets it to true.
        /// </summary>
        private static bool _CanShrink;
        public bool SizeWidthToContent
        {
            get => (bool)GetValue(SizeWidthToContentProperty);
            set => SetValue(SizeWidthToContentProperty, value);
        }
        /// <summary>
        /// Unpacks the boxed bool values from the change event and forwards them to the overridable
        /// instance handler.
        /// </summary>
        private static void SizeWidthToContentChangedCallback(object d, DependencyPropertyChangedEventArgs e)
        {
            DynamicCanvas canvas = (DynamicCanvas)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            canvas.OnSizeWidthToContentPropertyChanged(oldValue, newValue);
        }
        /// <summary>
        /// The values are not used; any change just triggers a fresh measure or arrange, so
        /// subclasses can override to react differently.
        /// </summary>
        protected virtual void OnSizeWidthToContentPropertyChanged(bool oldValue, bool newValue)
        {
            Invalidate();
        }
        public bool SizeHeightToContent
        {
            get => (bool)GetValue(SizeHeightToContentProperty);
            set => SetValue(SizeHeightToContentProperty, value);
        }
        private static void SizeHeightToContentChangedCallback(object d, DependencyPropertyChangedEventArgs e)
        {
            DynamicCanvas canvas = (DynamicCanvas)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            canvas.OnSizeHeightToContentPropertyChanged(oldValue, newValue);
        }
        protected virtual void OnSizeHeightToContentPropertyChanged(bool oldValue, bool newValue)
        {
            Invalidate();
        }
        /// <summary>
        /// When true, MeasureOverride adds 20 units of padding around the content; when false it
        /// keeps the previous margins while the canvas is already larger than needed, and may
        /// scroll while IsMoving is set.
        /// </summary>
        public static bool CanShrink
        {
            get => _CanShrink;
            set => _CanShrink = value;
        }
        private static bool _AdjustScroll;
        /// <summary>
        /// One-shot request: MeasureOverride checks it on the next pass, shifts the scroll offsets
        /// back by any reduction in top or left margin, then clears it.
        /// </summary>
        public static bool AdjustScroll
        {
            get => _AdjustScroll;
            set => _AdjustScroll = value;
        }
        /// <summary>
        /// Read only on the non-shrinking path of MeasureOverride, where it allows the scroll
        /// offset to follow margins that grew, unless IsScrolling is also true.
        /// </summary>
        private static bool _IsMoving;
        public static bool IsMoving
        {
            get => _IsMoving;
            set => _IsMoving = value;
        }
        private static bool _IsScrolling;
        public static bool IsScrolling
        {
            get => _IsScrolling;
            set => _IsScrolling = value;
        }
        /// <summary>
        /// Receives the vertical offset that MeasureOverride last scrolled to after the top margin
        /// grew during a move; nothing in this class reads it back.
        /// </summary>
        private double _ExpectedScrollVertical;
        public double ExpectedScrollVertical
        {
            get => _ExpectedScrollVertical;
            set => _ExpectedScrollVertical = value;
        }
        private double _ExpectedScrollHorizontal;
        public double ExpectedScrollHorizontal
        {
            get => _ExpectedScrollHorizontal;
            set => _ExpectedScrollHorizontal = value;
        }
        /// <summary>
        /// Snapshots of the margins from the previous measure pass, used to restore them when not
        /// shrinking and to compute scroll corrections from how much a margin changed.
        /// </summary>
        private double _PreviousLeftMargin;
        private double _PreviousRightMargin;
        private double _PreviousTopMargin;
        private double _PreviousBottomMargin;
        /// <summary>
        /// Invalidate the measure of resizable DynamicCanvas. It must be called if the content of the canvas is changed when <see cref="DynamicCanvas.SizeHeightToContent"/> or <see cref="DynamicCanvas.SizeWidthToContent"/> is set to <value>true</value>
        /// </summary>
        public void Invalidate()
        {
            // A measure pass is what recomputes the margins from the content, so it is requested
            // whenever either sizing mode is on; with both off only the layout positions need
            // refreshing.
            if (SizeHeightToContent)
            {
                InvalidateMeasure();
            }
            else if (SizeWidthToContent)
            {
                InvalidateMeasure();
            }
            else
            {
                InvalidateArrange();
            }
        }
        /// <summary>
        /// Specify the Canvas which will be used as the child component for and dynamic computation <see cref="DynamicCanvas.OnSizeHeightToContentPropertyChanged"/> and 
        /// <see cref="DynamicCanvas.OnSizeWidthToContentPropertyChanged"/> if none will be provided we will consider using this <see cref="DynamicCanvas"/>
        /// </summary>
        private Canvas _ChildCanvas;
        public Canvas ChildCanvas
        {
            // Falls back to this canvas when no separate child canvas has been set, so margins and
            // bounds then apply to this canvas itself.
            get => _ChildCanvas ?? this;
            set => _ChildCanvas = value;
        }
        /// <summary>
        /// Extra space kept left of the child canvas; holds an absolute value and is zeroed at the
        /// start of each MeasureOverride.
        /// </summary>
        private double _LeftMargin;
        private double GetLeftMargin()
        {
            return _LeftMargin;
        }
        /// <summary>
        /// Grow-only: stores the absolute value only when it exceeds the current margin, so a
        /// negative left coordinate such as -30 becomes a margin of 30, while -10 afterwards leaves
        /// it at 30.
        /// </summary>
        private void SetLeftMargin(double value)
        {
            if (Math.Abs(value) > _LeftMargin)
            {
                _LeftMargin = Math.Abs(value);
            }
        }
        private double _RightMargin;
        private double GetRightMargin()
        {
            return _RightMargin;
        }
        /// <summary>
        /// Also grow-only, but the comparison uses the signed value, so a negative argument never
        /// changes the margin; 70 replaces 0, then 40 leaves it at 70.
        /// </summary>
        private void SetRightMargin(double value)
        {
            if (value > _RightMargin)
            {
                _RightMargin = Math.Abs(value);
            }
        }
        private double _TopMargin;
        private double GetTopMargin()
        {
            return _TopMargin;
        }
        /// <summary>
        /// Same rule as the left margin: the absolute value is kept only if larger than the current
        /// top margin.
        /// </summary>
        private void SetTopMargin(double value)
        {
            if (Math.Abs(value) > _TopMargin)
            {
                _TopMargin = Math.Abs(value);
            }
        }
        private double _BottomMargin;
        private double GetBottomMargin()
        {
            return _BottomMargin;
        }
        /// <summary>
        /// Same rule as the right margin: compares the signed value, stores its absolute value.
        /// </summary>
        private void SetBottomMargin(double value)
        {
            if (value > _BottomMargin)
            {
                _BottomMargin = Math.Abs(value);
            }
        }
        /// <summary>
        /// Computes margins from how far the children extend beyond the child canvas, writes them
        /// to ChildCanvas.Margin and returns the child canvas size plus margins as the desired
        /// size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            ScrollViewer scrollViewer;
            int index;
            // The old margins must be saved before the reset, because both branches below compare
            // against or restore them.
            _PreviousLeftMargin = _LeftMargin;
            _PreviousRightMargin = _RightMargin;
            _PreviousTopMargin = _TopMargin;
            _PreviousBottomMargin = _BottomMargin;
            _BottomMargin = _RightMargin = _TopMargin = _LeftMargin = 0.0;
            // With both sizing modes off the margins stay at zero and plain Canvas measuring
            // applies.
            if (!SizeHeightToContent && !SizeWidthToContent)
            {
                return base.MeasureOverride(constraint);
            }
            // Children are measured with unlimited space so each reports its full natural size, as
            // a Canvas does for its children.
            foreach (UIElement child in Children)
            {
                child.Measure(infiniteSize);
            }
            // The scroll viewer is dereferenced in the later steps, so this sizing path expects
            // the canvas to sit directly inside a ScrollViewer.
            scrollViewer = Parent as ScrollViewer;
            index = 0;
            foreach (UIElement child in ChildCanvas.Children)
            {
                // The first child, at index 0, is never included in the overhang calculation; null
                // entries are skipped but still counted.
                if (child is not null && index > 0)
                {
                    double left = 0.0;
                    double top = 0.0;
                    Size size = default;
                    Rect bounds;
                    // Graphic objects hosted in a ContentControl use their own geometry, including
                    // rotation; any other element falls back to its transformed layout box
                    // relative to the child canvas.
                    if (child is ContentControl && ((ContentControl)child).Tag is AbstractGObject)
                    {
                        bounds = GetElementBoundingBox(((ContentControl)child).Tag as AbstractGObject, ChildCanvas);
                    }
                    else
                    {
                        bounds = GetTransformedBoundingBox(child, new Point(0, 0), new TranslateTransform(), ChildCanvas);
                    }
                    // Convert.ToInt32 rounds the coordinates to whole units and throws for NaN or
                    // out-of-range values; the exception is swallowed, leaving the values not yet
                    // assigned at their defaults of zero, so such a child adds no margin.
                    try
                    {
                        top = Convert.ToInt32(bounds.Top);
                        left = Convert.ToInt32(bounds.Left);
                        size = new Size(bounds.Width, bounds.Height);
                    }
                    catch (Exception)
                    {
                    }
                    // Example with a child canvas 100 wide: a child at left -30 and 200 wide takes
                    // the first branch, giving a left margin of 30 and a right margin of 200 - 100
                    // - 30 = 70, exactly its overhang on each side.
                    if (SizeWidthToContent)
                    {
                        // First case: the child is wider than the canvas and starts at or left of
                        // its edge, so it overhangs on both sides.
                        if (size.Width > ChildCanvas.Width && left <= 0.0)
                        {
                            SetLeftMargin(left);
                            SetRightMargin(size.Width - ChildCanvas.Width + left);
                        }
                        else if (left + size.Width - ChildCanvas.Width > GetRightMargin() && left > ChildCanvas.Width - size.Width)
                        {
                            // A child starting beyond the right edge adds its overhang, but the
                            // right margin is set to one canvas width once its right edge reaches
                            // twice the canvas width.
                            if (left > ChildCanvas.Width)
                            {
                                if (left + size.Width < ChildCanvas.Width * 2)
                                {
                                    SetRightMargin(left + size.Width - ChildCanvas.Width);
                                }
                                else
                                {
                                    SetRightMargin(ChildCanvas.Width);
                                }
                            }
                            else if (left + size.Width > ChildCanvas.Width)
                            {
                                SetRightMargin(left + size.Width - ChildCanvas.Width);
                            }
                            else
                            {
                                SetRightMargin(left);
                            }
                        }
                        else if (left < GetLeftMargin() && left < 0.0)
                        {
                            // Left overhang is limited to one canvas width; e.g. with width 100, a
                            // child at -250 yields a left margin of 100.
                            if (left < -ChildCanvas.Width)
                            {
                                SetLeftMargin(-ChildCanvas.Width);
                            }
                            else
                            {
                                SetLeftMargin(left);
                            }
                        }
                    }
                    // The vertical pass mirrors the horizontal one exactly, with top and bottom in
                    // place of left and right and Height in place of Width.
                    if (SizeHeightToContent)
                    {
                        if (size.Height > ChildCanvas.Height && top <= 0.0)
                        {
                            SetTopMargin(top);
                            SetBottomMargin(size.Height - ChildCanvas.Height + top);
                        }
                        else if (top + size.Height - ChildCanvas.Height > GetBottomMargin() && top > ChildCanvas.Height - size.Height)
                        {
                            if (top > ChildCanvas.Height)
                            {
                                if (top + size.Height < ChildCanvas.Height * 2)
                                {
                                    SetBottomMargin(top + size.Height - ChildCanvas.Height);
                                }
                                else
                                {
                                    SetBottomMargin(ChildCanvas.Height);
                                }
                            }
                            else if (top + size.Height > ChildCanvas.Height)
                            {
                                SetBottomMargin(top + size.Height - ChildCanvas.Height);
                            }
                            else
                            {
                                SetBottomMargin(top);
                            }
                        }
                        else if (top < GetTopMargin() && top < 0.0)
                        {
                            if (top < -ChildCanvas.Height)
                            {
                                SetTopMargin(-ChildCanvas.Height);
                            }
                            else
                            {
                                SetTopMargin(top);
                            }
                        }
                    }
                }
                index += 1;
            }
            // Shrink mode adds a fixed 20-unit pad; because the setters only grow, adding 20 to
            // the current value always takes effect.
            if (_CanShrink)
            {
                // With the horizontal scroll bar shown, a side is padded when it already has a
                // margin or when the scroll viewer reports a non-negative scrollable width; the
                // right-side test runs after the left side may already have been padded.
                if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    if (GetLeftMargin() > 0.0 || (GetLeftMargin() == 0.0 && (GetRightMargin() > 0.0 || scrollViewer.ScrollableWidth >= 0)))
                    {
                        SetLeftMargin(GetLeftMargin() + 20);
                    }
                    if (GetRightMargin() > 0.0 || (GetRightMargin() == 0.0 && (GetLeftMargin() > 0.0 || scrollViewer.ScrollableWidth >= 0)))
                    {
                        SetRightMargin(GetRightMargin() + 20);
                    }
                }
                else
                {
                    // Without a horizontal scroll bar, only sides with no overhang get the 20-unit
                    // pad, so a side that already overhangs keeps its exact margin.
                    if (GetLeftMargin() == 0.0)
                    {
                        SetLeftMargin(GetLeftMargin() + 20);
                    }
                    if (GetRightMargin() == 0.0)
                    {
                        SetRightMargin(GetRightMargin() + 20);
                    }
                }
                // The vertical scroll bar is handled the same way for the top and bottom margins.
                if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    if (GetTopMargin() > 0.0 || (GetTopMargin() == 0.0 && (GetBottomMargin() > 0.0 || scrollViewer.ScrollableHeight >= 0)))
                    {
                        SetTopMargin(GetTopMargin() + 20);
                    }
                    if (GetBottomMargin() > 0.0 || (GetBottomMargin() == 0.0 && (GetTopMargin() > 0.0 || scrollViewer.ScrollableHeight >= 0)))
                    {
                        SetBottomMargin(GetBottomMargin() + 20);
                    }
                }
                else
                {
                    if (GetTopMargin() == 0.0)
                    {
                        SetTopMargin(GetTopMargin() + 20);
                    }
                    if (GetBottomMargin() == 0.0)
                    {
                        SetBottomMargin(GetBottomMargin() + 20);
                    }
                }
            }
            else
            {
                // Without shrinking, if the canvas is already wider than the new layout needs, the
                // previous margins are merged back through the grow-only setters, so each side
                // keeps the larger of its old and new value.
                if (ActualWidth > GetLeftMargin() + ChildCanvas.Width + GetRightMargin())
                {
                    SetLeftMargin(_PreviousLeftMargin);
                    SetRightMargin(_PreviousRightMargin);
                }
                if (ActualHeight > GetTopMargin() + ChildCanvas.Height + GetBottomMargin())
                {
                    SetTopMargin(_PreviousTopMargin);
                    SetBottomMargin(_PreviousBottomMargin);
                }
                // While an object is being moved and no scrolling is in progress, growth of the
                // top or left margin shifts the content down or right, so the offset moves by the
                // same amount to keep the view still.
                if (IsMoving && !IsScrolling)
                {
                    if (GetTopMargin() > _PreviousTopMargin)
                    {
                        // Example: top margin grew from 20 to 50 with offset 100, so the view
                        // scrolls to 130.
                        ExpectedScrollVertical = scrollViewer.VerticalOffset + GetTopMargin() - _PreviousTopMargin;
                        scrollViewer.ScrollToVerticalOffset(ExpectedScrollVertical);
                    }
                    if (GetLeftMargin() > _PreviousLeftMargin)
                    {
                        ExpectedScrollHorizontal = scrollViewer.HorizontalOffset + GetLeftMargin() - _PreviousLeftMargin;
                        scrollViewer.ScrollToHorizontalOffset(ExpectedScrollHorizontal);
                    }
                    if (GetBottomMargin() > _PreviousBottomMargin)
                    {
                        // Bottom or right growth does not move existing content; the current
                        // offset is simply reissued.
                        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset);
                    }
                    if (GetRightMargin() > _PreviousRightMargin)
                    {
                        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
                    }
                }
            }
            // The flag is cleared before use, so each request corrects the scroll position only
            // once.
            if (_AdjustScroll)
            {
                _AdjustScroll = false;
                if (GetTopMargin() < _PreviousTopMargin)
                {
                    // Example: top margin dropped from 50 to 20 with offset 130, so the view
                    // scrolls back to 100, keeping content in place.
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - _PreviousTopMargin + GetTopMargin());
                }
                if (GetLeftMargin() < _PreviousLeftMargin)
                {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - _PreviousLeftMargin + GetLeftMargin());
                }
            }
            if (GetLeftMargin() > ChildCanvas.Width + 20)
            {
                SetLeftMargin(ChildCanvas.Width + 20);
            }
            if (GetRightMargin() > ChildCanvas.Width + 20)
            {
                SetRightMargin(ChildCanvas.Width + 20);
            }
            if (GetTopMargin() > ChildCanvas.Height + 20)
            {
                SetTopMargin(ChildCanvas.Height + 20);
            }
            if (GetBottomMargin() > ChildCanvas.Height + 20)
            {
                SetBottomMargin(ChildCanvas.Height + 20);
            }
            // When ChildCanvas falls back to this canvas, these margins are applied to this
            // canvas's own Margin.
            ChildCanvas.Margin = new Thickness(GetLeftMargin(), GetTopMargin(), GetRightMargin(), GetBottomMargin());
            // Example: child canvas 100 wide with left 30 and right 70 reports a desired width of
            // 200.
            return new Size(GetLeftMargin() + ChildCanvas.Width + GetRightMargin(), GetTopMargin() + ChildCanvas.Height + GetBottomMargin());
        }
        /// <summary>
        /// Scrolls so that the given point appears 20 units in from the top-left corner of the
        /// viewport; nothing happens when no scroll viewer is passed.
        /// </summary>
        public void ChangeFocus(ScrollViewer scroll, Point zero)
        {
            if ((scroll is not null))
            {
                // The offsets are passed directly; a point nearer the origin than 20 units gives a
                // negative offset request.
                scroll.ScrollToHorizontalOffset(zero.X - 20);
                scroll.ScrollToVerticalOffset(zero.Y - 20);
            }
        }
        /// <summary>
        /// Tests moving one vertex of a line, polyline or polygon by the given deltas; on failure
        /// both ref deltas are set to zero, so the caller's move becomes a no-op.
        /// </summary>
        public bool ValidatePointPosition(AbstractGObjectWithPoints graphicObject, int pointIndex, ref double deltaHorizontal, ref double deltaVertical)
        {
            double angle = 0;
            Point position = new Point(0, 0);
            TranslateTransform translate = new TranslateTransform();
            // Points are copied into a new list, and Point is a struct, so editing the copy below
            // never changes the shape itself.
            Shape shape = graphicObject.ContentControlComponent as Shape;
            List<Point> points = new List<Point>();
            if ((shape is Line))
            {
                points.Add(new Point(((Line)shape).X1, ((Line)shape).Y1));
                points.Add(new Point(((Line)shape).X2, ((Line)shape).Y2));
            }
            else if ((shape is Polyline))
            {
                points = ((Polyline)shape).Points.ToList();
            }
            else if ((shape is Polygon))
            {
                points = ((Polygon)shape).Points.ToList();
            }
            // The index must be valid for the shape's points; a Line has exactly two, at indices 0
            // and 1.
            Point point = points[pointIndex];
            point.X += deltaHorizontal;
            point.Y += deltaVertical;
            GCenterMarker centerMarker = graphicObject.CenterMarker;
            angle = graphicObject.GAngle.DoubleAngle;
            translate = graphicObject.GAngle.AngleTranslateTransform;
            // The rotation centre comes from the object's current location and size, since only
            // one vertex moves.
            position = new Point(centerMarker.GetAbsolutePositionX(graphicObject.Location._Left, graphicObject.Size._Width), centerMarker.GetAbsolutePositionY(graphicObject.Location._Top, graphicObject.Size._Height));
            points[pointIndex] = point;
            // The bounding box uses the object's current angle and translation, so rotated shapes
            // are tested by where they appear on screen.
            Rect rect = GetRotatedBoundingBox(angle, position, translate, points);
            ViewEdge edges = ViewEdge.None;
            bool valid = ValidateBounds(rect, out edges);
            if (!valid)
            {
                deltaHorizontal = 0;
                deltaVertical = 0;
            }
            return valid;
        }
        /// <summary>
        /// Tests a whole-object move by the deltas; when it fails, the deltas are rewritten so the
        /// current bounding box ends exactly on the violated limit, and violated edges are recorded
        /// in the dictionary.
        /// </summary>
        public bool ValidateObjectLocation(IGraphicObject graphicObject, ref double deltaHorizontal, ref double deltaVertical, ref Dictionary<ViewEdge, bool> edges)
        {
            Rect rect = Rect.Empty;
            // Points are built with the deltas already applied; rotatable objects use them below
            // to compute the moved, rotated box.
            List<Point> points = GetObjectPoints(graphicObject, deltaHorizontal, deltaVertical);
            // Objects without their own point list are tested as a plain unrotated rectangle
            // unless the rotatable branch below replaces it.
            if (!(graphicObject is AbstractGObjectWithPoints))
            {
                rect = new Rect(graphicObject.Location._Left + deltaHorizontal, graphicObject.Location._Top + deltaVertical, graphicObject.Size._Width, graphicObject.Size._Height);
            }
            if ((graphicObject is AbstractGObjectWithActionRotatable))
            {
                GCenterMarker centerMarker = ((AbstractGObjectWithActionRotatable)graphicObject).CenterMarker;
                TranslateTransform translate = ((AbstractGObjectWithActionRotatable)graphicObject).GAngle.AngleTranslateTransform;
                // The rotation centre is taken at the moved location so it travels with the
                // object.
                Point position = new Point(centerMarker.GetAbsolutePositionX(graphicObject.Location._Left + deltaHorizontal, graphicObject.Size._Width), centerMarker.GetAbsolutePositionY(graphicObject.Location._Top + deltaVertical, graphicObject.Size._Height));
                double angle = ((AbstractGObjectWithActionRotatable)graphicObject).GAngle.DoubleAngle;
                rect = GetRotatedBoundingBox(angle, position, translate, points);
            }
            // The current box, before the delta is applied, is the basis for the corrected deltas
            // below.
            Rect boundingBox = GetElementBoundingBox(graphicObject as AbstractGObject, ChildCanvas);
            ViewEdge edges2 = ViewEdge.None;
            bool valid = ValidateBounds(rect, out edges2);
            // The combined flag value is used as a single key, so a corner violation such as Left
            // and Top together is stored under one entry rather than two.
            if ((edges is not null && edges2 != ViewEdge.None))
            {
                edges[edges2] = true;
            }
            // Left takes priority over Right and Top over Bottom when both flags of an axis are
            // set.
            if (!valid)
            {
                if ((edges2 & ViewEdge.Left) != 0)
                {
                    // Example with actual width 100: a box now at left -80 gets delta -100 - (-80)
                    // = -20, landing its left side exactly on -100.
                    deltaHorizontal = -ChildCanvas.ActualWidth - boundingBox.Left;
                }
                else if ((edges2 & ViewEdge.Right) != 0)
                {
                    // Places the box's right side exactly at twice the child canvas's actual
                    // width.
                    deltaHorizontal = ChildCanvas.ActualWidth * 2 - boundingBox.BottomRight.X;
                }
                if ((edges2 & ViewEdge.Top) != 0)
                {
                    deltaVertical = -ChildCanvas.ActualHeight - boundingBox.Top;
                }
                else if ((edges2 & ViewEdge.Bottom) != 0)
                {
                    deltaVertical = ChildCanvas.ActualHeight * 2 - boundingBox.BottomRight.Y;
                }
            }
            return valid;
        }
        /// <summary>
        /// Tests a proposed rectangle for resizing; rotatable objects are tested by their rotated
        /// corners about a centre computed from the new geometry.
        /// </summary>
        public bool ValidateObjectSizeLocation(IGraphicObject graphicObject, double newLeft, double newTop, double newWidth, double newHeight)
        {
            List<Point> points = new List<Point>();
            points.Add(new Point()
            {
                X = newLeft,
                Y = newTop
            });
            points.Add(new Point()
            {
                X = newLeft + newWidth,
                Y = newTop
            });
            points.Add(new Point()
            {
                X = newLeft + newWidth,
                Y = newTop + newHeight
            });
            points.Add(new Point()
            {
                X = newLeft,
                Y = newTop + newHeight
            });
            Rect rect = new Rect(newLeft, newTop, newWidth, newHeight);
            if ((graphicObject is AbstractGObjectWithActionRotatable))
            {
                GCenterMarker centerMarker = ((AbstractGObjectWithActionRotatable)graphicObject).CenterMarker;
                TranslateTransform translate = ((AbstractGObjectWithActionRotatable)graphicObject).GAngle.AngleTranslateTransform;
                Point position = new Point(centerMarker.GetAbsolutePositionX(newLeft, newWidth), centerMarker.GetAbsolutePositionY(newTop, newHeight));
                double angle = ((AbstractGObjectWithActionRotatable)graphicObject).GAngle.DoubleAngle;
                rect = GetRotatedBoundingBox(angle, position, translate, points);
            }
            ViewEdge edges = ViewEdge.None;
            bool valid = ValidateBounds(rect, out edges);
            return valid;
        }
        /// <summary>
        /// Tests the current geometry at a proposed angle; newAngle is passed by reference but
        /// never modified here.
        /// </summary>
        public bool ValidateObjectAngle(AbstractGObjectWithActionRotatable graphicObject, ref double newAngle)
        {
            List<Point> points = new List<Point>();
            GCenterMarker centerMarker = graphicObject.CenterMarker;
            Point position = new Point(centerMarker.GetAbsolutePositionX(graphicObject.Location._Left, graphicObject.Size._Width), centerMarker.GetAbsolutePositionY(graphicObject.Location._Top, graphicObject.Size._Height));
            TranslateTransform translate = graphicObject.GAngle.AngleTranslateTransform;
            points = GetObjectPoints(graphicObject, 0.0, 0.0);
            Rect rect = GetRotatedBoundingBox(newAngle, position, translate, points);
            ViewEdge edges = ViewEdge.None;
            return ValidateBounds(rect, out edges);
        }
        /// <summary>
        /// Valid means the rectangle lies within [-Width, 2*Width] by [-Height, 2*Height] of the
        /// child canvas; with width 100 that allows x from -100 to 200. Each violated side is added
        /// as a flag to the out value, so several can be reported together.
        /// </summary>
        private bool ValidateBounds(Rect rect, out ViewEdge edges)
        {
            edges = ViewEdge.None;
            bool valid = rect.Left >= -ChildCanvas.Width && rect.BottomRight.X <= ChildCanvas.Width * 2 && rect.Top >= -ChildCanvas.Height && rect.BottomRight.Y <= ChildCanvas.Height * 2;
            if (rect.Left < -ChildCanvas.Width)
            {
                edges = edges | ViewEdge.Left;
            }
            if (rect.BottomRight.X > ChildCanvas.Width * 2)
            {
                edges = edges | ViewEdge.Right;
            }
            if (rect.Top < -ChildCanvas.Height)
            {
                edges = edges | ViewEdge.Top;
            }
            if (rect.BottomRight.Y > ChildCanvas.Height * 2)
            {
                edges = edges | ViewEdge.Bottom;
            }
            return valid;
        }

        /// <summary>
        /// Returns the object's four corners, or its shape points, shifted by the deltas; for
        /// objects with points whose shape is not a line, polyline or polygon, the list comes back
        /// empty.
        /// </summary>
        private List<Point> GetObjectPoints(IGraphicObject graphicObject, double deltaHorizontal, double deltaVertical)
        {
            List<Point> points = new List<Point>();
            // The corner order here differs from the one in ValidateObjectSizeLocation; only
            // minima and maxima are taken later, so order does not matter.
            if (!(graphicObject is AbstractGObjectWithPoints))
            {
                double left = graphicObject.Location._Left + deltaHorizontal;
                double top = graphicObject.Location._Top + deltaVertical;
                double width = graphicObject.Size._Width;
                double height = graphicObject.Size._Height;
                points.Add(new Point()
                {
                    X = left,
                    Y = top
                });
                points.Add(new Point()
                {
                    X = left + width,
                    Y = top
                });
                points.Add(new Point()
                {
                    X = left,
                    Y = top + height
                });
                points.Add(new Point()
                {
                    X = left + width,
                    Y = top + height
                });
            }
            else
            {
                Shape shape = graphicObject.ContentControlComponent as Shape;
                if ((shape is Line))
                {
                    points.Add(new Point(((Line)shape).X1, ((Line)shape).Y1));
                    points.Add(new Point(((Line)shape).X2, ((Line)shape).Y2));
                }
                else if ((shape is Polyline))
                {
                    points = ((Polyline)shape).Points.ToList();
                }
                else if ((shape is Polygon))
                {
                    points = ((Polygon)shape).Points.ToList();
                }
                // apply translate transform
                for (int i = 0; i < points.Count; i++)
                {
                    Point point = points[i];
                    point.X += deltaHorizontal;
                    point.Y += deltaVertical;
                    points[i] = point;
                }
            }
            return points;
        }
        /// <summary>
        /// Chooses how to measure a graphic object: shapes with points use their vertices, other
        /// rotatable objects use their four rotated corners, and anything else uses its layout box
        /// transformed to the ancestor canvas.
        /// </summary>
        public Rect GetElementBoundingBox(AbstractGObject graphicObject, Canvas ancestor)
        {
            ContentControl contentControl = null;
            Point position = new Point(0.0, 0.0);
            TranslateTransform translate = new TranslateTransform();
            double angle = 0.0;
            AbstractGObjectWithActionRotatable rotatable = null;
            GCenterMarker centerMarker = null;
            UIElement component = graphicObject.Component;
            // For point-based objects inside a ContentControl, the inner shape is measured instead
            // of its host.
            if ((component is ContentControl))
            {
                contentControl = (ContentControl)component;
                if ((graphicObject is AbstractGObjectWithPoints))
                {
                    component = graphicObject.ContentControlComponent as Shape;
                }
            }
            // Rotation data is read only when a centre marker exists; otherwise angle 0, origin
            // centre and an empty translation are used.
            if (contentControl is not null && (graphicObject is AbstractGObjectWithActionRotatable))
            {
                rotatable = graphicObject as AbstractGObjectWithActionRotatable;
                centerMarker = rotatable.CenterMarker;
                if ((centerMarker is not null))
                {
                    translate = rotatable.GAngle.AngleTranslateTransform;
                    position = new Point(centerMarker.GetAbsolutePositionX(rotatable.Location._Left, rotatable.Size._Width), centerMarker.GetAbsolutePositionY(rotatable.Location._Top, rotatable.Size._Height));
                    angle = rotatable.GAngle.DoubleAngle;
                }
            }
            // Any non-empty rotated box is returned; otherwise control falls through to the
            // visual-tree measurement at the end.
            if ((graphicObject is AbstractGObjectWithPoints))
            {
                Rect shapeBox = GetShapeBoundingBox(angle, (Shape)component, position, translate);
                if (shapeBox != Rect.Empty)
                {
                    return shapeBox;
                }
            }
            else if ((graphicObject is AbstractGObjectWithActionRotatable))
            {
                // The four corners are taken from the stored location and size, not from the
                // rendered element.
                rotatable = graphicObject as AbstractGObjectWithActionRotatable;
                List<Point> points = new List<Point>();
                points.Add(new Point()
                {
                    X = rotatable.Location._Left,
                    Y = rotatable.Location._Top
                });
                points.Add(new Point()
                {
                    X = rotatable.Location._Left + rotatable.Size._Width,
                    Y = rotatable.Location._Top
                });
                points.Add(new Point()
                {
                    X = rotatable.Location._Left,
                    Y = rotatable.Location._Top + rotatable.Size._Height
                });
                points.Add(new Point()
                {
                    X = rotatable.Location._Left + rotatable.Size._Width,
                    Y = rotatable.Location._Top + rotatable.Size._Height
                });
                Rect rotatedBox = GetRotatedBoundingBox(angle, position, translate, points);
                if (rotatedBox != Rect.Empty)
                {
                    return rotatedBox;
                }
            }
            // Passing the rotation centre makes the transformed box also include the pivot point
            // when it is not at the origin.
            return GetTransformedBoundingBox(component, position, translate, ancestor);
        }
        /// <summary>
        /// Collects the vertices of a line, polyline or polygon and returns their rotated bounding
        /// box; other shape types give an empty list.
        /// </summary>
        private Rect GetShapeBoundingBox(double angle, Shape shape, Point position, TranslateTransform translate)
        {
            List<Point> points = new List<Point>();
            if ((shape is Line))
            {
                points.Add(new Point(((Line)shape).X1, ((Line)shape).Y1));
                points.Add(new Point(((Line)shape).X2, ((Line)shape).Y2));
            }
            else if ((shape is Polyline))
            {
                points = ((Polyline)shape).Points.ToList();
            }
            else if ((shape is Polygon))
            {
                points = ((Polygon)shape).Points.ToList();
            }
            return GetRotatedBoundingBox(angle, position, translate, points);
        }
        /// <summary>
        /// Rotates each point about the centre by the angle in degrees, shifts it by the
        /// translation, and returns the axis-aligned box of the results, extended to include the
        /// shifted pivot.
        /// </summary>
        private Rect GetRotatedBoundingBox(double angle, Point center, TranslateTransform translate, List<Point> points)
        {
            List<Point> rotatedPoints = new List<Point>();
            double radians = angle * Math.PI / 180;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            foreach (Point point in points)
            {
                double dx = point.X - center.X;
                double dy = point.Y - center.Y;
                // Standard rotation matrix; in WPF's downward y axis a positive angle turns
                // clockwise, e.g. 90 degrees maps offset (10, 0) to (0, 10).
                Point rotated = new Point(cos * dx - sin * dy, sin * dx + cos * dy);
                rotated.X += center.X + translate.X;
                rotated.Y += center.Y + translate.Y;
                rotatedPoints.Add(rotated);
            }
            // Min and Max require at least one point; an empty list throws here.
            Point location = new Point(rotatedPoints.Min(oPoint => oPoint.X), rotatedPoints.Min(oPoint => oPoint.Y));
            Size size = new Size(rotatedPoints.Max(oPoint => oPoint.X) - location.X, rotatedPoints.Max(oPoint => oPoint.Y) - location.Y);
            // Each side is at least one unit, so a perfectly horizontal or vertical line still
            // yields a box with area.
            if (size.Width < 1)
            {
                size.Width = 1;
            }
            if (size.Height < 1)
            {
                size.Height = 1;
            }
            // Widens the box to reach the shifted centre; e.g. a box spanning x 10 to 30 with its
            // pivot at 50 becomes 10 to 50.
            double left = center.X + translate.X;
            double top = center.Y + translate.Y;
            if (left < location.X)
            {
                size.Width += (location.X - left);
                location.X = left;
            }
            else if (left - location.X > size.Width)
            {
                size.Width = left - location.X;
            }
            if (top < location.Y)
            {
                size.Height += (location.Y - top);
                location.Y = top;
            }
            else if (top - location.Y > size.Height)
            {
                size.Height = top - location.Y;
            }
            return new Rect(location, size);
        }
        /// <summary>
        /// Maps the element's four layout corners into the ancestor's coordinates and returns their
        /// axis-aligned box, which also covers any render transforms along the way.
        /// </summary>
        private Rect GetTransformedBoundingBox(UIElement element, Point position, TranslateTransform translate, Canvas ancestor)
        {
            Point topLeft;
            Point topRight;
            Point bottomLeft;
            Point bottomRight;
            double minX;
            double minY;
            double maxX;
            double maxY;
            FrameworkElement frameworkElement = element as FrameworkElement;
            // The ancestor must be an actual visual ancestor of the element, as
            // TransformToAncestor requires.
            GeneralTransform transform = frameworkElement.TransformToAncestor(ancestor);
            double width = frameworkElement.ActualWidth;
            double height = frameworkElement.ActualHeight;
            topLeft = transform.Transform(new Point(0.0, 0.0));
            topRight = transform.Transform(new Point(width, 0.0));
            bottomLeft = transform.Transform(new Point(0.0, height));
            bottomRight = transform.Transform(new Point(width, height));
            maxX = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomLeft.X, bottomRight.X));
            minX = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomLeft.X, bottomRight.X));
            maxY = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomLeft.Y, bottomRight.Y));
            minY = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomLeft.Y, bottomRight.Y));
            // A position of exactly (0, 0) means no pivot, so the box is not extended to include
            // it.
            if (position.X != 0.0 || position.Y != 0.0)
            {
                if (position.X + translate.X < minX)
                {
                    minX = position.X + translate.X;
                }
                else if (position.X + translate.X > maxX)
                {
                    maxX = position.X + translate.X;
                }
                if (position.Y + translate.Y < minY)
                {
                    minY = position.Y + translate.Y;
                }
                else if (position.Y + translate.Y > maxY)
                {
                    maxY = position.Y + translate.Y;
                }
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
        /// <summary>
        /// Reads an instance property by name through reflection, including non-public properties;
        /// propName must be a string.
        /// </summary>
        private static object GetPropertyValue(object obj, object propName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            Type type = obj.GetType();
            // An unknown name throws ArgumentOutOfRangeException rather than returning null.
            PropertyInfo propertyInfo = type.GetProperty((string)propName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (propertyInfo == null)
                throw new ArgumentOutOfRangeException("propName",
                            string.Format("Field {0} was not found in Type {1}", propName, obj.GetType().FullName));
            return propertyInfo.GetValue(obj, null);
        }
        /// <summary>
        /// Registers both dependency properties with default false and sets the shared flags so
        /// that shrink mode is on and the scroll and move flags are off.
        /// </summary>
        static DynamicCanvas()
        {
            SizeWidthToContentProperty = DependencyProperty.Register("SizeWidthToContent", typeof(bool), typeof(DynamicCanvas), new PropertyMetadata(false, SizeWidthToContentChangedCallback));
            SizeHeightToContentProperty = DependencyProperty.Register("SizeHeightToContent", typeof(bool), typeof(DynamicCanvas), new PropertyMetadata(false, SizeHeightToContentChangedCallback));
            _CanShrink = true;
            _AdjustScroll = false;
            _IsMoving = false;
            _IsScrolling = false;
        }
    }
}
