namespace Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Graphics;
    using Graphics.Objects;

    /// <summary>
    /// Tool that creates graphic objects on a canvas.
    /// </summary>
    public partial class GOCreateTool
    {
#if false // repeat of GOCreateTool.cs
        // A list of points that holds creation points by the user on the canvas
        private List<Point> m_oCreationPoints;

        // A List of FrameworkElements that hold objects that were created on canvas
        private List<FrameworkElement> m_oFrameworkElements;
#endif

        #region private Properties

#if false // repeat of GOCreateTool.cs
        private Type netControlType;

        private bool netControlBrowseable;

        private string userObjectParentName;

        private bool userObjectIncludeBackground;
#endif

        #endregion

        #region Public Properties

#if false // repeat of GOCreateTool.cs
        public Type NetControl
        {
            get { return this.netControlType; }

            set
            {
                this.netControlType = value;
            }
        }

        public bool NetControlBrowseable
        {
            get { return this.netControlBrowseable; }

            set
            {
                this.netControlBrowseable = value;
            }
        }

        public List<Graphics.Objects.Properties.ObjectTagItem> UserObjectTags { get; set; }

        public List<Graphics.Objects.IGraphicObject> UserObjectChildren { get; set; }

        public string UserObjectParentName
        {
            get { return this.userObjectParentName; }

            set
            {
                this.userObjectParentName = value;
            }
        }

        public bool UserObjectIncludeBackground
        {
            get { return this.userObjectIncludeBackground; }

            set
            {
                this.userObjectIncludeBackground = value;
            }
        }
#endif
        #endregion

#if false // repeat of GOCreateTool.cs
        // The object tool that is to be used - Line, Circle etc
        private GView.GraphicsObjects m_oGraphicsObject;

        // Canvas associated with the tool
        private Canvas m_oCanvas;

        // View associated with parented controls if required by the user
        private GView currentView;
#endif

#if false // repeat of GOCreateTool.cs
        // Top and left positions of the first point placed.
        private double originalTop = -1, originalLeft = -1;
#endif

        #region Constructors

#if false // repeat of GOCreateTool.cs
        public GOCreateTool(Canvas canvas)
        {
            this.m_oFrameworkElements = new List<FrameworkElement>();
            this.m_oGraphicsObject = GView.GraphicsObjects.None;
            this.m_oCanvas = canvas;
            this.m_oCreationPoints = new List<Point>();
        }

        /// <summary>
        /// This overload also stores the view. The single-argument overload leaves currentView
        /// null.
        /// </summary>
        public GOCreateTool(Canvas canvas, GView view)
        {
            this.currentView = view;
            this.m_oFrameworkElements = new List<FrameworkElement>();
            this.m_oGraphicsObject = GView.GraphicsObjects.None;
            this.m_oCanvas = canvas;
            this.m_oCreationPoints = new List<Point>();
        }
#endif
        #endregion

#if false // repeat of GOCreateTool.cs
        /// <summary>
        /// Read-only property to access creation points
        /// </summary>
        public List<Point> CreationPoints
        {
            // This returns the live list, not a copy, so callers can change the stored points.
            get { return m_oCreationPoints; }
        }
#endif

        #region Misc Public Methods
#if false // repeat of GOCreateTool.cs
        /// <summary>
        /// A deep copy clone of a given control
        /// </summary>
        /// <param name="oOriginalObject"></param>
        /// <returns>A deep copy clone</returns>
        private object CloneObject(object oOriginalObject, int count = 0)
        {
            if (oOriginalObject == null)
            {
                // With no source object, a placeholder rectangle is returned: stroke thickness 2,
                // light gray stroke.
                return new Rectangle()
                {
                    StrokeThickness = 2,
                    Stroke = Brushes.LightGray,
                };
            }

            object target = null;
            System.Reflection.PropertyInfo[] property_info;

            // Use reflection to get properties of the control to
            // determine what other objects it uses
            target = Activator.CreateInstance(oOriginalObject.GetType());
            // Only public instance properties are visited. Fields and attached properties are not
            // copied.
            property_info = oOriginalObject.GetType().GetProperties();

            // Traverse the control's properties copying and recreating
            // its constituent elements.
            int i;
            for (i = 0; i < property_info.Length; i++)
            {
                System.Reflection.PropertyInfo oProperty = property_info[i];
                oOriginalObject.GetType().GetProperties();
                object oPropertyObject = oProperty as System.Reflection.PropertyInfo;

                // There are unimportant properties that are best skipped
                // to avoid exceptions
                if (oPropertyObject == null)
                    continue;

                // A property that throws on get or set is skipped, so one failing property does
                // not stop the rest of the copy.
                try
                {
                    // Get the property information so we can inspect it
                    object o = ((System.Reflection.PropertyInfo)oPropertyObject).GetValue(oOriginalObject, null);

                    // If it is null skip it
                    if (o != null)
                    {
                        // Writable properties are copied, read-only lists get their items copied
                        if (oProperty.CanWrite)
                        {
                            object p = null;
                            if (o is System.Windows.FrameworkElement)
                            {
                                // Nested elements are cloned recursively, but only while count is
                                // below 3500. Past that limit p stays null and the property keeps
                                // the default from the new instance. count is passed by value, so
                                // each call adds its own increments on top of the count it was
                                // given.
                                if (count < 3500)
                                {
                                    count++;
                                    p = CloneObject(o, count);
                                }
                            }
                            else
                            {
                                // Values that are not elements are copied by reference. The clone
                                // and the original then share the same brush, geometry or other
                                // object.
                                p = oProperty.GetValue(oOriginalObject, null);
                            }
                            if (p == null)
                                continue;
                            target.GetType().GetProperty(oProperty.Name).SetValue(target, p, null);
                        }
                        else if (o.GetType().GetInterfaces().Contains(typeof(System.Collections.IList)))
                        {
                            object newV;
                            foreach (object current in (System.Collections.IList)o)
                            {
                                System.Collections.IList l = target.GetType().GetProperty(oProperty.Name).GetValue(target, null) as System.Collections.IList;
                                newV = null;
                                if (l == null)
                                    continue;

                                if (current is System.Windows.FrameworkElement)
                                {
                                    if (count < 3500)
                                    {
                                        count++;
                                        newV = CloneObject(current, count);
                                    }
                                }
                                else if (current is System.ICloneable)
                                {
                                    newV = ((System.ICloneable)current).Clone();
                                }
                                else
                                {
                                    newV = current;
                                }

                                // Contains keeps the list free of duplicates. This matters when
                                // the new instance's constructor already put the same item in the
                                // list, or when a non-cloneable item is shared by reference.
                                if (newV != null && !l.Contains(newV))
                                {
                                    l.Add(newV);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return target;
        }
#endif
        #endregion

        #region Misc Private Methods
#if false // repeat of GOCreateTool.cs
        /// <summary>
        /// Set default properties for things
        /// </summary>
        /// <param name="oObject"></param>
        private void SetDefaults(FrameworkElement oObject, Point pt)
        {
            // Every element passed through here is recorded in m_oFrameworkElements, whatever its
            // type.
            m_oFrameworkElements.Add(oObject);
            oObject.Name = "CreationObject";
            // Lines, polygons and polylines are placed by their own coordinates. Every other
            // element is positioned with Canvas.Top and Canvas.Left.
            if (oObject is Line)
            {
                ((Line)oObject).Stroke = Brushes.Black;
                ((Line)oObject).StrokeThickness = 1.0f;
                ((Line)oObject).X1 = pt.X;
                ((Line)oObject).Y1 = pt.Y;
            }
            else if (oObject is Polygon)
            {
                ((Polygon)oObject).StrokeThickness = 1.0f;
                ((Polygon)oObject).Stroke = Brushes.Black;
                ((Polygon)oObject).Points.Add(pt);
                ((Polygon)oObject).Points.Add(pt);
            }
            else if (oObject is Polyline)
            {
                ((Polyline)oObject).StrokeThickness = 1.0f;
                ((Polyline)oObject).Stroke = Brushes.Black;
                ((Polyline)oObject).Points.Add(pt);
                ((Polyline)oObject).Points.Add(pt);
            }
            else
            {
                Canvas.SetTop(oObject, pt.Y);
                Canvas.SetLeft(oObject, pt.X);
            }
            // These replace the -1 values, which mark that no first point has been placed yet.
            originalLeft = pt.X;
            originalTop = pt.Y;
        }
#endif
        #endregion
    }
}
