/*
 * Spacing commands for the GView editing grid. Each method takes the objects from
 * GetObjectsToAlignResizeOrSpacing, sorts them along one axis, keeps the first in place and moves
 * each later object relative to the previous one. RemoveHorizontalSpacing packs objects left to
 * right with no gap. IncreaseVerticalSpacing stacks them top to bottom using the average existing
 * gap plus 10. Both group their moves into one compound undo step and clear m_bMoving when done.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, INotifyPropertyChanged
    {
        private void RemoveHorizontalSpacing(IGraphicObject oGraphicObject)
        {
            double dResult = 0;
            List<IGraphicObject> oGraphicObjectsToAlignResizeOrSpacing = new List<IGraphicObject>();
            double dNewLeft;
            double dFirstLeft;
            foreach (IGraphicObject oSelectedGraphicObject in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                // Insertion sort by left edge: the loop stops at the first strictly greater Left,
                // so objects with equal Left stay in the order they were returned.
                foreach (IGraphicObject oO in oGraphicObjectsToAlignResizeOrSpacing)
                {
                    if (oO.Location._Left > oSelectedGraphicObject.Location._Left)
                    {
                        break;
                    }
                    ++iIndex;
                }
                oGraphicObjectsToAlignResizeOrSpacing.Insert(iIndex, oSelectedGraphicObject);
            }

            if (dResult < 0)
            {
                dResult = 0;
            }

            // The running edge starts at the right edge of the leftmost object, which itself is
            // never moved.
            dFirstLeft = oGraphicObjectsToAlignResizeOrSpacing.First().Location._Left + oGraphicObjectsToAlignResizeOrSpacing.First().Size._Width;

            // The compound step groups every move below so that a single undo reverts the whole
            // operation.
            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (IGraphicObject oGraphicObjectToAlign in oGraphicObjectsToAlignResizeOrSpacing)
            {
                if (oGraphicObjectToAlign == oGraphicObjectsToAlignResizeOrSpacing.First())
                {
                    continue;
                }
                // dResult stays 0, so each object is placed directly against the right edge of the
                // one before it.
                dNewLeft = dFirstLeft + dResult;
                // Points-based objects only have Location updated; other objects also need the
                // Canvas attached Left set on their UI component.
                if (oGraphicObjectToAlign is AbstractGObjectWithPoints)
                {
                    oGraphicObjectToAlign.Location._Left = dNewLeft;
                }
                else
                {
                    Canvas.SetLeft((UIElement)oGraphicObjectToAlign.Component, dNewLeft);
                    oGraphicObjectToAlign.Location._Left = dNewLeft;
                }

                // The edge advances by this object's width, so the widths add up in sorted order.
                dFirstLeft = dNewLeft + oGraphicObjectToAlign.Size._Width;
            }
            m_oUndoRedoHistory.EndCompoundDo();
            m_bMoving = false;

            return;
        }

        private void IncreaseVerticalSpacing(IGraphicObject oGraphicObject)
        {
            double dTotalHeight = 0;
            double dResult;
            double dNewTop;
            List<IGraphicObject> oGraphicObjectsToAlignResizeOrSpacing = new List<IGraphicObject>();
            foreach (IGraphicObject oSelectedGraphicObject in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                    foreach (IGraphicObject oO in oGraphicObjectsToAlignResizeOrSpacing)
                    {
                    if (oO.Location._Top > oSelectedGraphicObject.Location._Top)
                        {
                            break;
                        }
                        ++iIndex;
                    }
                    oGraphicObjectsToAlignResizeOrSpacing.Insert(iIndex, oSelectedGraphicObject);
                    // Heights are summed during the sort so that the free space between objects
                    // can be derived below.
                    dTotalHeight = dTotalHeight + oSelectedGraphicObject.Size._Height;
                }
                double dFirstTop = oGraphicObjectsToAlignResizeOrSpacing.First().Location._Top;
                double dLastTop = oGraphicObjectsToAlignResizeOrSpacing.Last().Location._Top + oGraphicObjectsToAlignResizeOrSpacing.Last().Size._Height;
                    // The average gap plus 10, divided by the selection count minus one. Example:
                    // tops 0, 50 and 120 with heights 20, 20 and 30 give (150 - 0 - 70) / 2 + 10 =
                    // 50.
                    dResult = (dLastTop - dFirstTop - dTotalHeight) / (m_oSelectedObjects.Count - 1) + 10;
                    if (dResult < 0)
                    {
                        // A result below zero means the average gap was under -10, so a fixed gap
                        // of 10 is used instead.
                        dResult = 10;
                    }
                    // The running bottom edge starts at the bottom of the topmost object, which
                    // stays where it is.
                    dNewTop = oGraphicObjectsToAlignResizeOrSpacing.First().Location._Top + oGraphicObjectsToAlignResizeOrSpacing.First().Size._Height;
                    m_oUndoRedoHistory.BeginCompoundDo();
                    foreach (IGraphicObject oGraphicObjectToAlign in oGraphicObjectsToAlignResizeOrSpacing)
                    {
                        if (oGraphicObjectToAlign == oGraphicObjectsToAlignResizeOrSpacing.First())
                        {
                            continue;
                        }
                        double dTop = dNewTop + dResult;
                        if (oGraphicObjectToAlign is AbstractGObjectWithPoints)
                        {
                            oGraphicObjectToAlign.Location._Top = dTop;
                        }
                        else
                        {
                            Canvas.SetTop((UIElement)oGraphicObjectToAlign.Component, dTop);
                            oGraphicObjectToAlign.Location._Top = dTop;
                        }
                        // Continuing the example: the second object moves to 70 and ends at 90,
                        // and the third moves to 140.
                        dNewTop = dTop + oGraphicObjectToAlign.Size._Height;
                    }
                    m_oUndoRedoHistory.EndCompoundDo();
                    m_bMoving = false;
                }
    }
}
