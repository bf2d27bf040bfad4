// ******************************************************************
// Graphics Object Create Tool
// ******************************************************************

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using ConfigSuite;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Newtonsoft.Json;
using WPFHelpers;
using WPFHelpers.Dialogs;
namespace Graphics
{
    #region Graphics Object Create Tool

    public partial class GOCreateTool
    {
        #region Private Methods

        /// <summary>
        /// Clamps each axis to an area running from minus one canvas size up to twice the canvas
        /// size. For example, with ActualHeight 300, a Y of 700 becomes 600 and a Y of -450 becomes
        /// -300. Point is a struct, so the caller's point is left untouched.
        /// </summary>
        private Point getValidPointPosition(Point pt)
        {
            Point oPt = pt;

            // verify that the point is WITHIN the canvas, but the client can draw outside the client view
            // allow twice the size of the client canvas to be the size of the allowed area
            if (oPt.Y > m_oCanvas.ActualHeight * 2)
                oPt.Y = m_oCanvas.ActualHeight * 2; // entire extended client outside
            else
                if (oPt.Y < (m_oCanvas.ActualHeight * -1))
                    oPt.Y = (m_oCanvas.ActualHeight * -1); // entire extended client outside

            // X is clamped on its own against ActualWidth, so a point may be adjusted on one axis
            // only.
            if (oPt.X > m_oCanvas.ActualWidth * 2)
                oPt.X = m_oCanvas.ActualWidth * 2; // entire extended client outside
            else
                if (oPt.X < (m_oCanvas.ActualWidth * -1))
                    oPt.X = (m_oCanvas.ActualWidth * -1); // entire extended client outside

            return oPt;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns true while any creation tool is selected; NONE means nothing is being drawn.
        /// </summary>
        public Boolean IsCreatingAnObject()
        {
            return m_oGraphicsObject != GraphicsObjects.NONE;
        }

        /// <summary>
        /// Every creation tool listed gets the cross cursor, while NONE and any enum value not
        /// listed fall through to the arrow.
        /// </summary>
        public Cursor CurrentCursor()
        {
            switch (m_oGraphicsObject)
            {
                case GraphicsObjects.NONE:
                    return System.Windows.Input.Cursors.Arrow;
                case GraphicsObjects.Circle:
                case GraphicsObjects.Polygon:
                case GraphicsObjects.PolyLine:
                case GraphicsObjects.Line:
                case GraphicsObjects.Rectangle:
                case GraphicsObjects.MultiLineText:
                case GraphicsObjects.PolyLineText:
                case GraphicsObjects.Arrow:
                case GraphicsObjects.Image:
                case GraphicsObjects.Equipment:
                case GraphicsObjects.Class:
                case GraphicsObjects.Parameter:
                    return System.Windows.Input.Cursors.Cross; // default for creating a new object
            }
            return System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Setting this only replaces the field; creation points and framework elements already
        /// collected are left as they are.
        /// </summary>
        public GraphicsObjects CurrentTool
        {
            get { return m_oGraphicsObject; }
            set { m_oGraphicsObject = value; }
        }

        /// <summary>
        /// Finalizing needs at least one framework element, plus a minimum count of creation points
        /// for some tools. Tools not listed, such as Circle, Rectangle or Arrow, need nothing
        /// beyond the element.
        /// </summary>
        public Boolean CanFinalize()
        {
            // Minimal requirements:
            if (m_oFrameworkElements.Count == 0)
                return false;

            // Object specific requirements:
            switch (m_oGraphicsObject)
            {
                case GraphicsObjects.MultiLineText:
                    {
                        // Multi-line text needs exactly two creation points, so one or three
                        // points fail.
                        if (m_oCreationPoints.Count != 2)
                            return false;
                        break;
                    }
                case GraphicsObjects.Polygon:
                case GraphicsObjects.PolyLine:
                    {
                        // Polygon and PolyLine need three or more points, so two points fail.
                        if (m_oCreationPoints.Count < 3)
                            return false;
                        break;
                    }
                case GraphicsObjects.Line:
                    {
                        // A line needs at least two points.
                        if (m_oCreationPoints.Count < 2)
                            return false;
                        break;
                    }
            }

            return true;
        }

        #endregion

        #region Static Methods

        // Calculate represents the absolute bounding rectangle of the polyline
        public static void CalculateBoundingRect(PointCollection oPointsCollection, ref Double left, ref Double top,
                                                 ref Double right, ref Double bottom)
        {
            // An empty collection returns early and leaves the caller's four ref values unchanged.
            if (oPointsCollection.Count == 0)
                return;

            // The four edges start at extreme values in opposite directions, so the first point
            // overwrites all four.
            left = 1e10;
            top = 1e10;
            right = -1e10;
            bottom = -1e10;

            // Each edge widens to include every point; for example, points (5,2) and (1,8) give
            // left 1, top 2, right 5, bottom 8.
            foreach (Point oPt in oPointsCollection)
            {
                left = oPt.X < left ? oPt.X : left;
                top = oPt.Y < top ? oPt.Y : top;
                right = oPt.X > right ? oPt.X : right;
                bottom = oPt.Y > bottom ? oPt.Y : bottom;
            }
        }

        #endregion
    }

    #endregion
}
