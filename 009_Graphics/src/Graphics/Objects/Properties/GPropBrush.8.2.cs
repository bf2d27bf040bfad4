using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    public partial class GPropBrush : Editors.AbstractPropertyContainer, IGraphicProperty, Kernel.Helpers.ICommonProperty, ICloneable, IComparable, Kernel.Helpers.ITooltip
    {
#if false // repeat of GPropBrush.8.cs
        /// <summary>
        /// Кисть заливки - динамическая
        /// </summary>
        public Brush GenerateDynamicFill(ITagProperty value, string tagName, GDocument gDocument, IDocumentLogic compiledObject)
        {
            double min = 0;
            double max = 0;

            if (DynamicFillUseTagLimits)
            {
                // Limits come from the linked measurements with indexes 9 (minimum) and 10
                // (maximum) for this tag name; if either is missing both limits stay 0.
                TagKey tagBaseKey = new TagKey(tagName, 9);
                var tildaTag = new TagKey(tagName, 10);
                ITagProperty baseTag = ViewerTagManager.GetTagProperty(tagBaseKey, false);
                ITagProperty TildaTag = ViewerTagManager.GetTagProperty(tildaTag, false);

                if (baseTag != null && TildaTag != null)
                {
                    min = baseTag.ValueReal;
                    max = TildaTag.ValueReal;
                }
            }
            else
            {
                // Defaults of 0 and 100 are passed as fallbacks when the expressions give no
                // value.
                min = ResolveTagValue(DynamicFillMinValue, gDocument, compiledObject, 0);
                max = ResolveTagValue(DynamicFillMaxValue, gDocument, compiledObject, 100);
            }

            return SelectFillBrush(min, max, value.ValueReal, DynamicFillOrientation, DynamicFillFlip);
        }
#endif
        /// <summary>
        /// Orientation 2 selects the circular sweep; any other value builds a linear bar.
        /// </summary>
        private System.Windows.Media.Brush SelectFillBrush(double a, double b, double c, int d, bool e)
        {
            if (d == 2)
            {
                return CreateSweepFillBrush(a, b, c, e);
            }
            return CreateLinearFillBrush(a, b, c, d, e);
        }
#if false // repeat of GPropBrush.8.cs
        private System.Windows.Media.Brush CreateLinearFillBrush(double a, double b, double c, int d, bool e)
        {
            // Only orientation 0 is vertical; every other value reaching here is drawn
            // horizontally.
            bool vertical = d == 0;
            System.Windows.Media.LinearGradientBrush brush = new System.Windows.Media.LinearGradientBrush();
            brush.StartPoint = new System.Windows.Point(0, 0);
            if (vertical)
            {
                brush.EndPoint = new System.Windows.Point(0, 1);
            }
            else
            {
                brush.EndPoint = new System.Windows.Point(1, 0);
            }

            // Colours can only be read from solid brushes; with any other brush type the linear
            // bar is drawn fully transparent.
            if (!(dynamicFillColor is System.Windows.Media.SolidColorBrush) || !(dynamicFillBackground is System.Windows.Media.SolidColorBrush))
            {
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Brushes.Transparent.Color, 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(System.Windows.Media.Brushes.Transparent.Color, 1));
                return brush;
            }

            System.Windows.Media.Color fillColor = ((System.Windows.Media.SolidColorBrush)dynamicFillColor).Color;
            System.Windows.Media.Color backgroundColor = ((System.Windows.Media.SolidColorBrush)dynamicFillBackground).Color;

            // Background is checked first, so when min equals max a value at the limit shows as
            // empty rather than full.
            if (c <= a)
            {
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, 1));
                return brush;
            }

            if (c >= b)
            {
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, 1));
                return brush;
            }

            // Fraction of the range filled, strictly between 0 and 1 here; e.g. min 20, max 120,
            // value 45 gives 0.25. A zero or reversed range never reaches this line, because one
            // of the two checks above always returns first.
            double progress = (c - a) / (b - a);
            // The fill grows from the end of the axis (bottom for vertical) when exactly one of
            // vertical and flip holds; a flipped vertical bar grows from the top.
            if (vertical != e)
            {
                // Paired stops at the same offset give a hard edge between background and fill
                // instead of a blend.
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, 1 - progress));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, 1 - progress));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, 1));
            }
            else
            {
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, 0));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(fillColor, progress));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, progress));
                brush.GradientStops.Add(new System.Windows.Media.GradientStop(backgroundColor, 1));
            }
            return brush;
        }
