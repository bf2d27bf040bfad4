/*
 * Spaces the current selection of graphic objects evenly along the x axis, making the gap between
 * neighbours wider or narrower by a fixed step of 10. Both methods sort the objects left to right
 * and work out the current average gap from the span and the total width. They then keep the
 * leftmost object in place and lay each later object out after the right edge of the one before
 * it, all inside one compound undo step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Graphics.Mementos;
using Graphics.Objects;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Widens every gap to the current average gap plus 10; the oGraphicObject argument is not
        /// read. With no objects to space, First() throws InvalidOperationException.
        /// </summary>
        void IncreaseHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            double dSize = 0;
            double dIncrementalSize;
            double dArrangedLeftPositionOfSelectedObj;
            List<IGraphicObject> oTempObject = new List<IGraphicObject>();
            // Order the selected objects from left to right.
            foreach (IGraphicObject oCurrentGraphicObject in GetObjectsToAlignResizeOrSpacing())
            {
                // Insertion sort by Left: each object is placed before the first one that lies
                // strictly further right, so objects with equal Left keep the order they were
                // enumerated in.
                int iIndex = 0;
                foreach (IGraphicObject oSortedGraphicObject in oTempObject)
                {
                    if (oSortedGraphicObject.Location._Left > oCurrentGraphicObject.Location._Left)
                    {
                        break;
                    }
                    iIndex++;
                }
                oTempObject.Insert(iIndex, oCurrentGraphicObject);
                // Total size of all Selected controls
                dSize += oCurrentGraphicObject.Size._Width;
            }

            double dFirstLeft = oTempObject.First().Location._Left;
            // Free space over the count of m_oSelectedObjects less one gives the average gap. For
            // example, widths 20, 30 and 40 at lefts 0, 50 and 100 give (140 - 90) / 2 + 10 = 35.
            dIncrementalSize = ((oTempObject.Last().Location._Left + oTempObject.Last().Size._Width - dFirstLeft - dSize) /
                        (m_oSelectedObjects.Count - 1)) + 10;

            // A negative result means the objects overlap, so the gap falls back to 10.
            if (dIncrementalSize < 0)
            {
                dIncrementalSize = 10; // Minimum spacing
            }

            // Running right edge of the last object laid out, which starts at the leftmost object.
            dArrangedLeftPositionOfSelectedObj = oTempObject.First().Location._Left + oTempObject.First().Size._Width;

            // The moves are wrapped in BeginCompoundDo and EndCompoundDo on the undo history, so
            // they are grouped as one compound step.
            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (IGraphicObject oTempGraphicObject in oTempObject)
            {
                // The leftmost object is the anchor and does not move.
                if (oTempGraphicObject == oTempObject.First())
                {
                    continue;
                }
                double dLeft = dArrangedLeftPositionOfSelectedObj + dIncrementalSize;
                // Objects of type AbstractGObjectWithPoints get only their Location changed; the
                // others are also moved on the canvas.
                if (!(oTempGraphicObject is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(oTempGraphicObject.Component, dLeft);
                }
                oTempGraphicObject.Location._Left = dLeft;

                // Update the Size of all the objects
                dArrangedLeftPositionOfSelectedObj = dLeft + oTempGraphicObject.Size._Width;
            }
            m_oUndoRedoHistory.EndCompoundDo();

            // Clears the moving flag once the layout is done.
            m_bMoving = false;
        }

        /// <summary>
        /// Narrows every gap to the current average gap minus 10, using the same sort and layout as
        /// the widening method.
        /// </summary>
        void DecreaseHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            List<IGraphicObject> oTempObject = new List<IGraphicObject>();
            double dSize;
            double dIncrementalSize;
            double dArrangedLeftPositionOfSelectedObj;
            // Total size of all Selected controls
            dSize = 0;
            // Order the selected objects from left to right.
            foreach (IGraphicObject oCurrentGraphicObject in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                foreach (IGraphicObject oSortedGraphicObject in oTempObject)
                {
                    if (oSortedGraphicObject.Location._Left > oCurrentGraphicObject.Location._Left)
                    {
                        break;
                    }
                    iIndex++;
                }
                oTempObject.Insert(iIndex, oCurrentGraphicObject);
                dSize += oCurrentGraphicObject.Size._Width;
            }

            double dFirstLeft = oTempObject.First().Location._Left;
            // With the same example, (140 - 90) / 2 - 10 = 15, so the objects land at lefts 0, 35
            // and 80.
            dIncrementalSize = ((oTempObject.Last().Location._Left + oTempObject.Last().Size._Width - dFirstLeft - dSize) /
                        (m_oSelectedObjects.Count - 1)) - 10;

            // Unlike widening, the gap clamps at 0 here, which leaves overlapping or touching
            // objects edge to edge.
            if (dIncrementalSize < 0)
            {
                dIncrementalSize = 0;
            }

            dArrangedLeftPositionOfSelectedObj = oTempObject.First().Location._Left + oTempObject.First().Size._Width;

            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (IGraphicObject l in oTempObject)
            {
                if (l == oTempObject.First())
                {
                    continue;
                }
                double dLeft = dArrangedLeftPositionOfSelectedObj + dIncrementalSize;
                if (!(l is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(l.Component, dLeft);
                }
                l.Location._Left = dLeft;
                // Update the Size of all the objects
                dArrangedLeftPositionOfSelectedObj = dLeft + l.Size._Width;
            }
            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }
        #endregion
    }
}
