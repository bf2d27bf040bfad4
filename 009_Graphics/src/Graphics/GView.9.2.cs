/*
 * Restacks the objects from GetObjectsToAlignResizeOrSpacing vertically. Two methods sort them by
 * top and re-place them below the topmost one, either with smaller gaps or with none. A third
 * lines up their bottom edges with a given object. Each new top is written to the object's
 * Location, and also to Canvas.SetTop unless the object is point-based. Each method groups its
 * writes into one compound undo step, so a single undo reverts the whole change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Editors.AlarmsEditors;
using Editors.ImagesEditors;
using Graphics.Controls;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Resources;
using Graphics.Windows;
using LibraryBAG;
using Utils;
using Image = Graphics.Objects.Image;

namespace Graphics;

/// <summary>
/// Graphics View control class
/// </summary>
public partial class GView : Grid, IView
{
    #region Private members

    /// <summary>
    /// Decrease Vertical Spacing
    /// </summary>
    /// <param name="oGraphicObject">Graphic Object</param>
    private void DecreaseVerticalSpacing(IGraphicObject oGraphicObject)
    {
        double dTotalHeight = 0;

        // Objects to align, ordered by their top position
        List<IGraphicObject> oObjectsToAlign = [];

        // Insertion sort by top. The loop breaks only on a strictly greater top, so objects with
        // equal tops keep their enumeration order.
        foreach (IGraphicObject oObject in GetObjectsToAlignResizeOrSpacing())
        {
            int iIndex = 0;

            foreach (IGraphicObject oSortedObject in oObjectsToAlign)
            {
                if (oSortedObject.Location._Top > oObject.Location._Top)
                {
                    break;
                }

                iIndex++;
            }

            oObjectsToAlign.Insert(iIndex, oObject);

            // Store the sum of the heights of all the objects
            dTotalHeight += oObject.Size._Height;
        }

        // Current average gap minus 10, divided over one less than the selected count. Example:
        // three objects of height 20, first top 0, last top 100: (100 + 20 - 0 - 60) / 2 - 10 =
        // 20.
        double dSpacing = (
                    oObjectsToAlign.Last().Location._Top +
                    oObjectsToAlign.Last().Size._Height -
                    oObjectsToAlign.First().Location._Top -
                    dTotalHeight
                ) / (m_oSelectedObjects.Count - 1) - 10;

        // Clamped at zero, so when gaps are already small the objects end up touching rather than
        // overlapping.
        if (dSpacing < 0)
        {
            dSpacing = 0;
        }

        // Running bottom edge; the topmost object stays where it is and anchors the stack.
        double dSum = oObjectsToAlign.First().Location._Top +
            oObjectsToAlign.First().Size._Height;

        // Groups every move below into one undo entry.
        m_oUndoRedoHistory.BeginCompoundDo();

        // Apply changes, will launch ObjectPropertyModified events
        foreach (IGraphicObject oObject in oObjectsToAlign)
        {
            if (oObject == oObjectsToAlign.First())
            {
                continue;
            }

            double dTop = dSum + dSpacing;

            // Point-based objects are not moved through the Canvas attached property; only their
            // Location is updated.
            if (oObject is not AbstractGObjectWithPoints)
            {
                Canvas.SetTop(oObject.Component, dTop);
            }

            oObject.Location._Top = dTop;

            // The next object is placed below this one's new bottom, keeping the sorted order.
            dSum = dTop + oObject.Size._Height;
        }

        m_oUndoRedoHistory.EndCompoundDo();

        // Clears the moving flag once spacing has been applied.
        m_bMoving = false;
    }

    /// <summary>
    /// Remove Vertical Spacing
    /// </summary>
    /// <param name="oGraphicObject">Graphic Object</param>
    private void RemoveVerticalSpacing(IGraphicObject oGraphicObject)
    {
        // Objects to align, ordered by their top position
        List<IGraphicObject> oObjectsToAlign = [];

        foreach (IGraphicObject oObject in GetObjectsToAlignResizeOrSpacing())
        {
            int iIndex = 0;

            foreach (IGraphicObject oSortedObject in oObjectsToAlign)
            {
                if (oSortedObject.Location._Top > oObject.Location._Top)
                {
                    break;
                }

                iIndex++;
            }

            oObjectsToAlign.Insert(iIndex, oObject);
        }

        // Same anchor as above but with zero gap. Example: first top 10, height 30 puts the next
        // top at 40; if that one is 20 high, the third goes to 60.
        double dSum = oObjectsToAlign.First().Location._Top +
            oObjectsToAlign.First().Size._Height;

        m_oUndoRedoHistory.BeginCompoundDo();

        // Apply changes, will launch ObjectPropertyModified events
        foreach (IGraphicObject oObject in oObjectsToAlign)
        {
            if (oObject == oObjectsToAlign.First())
            {
                continue;
            }

            if (oObject is not AbstractGObjectWithPoints)
            {
                Canvas.SetTop(oObject.Component, dSum);
            }

            oObject.Location._Top = dSum;

            dSum += oObject.Size._Height;
        }

        m_oUndoRedoHistory.EndCompoundDo();

        m_bMoving = false;
    }

    /// <summary>
    /// Align Bottoms
    /// </summary>
    /// <param name="oGraphicObject">Graphic Object</param>
    private void AlignBottoms(IGraphicObject oGraphicObject)
    {
        // Reference bottom edge taken from the passed object; dHeight is declared here for reuse
        // in the loop.
        double dBottom = oGraphicObject.Location._Top +
            oGraphicObject.Size._Height, dHeight;

        m_oUndoRedoHistory.BeginCompoundDo();

        // Apply changes, will launch ObjectPropertyModified events
        foreach (IGraphicObject oObject in GetObjectsToAlignResizeOrSpacing())
        {
            // The reference object keeps its position.
            if (oObject == oGraphicObject)
            {
                continue;
            }

            dHeight = oObject.Size._Height;

            if (oObject is not AbstractGObjectWithPoints)
            {
                Canvas.SetTop(oObject.Component, dBottom - dHeight);
            }

            // Top is the reference bottom minus the object's own height. Example: bottom 100,
            // height 30 gives top 70.
            oObject.Location._Top = dBottom - dHeight;
        }

        m_oUndoRedoHistory.EndCompoundDo();
    }
    #endregion
}
