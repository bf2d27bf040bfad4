/*
 * Builds the brush that shows a tag's current value as a share of a range, and turns edits to the
 * dynamic colour collection into change notifications. GenerateDynamicFill takes the range from
 * two limit tags or from the DynamicFillMinValue and DynamicFillMaxValue settings. CreateFillBrush
 * then sends the value to a pie-style drawing for orientation 2, or to a linear gradient
 * otherwise. Both brush builders read the fill and background brushes held by the class. The
 * collection and column handlers call SetChanging and SetChanged for DynamicColors, and the two
 * PropertyChanging handlers skip their call while InUndoRedo is set.
 */
using ConfigSuite;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Brush object for properties.
    /// </summary>
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Creates the dynamic fill brush for the current value of a tag.
        /// </summary>
        public Brush GenerateDynamicFill(ITagProperty value, string tagName, GDocument gDocument, IDocumentLogic compiledObject)
        {
            // The range starts at 0..0 and stays there unless both limit tags are found. With that
            // range the linear brush shows the background for values at or below 0 and the fill
            // above it, while the radial brush returns transparent because the span is not
            // positive.
            double minValue = 0;
            double maxValue = 0;
            if (DynamicFillUseTagLimits)
            {
                var value1 = new TagKey(tagName, 9);
                var value2 = new TagKey(tagName, 10);
                var minValueTag = ViewerTagManager.GetTagProperty(value1, false);
                var maxValueTag = ViewerTagManager.GetTagProperty(value2, false);
                // Both limits come from keys built on the same tag name, and they are used only
                // together: if either lookup gives null, both stay at 0.
                if (minValueTag != null && maxValueTag != null)
                {
                    minValue = minValueTag.ValueReal;
                    maxValue = maxValueTag.ValueReal;
                }
            }
            else
            {
                // Without tag limits the range comes from the configured settings; the two calls
                // differ in their last argument, 0 for the minimum and 100 for the maximum.
                minValue = ResolveTagValue(DynamicFillMinValue, gDocument, compiledObject, 0);
                maxValue = ResolveTagValue(DynamicFillMaxValue, gDocument, compiledObject, 100);
            }
            // Only the tag's real value is compared against the chosen range.
            return CreateFillBrush(minValue, maxValue, value.ValueReal, DynamicFillOrientation, DynamicFillFlip);
        }

        /// <summary>
        /// Orientation 2 selects the radial brush; any other value goes to the linear builder,
        /// which treats 0 as vertical and every other value as horizontal.
        /// </summary>
        private Brush CreateFillBrush(double minValue, double maxValue, double currentValue, int orientation, bool flip)
        {
            if (orientation == 2)
                return CreateRadialFillBrush(minValue, maxValue, currentValue, flip);
            else
                return CreateLinearFillBrush(minValue, maxValue, currentValue, orientation, flip);
        }

        private Brush CreateLinearFillBrush(double minValue, double maxValue, double currentValue, int orientation, bool flip)
        {
            bool first = orientation == 0;
            bool second = flip;
            // backgroundFirst is true when exactly one of vertical and flip holds. So an unflipped
            // vertical bar has background on top and fill at the bottom, while an unflipped
            // horizontal bar fills from the left.
            bool backgroundFirst = first != second;

            var brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0, 0);
            // An end point of (0,1) runs the gradient top to bottom, and (1,0) runs it left to
            // right.
            if (first)
                brush.EndPoint = new Point(0, 1);
            else
                brush.EndPoint = new Point(1, 0);

            // Gradient stops need plain colours, so if either brush is not a SolidColorBrush the
            // whole bar is transparent.
            if (!(dynamicFillColor is SolidColorBrush) || !(dynamicFillBackground is SolidColorBrush))
            {
                brush.GradientStops.Add(new GradientStop(Brushes.Transparent.Color, 0));
                brush.GradientStops.Add(new GradientStop(Brushes.Transparent.Color, 1));
                return brush;
            }

            // Values at or past a limit give one solid colour. These checks run before the
            // division, so equal limits never reach it, because any value is then at or below the
            // minimum or at or above the maximum.
            if (currentValue <= minValue)
            {
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, 0));
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, 1));
                return brush;
            }

            if (currentValue >= maxValue)
            {
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, 0));
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, 1));
                return brush;
            }

            // Filled fraction, strictly between 0 and 1 at this point; for example min 0, max 100
            // and value 25 give 0.25.
            double num = (currentValue - minValue) / (maxValue - minValue);

            // Two stops at the same offset make a hard edge instead of a blend. With num 0.25 the
            // background covers 0 to 0.75 and the fill covers 0.75 to 1.
            if (backgroundFirst)
            {
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, 0));
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, 1 - num));
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, 1 - num));
                brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, 1));
                return brush;
            }

            // Here the fill comes first: with num 0.25 the fill covers 0 to 0.25 and the
            // background covers the rest.
            brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, 0));
            brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillColor).Color, num));
            brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, num));
            brush.GradientStops.Add(new GradientStop(((SolidColorBrush)dynamicFillBackground).Color, 1));

            return brush;
        }

        private Brush CreateRadialFillBrush(double minValue, double maxValue, double currentValue, bool flip)
        {

            // A zero or negative span gives a transparent brush.
            double num = maxValue - minValue;
            if (num <= 0)
                return Brushes.Transparent;

            // Clamping makes values outside the range show as empty or full.
            double amount = Math.Clamp((currentValue - minValue) / num, 0, 1);

            // The empty and full cases return the configured brushes themselves, so here, unlike
            // the linear builder, they need not be solid colours.
            if (amount == 0)
            {
                return DynamicFillBackground;
            }
            else if (amount == 1)
            {
                return DynamicFill;
            }

            DrawingBrush brush = new DrawingBrush();
            SweepDirection sweepDirection;
            SweepDirection sweepDirection2;
            // Flip draws the fill counterclockwise from the top instead of clockwise. amount is
            // mirrored so the boundary point lands where that counterclockwise wedge ends.
            if (flip)
            {
                amount = 1 - amount;
                sweepDirection = SweepDirection.Counterclockwise;
                sweepDirection2 = SweepDirection.Clockwise;
            }
            else
            {
                sweepDirection = SweepDirection.Clockwise;
                sweepDirection2 = SweepDirection.Counterclockwise;
            }

            // Angle of the boundary in radians, measured clockwise from the top.
            double num2 = amount * Math.PI * 2;
            bool isLargeArc = false;
            // The large-arc flag belongs to the fill arc, and the background arc takes its
            // opposite. When flipped, the fill arc is large when the mirrored angle is at most π:
            // an amount of 0.25 mirrors to 0.75, the angle is 1.5π, and the flag is false, giving
            // a quarter wedge.
            if (flip)
            {
                isLargeArc = num2 > Math.PI;
                if (!isLargeArc)
                {
                    isLargeArc = true;
                }
                else
                {
                    isLargeArc = false;
                }
            }
            else
            {
                isLargeArc = num2 > Math.PI;
            }

            // Point on the circle of radius 0.5 around (0.5,0.5). Unflipped, amount 0.25 gives
            // angle π/2 and the point (1, 0.5); flipped, the mirrored 0.75 gives (0, 0.5).
            Vector vector = new Vector(Math.Sin(num2), -Math.Cos(num2)) * 0.5;
            vector.X += 0.5;
            vector.Y += 0.5;


            // Both wedges run from the centre to the top point (0.5,0) unstroked and then arc to
            // the boundary point in opposite directions with opposite large-arc flags, so together
            // they cover the whole disc.
            brush.Drawing = new DrawingGroup()
            {
                Children =
                {
                    new GeometryDrawing()
                    {
                        // The transparent unit square keeps the drawing's bounds the same whatever
                        // the wedge sizes; the Viewbox set after the drawing then shows the
                        // central half of those bounds.
                        Brush = Brushes.Transparent,
                        Geometry = new RectangleGeometry(new Rect(0, 0, 1, 1))
                    },
                    new GeometryDrawing()
                    {
                        Brush = DynamicFillBackground,
                        Geometry = new PathGeometry
                        {
                            Figures =
                            {
                                new PathFigure()
                                {
                                    StartPoint = new Point(0.5, 0.5),
                                    Segments =
                                    {
                                        new LineSegment(new Point(0.5, 0), false),
                                        new ArcSegment((Point)vector, new System.Windows.Size(0.5, 0.5), 0, !isLargeArc, sweepDirection2, false)
                                    }
                                }
                            }
                        }
                    },
                    new GeometryDrawing()
                    {
                        Brush = DynamicFill,
                        Geometry = new PathGeometry
                        {
                            Figures =
                            {
                                new PathFigure()
                                {
                                    StartPoint = new Point(0.5, 0.5),
                                    Segments =
                                    {
                                        new LineSegment(new Point(0.5, 0), false),
                                        new ArcSegment((Point)vector, new System.Windows.Size(0.5, 0.5), 0, isLargeArc, sweepDirection, false),
                                    }
                                }
                            }
                        }
                    }
                }
            };;brush.Viewbox = new Rect(0.25, 0.25, 0.5, 0.5);
            return brush;
        }
        public void SetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
        {
            // The handler is forwarded to the accept-value event of _expression.
            _expression.RegisterOnAcceptExpressionValueEvent(handler);
        }

        #region PhObservableCollectionChangedNotification

        private void OnDynamicColorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every collection change marks DynamicColors as changed. Only Add actions go further,
            // and only the first new item gets subscribed.
            SetChanged(nameof(DynamicColors));

            if (e.Action != NotifyCollectionChangedAction.Add || e.NewItems.Count <= 0)
                return;

            // New items of any other type get no column handlers.
            DynamicColorColumns subscribable = e.NewItems[0] as DynamicColorColumns;
            if (subscribable != null)
            {
                subscribable.RegisterOnPropertyChanged(OnColumnPropertyChanged);
                // The changed handler is always attached, but the changing handler is attached
                // only when IsSubscribed is false and the program is not in runtime mode.
                if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
                    subscribable.RegisterOnPropertyChanging(OnColumnPropertyChanging);
            }
        }

        private void OnDynamicColorsChanging(object sender, PropertyChangingEventArgs e)
        {
            // While InUndoRedo is set, no changing notification is raised.
            if (!InUndoRedo)
                SetChanging(nameof(DynamicColors));
        }

        void OnColumnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Column edits made during undo or redo raise no changing notification.
            if (InUndoRedo)
                return;
            SetChanging(nameof(DynamicColors));
        }

        void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any column property change marks the whole DynamicColors property as changed.
            SetChanged(nameof(DynamicColors));
        }

        #endregion

        #region Extended properties

        public void PG_StateChanging()
        {
            // Unlike the handlers above, this raises the changing notification without checking
            // InUndoRedo.
            SetChanging(nameof(DynamicColors));
        }
        #endregion
    }
}