#endif

        private System.Windows.Media.Brush CreateSweepFillBrush(double a, double b, double c, bool d)
        {
            double e = b - a;

            // A zero or reversed range has no fraction to draw, so the element is left
            // transparent.
            if (e <= 0)
            {
                return System.Windows.Media.Brushes.Transparent;
            }

            // Clamped so values outside the limits give an empty or full circle instead of an arc
            // past a full turn.
            double progress = Math.Clamp((c - a) / e, 0, 1);

            System.Windows.Media.Brush backround = DynamicFillBackground;
            System.Windows.Media.Brush front = DynamicFill;

            // At exactly 0 or 1 the arc would start and end on the same point and draw nothing, so
            // the whole brush is returned instead.
            if (progress == 0)
            {
                return backround;
            }

            if (progress == 1)
            {
                return front;
            }

            System.Windows.Media.SweepDirection frontDirection = System.Windows.Media.SweepDirection.Clockwise;
            System.Windows.Media.SweepDirection backDirection = System.Windows.Media.SweepDirection.Counterclockwise;
            if (d)
            {
                // Flipping mirrors the sweep: the remaining fraction is measured from the top
                // going clockwise, and the fill runs counterclockwise back to the same end point.
                progress = 1 - progress;
                frontDirection = System.Windows.Media.SweepDirection.Counterclockwise;
                backDirection = System.Windows.Media.SweepDirection.Clockwise;
            }

            double rad = progress * Math.PI * 2;

            // The front arc needs the large-arc flag past half a turn; e.g. 0.75 gives 1.5π, so it
            // is large.
            bool IsLargeArc = rad > Math.PI;

            // After flipping, the front covers the original fraction and not the remainder, so its
            // large-arc flag is inverted.
            if (d)
            {
                IsLargeArc = !IsLargeArc;
            }

            // End point on a circle of radius 0.5 centred at (0.5,0.5), measured clockwise from
            // the top; e.g. 0.25 gives (1,0.5).
            Vector point = new Vector(Math.Sin(rad), -Math.Cos(rad));
            point *= 0.5;
            point.Y += 0.5;
            point.X += 0.5;

            DrawingBrush brush = new System.Windows.Media.DrawingBrush
            {
                Drawing = new System.Windows.Media.DrawingGroup
                {
                    Children =
                        {
                            new GeometryDrawing
                            {
                                // The transparent unit square fixes the drawing bounds to 0..1
                                // regardless of which wedges are present.
                                Brush = System.Windows.Media.Brushes.Transparent,
                                Geometry = new System.Windows.Media.RectangleGeometry(new Rect(0,0,1,1))
                            },
                            new GeometryDrawing
                            {
                                Geometry = new System.Windows.Media.PathGeometry
                                {
                                    Figures =
                                    {
                                        new System.Windows.Media.PathFigure
                                        {
                                            StartPoint = new Point(0.5,0.5),
                                            Segments =
                                            {
                                                new System.Windows.Media.LineSegment(new Point(0.5,0),false),
                                                new System.Windows.Media.ArcSegment((Point)point, new Size(0.5,0.5), 0, !IsLargeArc, backDirection,false)

                                            }
                                        }
                                    }
                                },
                                Brush = backround
                            },
                            new GeometryDrawing
                            {
                                Geometry = new PathGeometry
                                {
                                    Figures =
                                    {
                                        new System.Windows.Media.PathFigure
                                        {
                                            StartPoint = new Point(0.5,0.5),
                                            Segments =
                                            {
                                                new System.Windows.Media.LineSegment(new Point(0.5,0),false),
                                                new System.Windows.Media.ArcSegment((Point)point, new Size(0.5,0.5), 0, IsLargeArc, frontDirection,false)

                                            }
                                        }
                                    }
                                },
                                Brush = front
                            }
                        }
                }
            };
            // Shows only the middle half of the unit square, so the circle is scaled up and the
            // fill covers the element edge to edge.
            brush.Viewbox = new Rect(0.25, 0.25, 0.5, 0.5);
            return brush;
        }

#if false // repeat of GPropBrush.8.cs
        public void SetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
        {
            _expression.RegisterOnAcceptExpressionValueEvent(handler);
        }
        private void OnDynamicColorsCollectionChanged(object a, NotifyCollectionChangedEventArgs b)
        {
            // Every collection change is reported, but only an added item has its own property
            // events hooked, and only the first of the new items.
            SetChanged(nameof(DynamicColors));
            if (b.Action == NotifyCollectionChangedAction.Add)
            {
                if (b.NewItems.Count > 0)
                {
                    var dyn = b.NewItems[0] as DynamicColorColumns;
                    if (dyn == null) return;
                    dyn.RegisterOnPropertyChanged(OnDynamicColorsPropertyChanged);
                    if (!IsSubscribed)
                    {
                        // In runtime mode the changing notification used for undo is not
                        // registered.
                        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime) return;
                        else dyn.RegisterOnPropertyChanging(OnDynamicColorsPropertyChanging);
                    }
                }
            }
        }
        private void OnDynamicColorsChanging(object a, PropertyChangingEventArgs b)
        {
            // Edits replayed by undo or redo must not record another undo step.
            if (InUndoRedo) return;
            SetChanging(nameof(DynamicColors));
        }
#endif
    }
}
