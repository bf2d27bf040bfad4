/*
 * Computes the bounding box of a group from its child objects and applies it to the group's
 * position and size. ComputeGroupEdges scans every child, using the values from
 * CalculateVisualValue for children with a nonzero angle, and records which child defines each
 * edge in TopObject, LeftObject, BottomObject and RightObject. UpdateLocationAndHelpers calls it
 * and writes the rounded-up results to Location, Size, their tag expressions and the layout
 * canvas. It then refreshes the children and registers change handlers on the four edge children.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Editors;

namespace Graphics.Objects
{
    /// <summary>
    ///     Represents a graphical object that can contain other graphical objects as children.
    /// </summary>
    public partial class GGrouping : AbstractGObjectWithActionRotatable, ICloneable, IGraphicObject, ISelectable
    {
        #region Helper Methodes

        /// <summary>
        /// Requires at least one child, since childObjects[0] is read. On return, a and b hold the
        /// top and left edges, and c and d hold the height and width. Each edge is seeded from its
        /// current edge object, or from the first child when that edge object is null.
        /// </summary>
        private void ComputeGroupEdges(ref double a, ref double b, ref double c, ref double d)
        {
            a = TopObject == null ? childObjects[0].Location._Top : TopObject.Location._Top;
            b = LeftObject == null ? childObjects[0].Location._Left : LeftObject.Location._Left;
            c = BottomObject == null ? childObjects[0].Size._Width + childObjects[0].Size._Height : BottomObject.Location._Top + BottomObject.Size._Height;
            d = RightObject == null ? childObjects[0].Location._Left + childObjects[0].Size._Width : RightObject.Location._Left + RightObject.Size._Width;

            foreach (IGraphicObject graphObject in childObjects)
            {
                // Rotated children are measured by the values from CalculateVisualValue. Children
                // with a zero angle, or of another type, use their plain location and size.
                if (graphObject is AbstractGObjectWithActionRotatable abstractGObjectWithActionRotatable && abstractGObjectWithActionRotatable.GAngle.DoubleAngle != 0)
                {
                    List<double> visualValue = CalculateVisualValue(graphObject, abstractGObjectWithActionRotatable.GAngle.DoubleAngle);
                    // The first half of the list is treated as horizontal coordinates and compared
                    // against the left and right edges. The second half, in the loop below, is
                    // treated as vertical coordinates.
                    for (int i = 0; i < visualValue.Count/2; i++)
                    {
                        // A null edge object makes the first candidate win outright, so every edge
                        // ends up tied to a child that was actually measured.
                        if (visualValue[i] < b || LeftObject == null)
                        {
                            LeftObject = graphObject;
                            b = visualValue[i];
                        }

                        if (visualValue[i] > d || RightObject == null)
                        {
                            RightObject = graphObject;
                            d = visualValue[i];
                        }
                    }

                    for (int i = visualValue.Count/2; i < visualValue.Count; i++)
                    {
                        if (visualValue[i] < a || TopObject == null)
                        {
                            TopObject = graphObject;
                            a = visualValue[i];
                        }

                        if (visualValue[i] > c || BottomObject == null)
                        {
                            BottomObject = graphObject;
                            c = visualValue[i];
                        }
                    }
                }
                else
                {
                    // Unrotated children span from their location to location plus size. For
                    // example, a top of 10 and a height of 40 give a bottom of 50.
                    if (graphObject.Location._Top < a || TopObject == null)
                    {
                        TopObject = graphObject;
                        a = graphObject.Location._Top;
                    }

                    if (graphObject.Location._Left < b || LeftObject == null)
                    {
                        LeftObject = graphObject;
                        b = graphObject.Location._Left;
                    }

                    if (graphObject.Location._Top + graphObject.Size._Height > c || BottomObject == null)
                    {
                        BottomObject = graphObject;
                        c = graphObject.Location._Top + graphObject.Size._Height;
                    }

                    if (graphObject.Location._Left + graphObject.Size._Width > d || RightObject == null)
                    {
                        RightObject = graphObject;
                        d = graphObject.Location._Left + graphObject.Size._Width;    
                    }
                }
            }

            // c and d become height and width measured from a and b.
            c = c - a;
            // For example, a left of 5 and a right of 65 give a width of 60.
            d = d - b;
        }
        #endregion
        
        public void UpdateLocationAndHelpers()
        {
            // With no children these stay 0, so the group moves to the origin and its size falls
            // back to GetSize.
            double a = 0;
            double b = 0;
            double c = 0;
            double d = 0;

            if (childObjects.Count > 0)
            {
                ComputeGroupEdges(ref a, ref b, ref c, ref d);
            }

            // Values are rounded up to whole units, so a top of 10.2 becomes 11. The tag
            // expressions get the same text so they agree with the numeric values.
            Location._Top = Math.Ceiling(a);
            Location._Left = Math.Ceiling(b);
            
            Location._TopTag.Expression = Math.Ceiling(a).ToString();
            Location._LeftTag.Expression = Math.Ceiling(b).ToString();
            
            // Places the layout canvas at the new group location.
            Canvas.SetLeft(layoutCanvas, Location._Left);
            Canvas.SetTop(layoutCanvas, Location._Top);
            var size = GetSize();

            // The larger of GetSize and the rounded-up extent is kept. For example, a GetSize
            // height of 30 and a c of 42.3 give 43.
            Size._Height = size._Height > c ? size._Height : Math.Ceiling(c);
            Size._Width = size._Width > d ? size._Width : Math.Ceiling(d);
            
            Size._HeightTag.Expression = size.Height.Value.ToString();
            Size._WidthTag.Expression = size.Width.Value.ToString();

            // Handlers are released before new ones are registered on the edge objects found by
            // this computation.
            RefreshChildren();
            ReleaseHelperHandlers();
            
            // Each edge object must derive from AbstractGObject, or the cast throws. A change to
            // its location or size then calls OnHelperObjectPropertyChanged.
            if (LeftObject != null)
            {
                ((AbstractGObject)LeftObject).Location.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
                ((AbstractGObject)LeftObject).Size.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
            }
            
            if (TopObject != null)
            {
                ((AbstractGObject)TopObject).Location.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
                ((AbstractGObject)TopObject).Size.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
            }
            
            if (RightObject != null)
            {
                ((AbstractGObject)RightObject).Location.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
                ((AbstractGObject)RightObject).Size.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
            }
            
            if (BottomObject != null)
            {
                ((AbstractGObject)BottomObject).Location.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
                ((AbstractGObject)BottomObject).Size.RegisterOnPropertyChanged(OnHelperObjectPropertyChanged);
            }
        }
    }
}
