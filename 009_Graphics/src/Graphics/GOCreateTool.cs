/*
 * Holds the state for creating graphic objects on a canvas: the creation points, the elements made
 * so far, the chosen object kind, and settings for .NET controls and user objects. CloneObject
 * copies an object by reflection. It builds a new instance of the same type and copies property
 * values into it, cloning FrameworkElement values recursively and filling read-only list
 * properties item by item. SetDefaults prepares a newly made element at a point, adds it to the
 * element list, and records that point as the original top and left. Both constructors start with
 * empty lists and no object kind chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Collections;
using Graphics.Controls;
using System.Windows.Media;
using System.Linq.Expressions;

namespace Graphics
{
	public partial class GOCreateTool
	{
        #region Properties

        private List<Point> m_oCreationPoints;

		public List<Point> CreationPoints
		{
			get { return m_oCreationPoints; }
		}

		private List<FrameworkElement> m_oFrameworkElements;
        private Type netControlType;
        private bool netControlBrowseable;
        private string userObjectParentName;
        private bool userObjectIncludeBackground;
        private GView.GraphicsObjects m_oGraphicsObject;
        private Canvas m_oCanvas;
        private GView currentView;
        /// <summary>
        /// Both stay at -1 until SetDefaults stores a point.
        /// </summary>
        private double originalTop = -1;
        private double originalLeft = -1;
        private static GOCreateTool Instance;

        public Type NetControl
        {
            get
            {
                return netControlType;
            }
            set
            {
                netControlType = value;
            }
        }
        public bool NetControlBrowseable
        {
            get
            {
                return netControlBrowseable;
            }
            set
            {
                netControlBrowseable = value;
            }
        }
        public List<ObjectTagItem> UserObjectTags { get; set; }
        public List<IGraphicObject> UserObjectChildren { get; set; }
        public string UserObjectParentName
        {
            get
            {
                return userObjectParentName;
            }
            set
            {
                userObjectParentName = value;
            }
        }
        public bool UserObjectIncludeBackground
        {
            get
            {
                return userObjectIncludeBackground;
            }
            set
            {
                userObjectIncludeBackground = value;
            }
        }
        #endregion
        /// <summary>
        /// Only the two-argument constructor sets currentView, so here it stays null.
        /// </summary>
        public GOCreateTool(Canvas canvas)
		{
			m_oCreationPoints = new List<Point>();
			m_oCanvas = canvas;
			m_oFrameworkElements = new List<FrameworkElement>();
			m_oGraphicsObject = GView.GraphicsObjects.None;
		}

		public GOCreateTool(Canvas canvas, GView view)
		{
			currentView = view;
			m_oCanvas = canvas;
			m_oFrameworkElements = new List<FrameworkElement>();
			m_oGraphicsObject = GView.GraphicsObjects.None;
			m_oCreationPoints = new List<Point>();
		}

		/// <summary>
		/// A null input returns a new Rectangle with a light gray stroke of thickness 2. The count
		/// is passed by value, so increments inside a recursive call do not come back to the
		/// caller. For example, at count 3499 one more FrameworkElement is cloned, and any later
		/// ones in this call are skipped.
		/// </summary>
		private object CloneObject(object oOriginalObject, int count = 0)
		{
			object oClonedObject = null;

			if (oOriginalObject != null)
			{

				// This call is outside the try, so a type with no parameterless constructor makes
				// the whole clone throw.
				oClonedObject = Activator.CreateInstance(oOriginalObject.GetType());

				PropertyInfo[] oPropertyInfos = oOriginalObject.GetType().GetProperties();

				for (int i = 0; i < oPropertyInfos.Length; i++)
				{
					PropertyInfo prop = oPropertyInfos[i];

					if (prop != null)
					{
						object propValue = null;

						// A failure while reading or setting one property is swallowed. That
						// property keeps the new instance's value, and the loop goes on to the
						// next one.
						try
						{
							object child = prop.GetValue(oOriginalObject, null);

							if (child != null)
							{
								if (prop.CanWrite)
								{
									// Elements are cloned rather than assigned, so the copy does
									// not hold the same element instance as the original.
									if (child is FrameworkElement)
									{
										if (count < 3500)
										{
											count++;
											propValue = CloneObject(child, count);
										}
									}
									else
									{
										// Other values are assigned as they are, so reference-type
										// values end up shared by the original and the copy.
										propValue = prop.GetValue(oOriginalObject, null);
									}

									if (propValue != null)
									{
										oClonedObject.GetType().GetProperty(prop.Name).SetValue(oClonedObject, propValue, null);
									}
								}
								else if (child.GetType().GetInterfaces().Contains(typeof(IList)))
								{
									// A list property that cannot be set is filled through the
									// list the new instance already exposes. If that list is null,
									// every item is skipped.
									IList list = child as IList;
									IList newList = oClonedObject.GetType().GetProperty(prop.Name).GetValue(oClonedObject, null) as IList;

									IEnumerator enumerator = list.GetEnumerator();

									try
									{
										object current;

										while (enumerator.MoveNext())
										{
											current = enumerator.Current;
											if (newList == null)
											{
												continue;
											}
											object newCopy = null;
											if (current is FrameworkElement)
											{
												if (count < 3500)
												{
													count++;
													newCopy = CloneObject(current, count);
												}

											}
											else if (current is ICloneable)
											{
												newCopy = ((ICloneable)current).Clone();
											}
											else
											{
												newCopy = current;
											}

											if (newCopy != null)
											{
												// An item already present by Contains equality is
												// not added again.
												if (!newList.Contains(newCopy))
												{
													newList.Add(newCopy);
												}
											}
										}
									}

									finally
									{
										// Disposes the enumerator the way a foreach loop would.
										IDisposable disposable = enumerator as IDisposable;

										if (disposable != null)
										{
											disposable.Dispose();
										}
									}
								}
							}

						}
						catch (Exception)
						{
						}
					}
				}
			}
			else
			{
				return new Rectangle() { StrokeThickness = 2, Stroke = System.Windows.Media.Brushes.LightGray };
			}

			return oClonedObject;
		}

		private void SetDefaults(FrameworkElement oObject, Point pt)
		{
			oObject.Name = "CreationObject";

			m_oFrameworkElements.Add(oObject);

			if ((oObject is System.Windows.Shapes.Polyline)
				|| (oObject is System.Windows.Shapes.Line)
				|| (oObject is System.Windows.Shapes.Polygon))
			{
				((Shape)oObject).Stroke = System.Windows.Media.Brushes.Black;
				((Shape)oObject).StrokeThickness = 1;
				// Adding pt twice gives a zero-length first segment at the start point.
				if (oObject is Polyline)
				{
					((Polyline)oObject).Points.Add(pt);
					((Polyline)oObject).Points.Add(pt);
				}
				else if (oObject is System.Windows.Shapes.Polygon)
				{
					((Polygon)oObject).Points.Add(pt);
					((Polygon)oObject).Points.Add(pt);
				}
				else if (oObject is Line)
				{
					((Line)oObject).X1 = pt.X;
					((Line)oObject).Y1 = pt.Y;
				}
			}
			else
			{
				// Elements that are not line shapes are placed with the Canvas attached
				// properties, so their top-left corner sits at pt.
				Canvas.SetTop(oObject, pt.Y);
				Canvas.SetLeft(oObject, pt.X);
			}

			// Stored for every element type, including line shapes that were not positioned with
			// Canvas.SetTop and Canvas.SetLeft.
			originalTop = pt.Y;
			originalLeft = pt.X;
		}
	}
}
