/*
 * Rearranges the objects returned by GetObjectsToAlignResizeOrSpacing along one axis. Each method
 * insertion-sorts them by position, leaves the first where it is and places the rest one after
 * another from its far edge. It updates both the Canvas position of the component and the object's
 * stored location. All moves of one call are grouped into one compound undo step, and m_bMoving is
 * cleared afterwards.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        private void RemoveHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            double w;
            int i;
            List<IGraphicObject> oSortedGObjects = [];
            foreach (IGraphicObject O in GetObjectsToAlignResizeOrSpacing())
            {
                i = 0;

                // Insertion sort by left edge: an object goes before the first one lying strictly
                // further right, so objects with equal lefts keep their incoming order.
                foreach (IGraphicObject oGraphObj in oSortedGObjects)
                {
                    if (oGraphObj.Location._Left > O.Location._Left)
                    {
                        break;
                    }
                    i++;
                }

                oSortedGObjects.Insert(i, O);
            }

            // Packing starts at the right edge of the leftmost object; First() throws if there are
            // no objects.
            w = oSortedGObjects.First().Location._Left + oSortedGObjects.First().Size._Width;

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (IGraphicObject oGraphObj in oSortedGObjects)
            {
                if (oGraphObj == oSortedGObjects.First())
                {
                    continue;
                }

                // Objects built from points get only their Location updated, not a Canvas.SetLeft
                // call.
                if (!(oGraphObj is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(oGraphObj.Component, w);
                }

                oGraphObj.Location._Left = w;
                // Each object starts where the previous one ends, so no gap is left between them.
                w += oGraphObj.Size._Width;
            }

            m_oUndoRedoHistory.EndCompoundDo();
            m_bMoving = false;
        }

        private void IncreaseVerticalSpacing(IGraphicObject oGraphicObject)
        {
            double y;
            double h;
            double s;
            int i;
            List<IGraphicObject> oSortedGraphicObjects = [];

            y = 0;

            foreach (IGraphicObject O in GetObjectsToAlignResizeOrSpacing())
            {
                i = 0;

                foreach (IGraphicObject oGraphObj in oSortedGraphicObjects)
                {
                    if (oGraphObj.Location._Top > O.Location._Top)
                    {
                        break;
                    }

                    i++;
                }

                oSortedGraphicObjects.Insert(i, O);
                // y collects the total height of all objects, used to work out the current free
                // space.
                y += O.Size._Height;
            }

            s = oSortedGraphicObjects.First().Location._Top;
            // Average gap plus 10. Example: heights 20, 20, 20 at tops 0, 30, 60 with three
            // selected gives (80 - 0 - 60) / 2 + 10 = 20. The count comes from m_oSelectedObjects,
            // not from the sorted list.
            h = (oSortedGraphicObjects.Last().Location._Top + oSortedGraphicObjects.Last().Size._Height - s - y) / (m_oSelectedObjects.Count - 1) + 10;
            // The result is negative only when overlaps outweigh the added 10; a fixed gap of 10
            // is then used.
            if (h < 0)
            {
                h = 10;
            }

            s = oSortedGraphicObjects.First().Location._Top + oSortedGraphicObjects.First().Size._Height;

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (IGraphicObject oGraphObj in oSortedGraphicObjects)
            {
                if (oGraphObj == oSortedGraphicObjects.First())
                {
                    continue;
                }

                // Continuing the example, the second object moves to 40 and the third to 80.
                s += h;

                if (!(oGraphObj is AbstractGObjectWithPoints))
                {
                    Canvas.SetTop(oGraphObj.Component, s);
                }

                oGraphObj.Location._Top = s;
                s += oGraphObj.Size._Height;
            }

            m_oUndoRedoHistory.EndCompoundDo();
            m_bMoving = false;
        }
    }
}
