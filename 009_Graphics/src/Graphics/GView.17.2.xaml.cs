/*
 * Distributes the objects returned by GetObjectsToAlignResizeOrSpacing so the gaps between them
 * are equal, either horizontally or vertically. Each method sorts the objects by position,
 * computes one common gap from the free space inside the span, then places each object after the
 * previous one's far edge. The moves are recorded as one compound undo step.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Kernel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per View.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Keeps the leftmost object fixed and repositions the rest along the x axis; the
        /// oGraphicObject argument is not read.
        /// </summary>
        private void MakeHorizontalSpacingEqual(IGraphicObject oGraphicObject)
        {
            double dLength = 0;
            List<IGraphicObject> oSortedObjects = new List<IGraphicObject>();

            // Insertion sort by left edge; an object whose left equals an already placed one goes
            // after it, so ties keep their input order.
            foreach (var v in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                foreach (var o in oSortedObjects)
                {
                    if (o.Location._Left > v.Location._Left)
                    {
                        break;
                    }
                    iIndex++;
                }
                oSortedObjects.Insert(iIndex, v);
                dLength += v.Size._Width;
            }

            double dStart = oSortedObjects.First().Location._Left;
            // Example with three selected objects at lefts 0, 50 and 200, widths 20, 30 and 40:
            // (200 + 40 - 0 - 90) / 2 = 75.
            double dInterval = (oSortedObjects.Last().Location._Left + oSortedObjects.Last().Size._Width - dStart - dLength)/(m_oSelectedObjects.Count -1);
            // A negative gap means the widths exceed the span, so a fixed gap of 10 is used
            // instead.
            if (dInterval < 0)
            {
                dInterval = 10;
            }

            double dNext = oSortedObjects.First().Location._Left + oSortedObjects.First().Size._Width;

            // Grouping the moves lets a single undo restore every object together.
            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var v in oSortedObjects)
            {
                if (v != oSortedObjects.First())
                {
                    double dPosition = dNext + dInterval;
                    // Objects built from points only get their Location updated here, not a Canvas
                    // left value.
                    if (!(v is AbstractGObjectWithPoints))
                    {
                        Canvas.SetLeft((UIElement)v.Component, dPosition);
                    }
                    v.Location._Left = dPosition;
                    // In the example, the second object goes to 20 + 75 = 95 and the third to 125
                    // + 75 = 200.
                    dNext = dPosition + v.Size._Width;
                }
            }

            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }

        /// <summary>
        /// The vertical counterpart, using top edges and heights in place of left edges and widths.
        /// </summary>
        private void MakeVerticalSpacingEqual(IGraphicObject oGraphicObject)
        {
            double dLength = 0;
            List<IGraphicObject> oSortedObjects = new List<IGraphicObject>();

            foreach (var v in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                foreach (var o in oSortedObjects)
                {
                    if (o.Location._Top > v.Location._Top)
                    {
                        break;
                    }
                    iIndex++;
                }
                oSortedObjects.Insert(iIndex, v);
                dLength += v.Size._Height;
            }

            double dStart = oSortedObjects.First().Location._Top;
            double dInterval = (oSortedObjects.Last().Location._Top + oSortedObjects.Last().Size._Height - dStart - dLength) / (m_oSelectedObjects.Count - 1);
            if (dInterval < 0)
            {
                dInterval = 10;
            }

            double dNext = oSortedObjects.First().Location._Top + oSortedObjects.First().Size._Height;

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var v in oSortedObjects)
            {
                if (v != oSortedObjects.First())
                {
                    double dPosition = dNext + dInterval;
                    if (!(v is AbstractGObjectWithPoints))
                    {
                        Canvas.SetTop((UIElement)v.Component, dPosition);
                    }
                    v.Location._Top = dPosition;
                    dNext = dPosition + v.Size._Height;
                }
            }

            m_oUndoRedoHistory.EndCompoundDo();

            // Clears the moving flag once the objects have been repositioned.
            m_bMoving = false;
        }
    }
}
