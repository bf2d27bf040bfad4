using Graphics.Objects.Properties;
using static Graphics.GView;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Graphics
{
    /// <summary>
    ///     This class handles the creation of different kind of object types
    /// </summary>
    public partial class GOCreateTool
    {
        /// <summary>
        ///     Get the value for a thumb in the position point
        /// </summary>
        /// <param name="pt">The point of the thumb</param>
        /// <returns>The valid thumb position</returns>
        private Point getValidPointPosition(Point pt)
        {
            var point = pt;

            // Keeps the point within one canvas size beyond each edge, from -ActualWidth to
            // 2*ActualWidth on X and the same with ActualHeight on Y. For a 400 wide canvas, X =
            // -900 becomes -400 and X = 1000 becomes 800.
            if (point.X < m_oCanvas.ActualWidth * -1) point.X = m_oCanvas.ActualWidth * -1;
            if (point.X > m_oCanvas.ActualWidth * 2) point.X = m_oCanvas.ActualWidth * 2;

            if (point.Y < m_oCanvas.ActualHeight * -1) point.Y = m_oCanvas.ActualHeight * -1;
            if (point.Y > m_oCanvas.ActualHeight * 2) point.Y = m_oCanvas.ActualHeight * 2;

            return point;
        }

        /// <summary>
        ///     Determines if we are creating an object
        /// </summary>
        /// <returns>True/False</returns>
        public bool IsCreatingAnObject()
        {
            return m_oGraphicsObject != GraphicsObjects.None;
        }

        /// <summary>
        ///     Property getter about which cursor must be set for each object type
        /// </summary>
        /// <returns>Mouse cursor</returns>
        public Cursor CurrentCursor()
        {
            GraphicsObjects oGraphicsObject;
            oGraphicsObject = m_oGraphicsObject;
            // Only enum values 1 through 36 get the cross cursor; every value outside that range,
            // including the one cast to 0, falls back to the arrow.
            if ((int)oGraphicsObject < 1 || (int)oGraphicsObject > 36)
            {
                return Cursors.Arrow;
            }
            return Cursors.Cross;
        }

        /// <summary>
        ///     Property to set
        /// </summary>
        public GraphicsObjects CurrentTool
        {
            set
            {
                m_oGraphicsObject = value;
            }
            get
            {
                return m_oGraphicsObject;
            }
        }

        /// <summary>
        ///     Determines if we can conclude the insertion of the object
        /// </summary>
        /// <returns>True if ready for insertion, false otherwise</returns>
        public bool CanFinalize()
        {
            // Nothing has been drawn yet, so there is nothing to insert, whatever the tool.
            if (m_oFrameworkElements.Count == 0)
            {
                return false;
            }

            switch (m_oGraphicsObject)
            {
                case GraphicsObjects.Line:
                    // A line is only complete once exactly two creation points exist.
                    return m_oCreationPoints.Count == 2;
                case GraphicsObjects.Polygon:
                case GraphicsObjects.PolyLine:
                    // Polygons and polylines never report completion here, since their point count
                    // is open-ended.
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        ///     Calculates bounding rect from a pointscollection
        /// </summary>
        public static void CalculateBoundingRect(PointCollection oPointsCollection,
            ref double left, ref double top, ref double right, ref double bottom)
        {
            // On an empty collection the ref values are left untouched, so the caller's initial
            // values are the result.
            if (oPointsCollection.Count == 0)
            {
                return;
            }

            // Start from extreme sentinels so the first point always replaces them; points beyond
            // plus or minus 1e10 would not be captured correctly.
            left = 10000000000.0;
            right = -10000000000.0;
            top = 10000000000.0;
            bottom = -10000000000.0;

            foreach (Point current in oPointsCollection)
            {
                left = ((current.X < left) ? current.X : left);
                top = ((current.Y < top) ? current.Y : top);
                right = ((current.X > right) ? current.X : right);
                bottom = ((current.Y > bottom) ? current.Y : bottom);
            }
        }
    }
}
