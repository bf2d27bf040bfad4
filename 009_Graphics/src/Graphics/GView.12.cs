/*
 * Spreads the objects chosen for aligning or spacing evenly along one axis. Each method sorts them
 * by left or top edge and computes a single gap from the span between the first object's start and
 * the last object's end, minus their summed sizes. It then places every object after the first at
 * the previous object's end plus that gap. All moves form one compound undo step, and the moving
 * flag is cleared afterwards.
 */
using Editors;
using Graphics.Mementos;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Graphics;
using Graphics.Objects;
using DynamicExpresso;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using ConfigSuite;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Popup = System.Windows.Controls.Primitives.Popup;

namespace Graphics
{
    public partial class GView : System.Windows.Controls.Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        private void MakeHorizontalSpacingEqual(IGraphicObject oGraphicObject)
        {
            double dTotalSize = 0d;
            List<IGraphicObject> oSortedObjects = new List<IGraphicObject>();

            foreach (IGraphicObject oObject in GetObjectsToAlignResizeOrSpacing())
            {
                // Insertion sort by left edge: an object goes before the first already-sorted one
                // whose left is strictly greater, so objects with equal lefts keep their
                // enumeration order.
                int iIndex = 0;
                foreach (IGraphicObject oSorted in oSortedObjects)
                {
                    if (oSorted.Location._Left > oObject.Location._Left)
                        break;
                    iIndex++;
                }
                oSortedObjects.Insert(iIndex, oObject);
                dTotalSize += oObject.Size._Width;
            }

            // First() throws if no objects are returned.
            double dStart = oSortedObjects.First().Location._Left;
            // Example with lefts 0, 50 and 200, widths 20, 30 and 40, and three selected objects:
            // span 240 minus total 90 leaves 150, giving a gap of 75. The middle object moves to
            // 95, and the last lands at 200, unchanged.
            double dSpacing = (oSortedObjects.Last().Location._Left + oSortedObjects.Last().Size._Width - dStart - dTotalSize) / (m_oSelectedObjects.Count - 1);
            // Overlapping objects can make the free space negative; a fixed gap of 10 is used
            // then.
            if (dSpacing < 0d)
                dSpacing = 10d;

            // The first sorted object never moves; placement chains from its right edge.
            double dEnd = oSortedObjects.First().Location._Left + oSortedObjects.First().Size._Width;

            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (IGraphicObject oObject in oSortedObjects)
            {
                if (oObject == oSortedObjects.First())
                    continue;

                double dPosition = dEnd + dSpacing;
                // Objects defined by points are not positioned through the canvas attached
                // property; only their Location is updated.
                if (!(oObject is AbstractGObjectWithPoints))
                    Canvas.SetLeft(oObject.Component, dPosition);
                oObject.Location._Left = dPosition;
                dEnd = dPosition + oObject.Size._Width;
            }
            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }

        private void MakeVerticalSpacingEqual(IGraphicObject oGraphicObject)
        {
            double dTotalSize = 0d;
            List<IGraphicObject> oSortedObjects = new List<IGraphicObject>();

            foreach (IGraphicObject oObject in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                foreach (IGraphicObject oSorted in oSortedObjects)
                {
                    if (oSorted.Location._Top > oObject.Location._Top)
                        break;
                    iIndex++;
                }
                oSortedObjects.Insert(iIndex, oObject);
                dTotalSize += oObject.Size._Height;
            }

            double dStart = oSortedObjects.First().Location._Top;
            // Same computation as the horizontal case, using top edges and heights.
            double dSpacing = (oSortedObjects.Last().Location._Top + oSortedObjects.Last().Size._Height - dStart - dTotalSize) / (m_oSelectedObjects.Count - 1);
            if (dSpacing < 0d)
                dSpacing = 10d;

            double dEnd = oSortedObjects.First().Location._Top + oSortedObjects.First().Size._Height;

            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (IGraphicObject oObject in oSortedObjects)
            {
                if (oObject == oSortedObjects.First())
                    continue;

                double dPosition = dEnd + dSpacing;
                // As horizontally, point-based objects only get their Location top changed.
                if (!(oObject is AbstractGObjectWithPoints))
                    Canvas.SetTop(oObject.Component, dPosition);
                oObject.Location._Top = dPosition;
                dEnd = dPosition + oObject.Size._Height;
            }
            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }
    }
}
