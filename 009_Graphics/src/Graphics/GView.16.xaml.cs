/*
 * Rearranges the objects returned by GetObjectsToAlignResizeOrSpacing on the canvas, either by
 * restacking them vertically with less or no space between them, or by aligning their bottom edges
 * to a reference object. The two spacing methods first sort the objects by top, keep the first one
 * fixed and place each following object below the previous one's bottom. Each rearrangement runs
 * inside a BeginCompoundDo/EndCompoundDo pair on the undo history.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MessageBox = System.Windows.MessageBox;

using Editors;

using Graphics.Helpers;
using Graphics.Mementos;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Defines the <see cref="GView" />
    /// </summary>
    public partial class GView : IView
    {
        private void DecreaseVerticalSpacing(IGraphicObject oGraphicObject)
        {
            List<IGraphicObject> oGraphicObjectsToResize = new List<IGraphicObject>();

            // value of the sum of the height of all the objects
            double intInBetweenSum = 0;

            // Sorting the objects by their top
            foreach (IGraphicObject graph in GetObjectsToAlignResizeOrSpacing())
            {
                // Insertion sort by top: the new object goes before the first already-sorted
                // object with a strictly greater top, so objects with equal tops keep their
                // enumeration order.
                int iIndex = 0;
                foreach (IGraphicObject oSortedObject in oGraphicObjectsToResize)
                {
                    if (oSortedObject.Location._Top > graph.Location._Top)
                        break;

                    iIndex++;
                }

                oGraphicObjectsToResize.Insert(iIndex, graph);
                intInBetweenSum += graph.Size._Height;
            }

            // First() and Last() throw on an empty sequence, so at least one object is required.
            double dbFirstTop = oGraphicObjectsToResize.First().Location._Top;

            // The free vertical space, from the first top to the last bottom minus all heights, is
            // divided by the number of selected objects minus one and then reduced by 10. Example:
            // tops 0, 50, 120 with heights 20, 20, 30 give (150 - 0 - 70) / 2 - 10 = 30.
            double dbVerticalPadding = (oGraphicObjectsToResize.Last().Location._Top + oGraphicObjectsToResize.Last().Size._Height - dbFirstTop - intInBetweenSum) / (m_oSelectedObjects.Count - 1) - 10; // 10 : decrease step of the padding

            // Clamping at zero stops repeated decreases from making objects overlap.
            if (dbVerticalPadding < 0)
                dbVerticalPadding = 0;

            double dbMinTop = oGraphicObjectsToResize.First().Location._Top + oGraphicObjectsToResize.First().Size._Height;

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var oGraphicObjectToResize in oGraphicObjectsToResize)
            {
                if (oGraphicObjectToResize == oGraphicObjectsToResize.First())
                    continue;

                // Continuing the example, the second object moves to 20 + 30 = 50 and the third to
                // 70 + 30 = 100.
                double dbTop = dbMinTop + dbVerticalPadding;

                // Objects built from points are moved only through Location, while other objects
                // also have their WPF component's Canvas.Top set.
                if (oGraphicObjectToResize is not AbstractGObjectWithPoints)
                    Canvas.SetTop(oGraphicObjectToResize.Component, dbTop);

                oGraphicObjectToResize.Location._Top = dbTop;

                dbMinTop = dbTop + oGraphicObjectToResize.Size._Height;
            }

            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }

        private void RemoveVerticalSpacing(IGraphicObject oGraphicObject)
        {
            List<IGraphicObject> oGraphicObjectsToResize = new List<IGraphicObject>();

            // Sorting the objects by their top
            foreach (IGraphicObject graph in GetObjectsToAlignResizeOrSpacing())
            {
                int iIndex = 0;
                foreach (IGraphicObject oSortedObject in oGraphicObjectsToResize)
                {
                    if (oSortedObject.Location._Top > graph.Location._Top)
                        break;

                    iIndex++;
                }

                oGraphicObjectsToResize.Insert(iIndex, graph);
            }

            // The first sorted object stays in place, and each later object is placed at the
            // previous one's bottom. With tops 0 and 50 and a height of 20, the second object
            // moves to 20.
            double dbMinTop = oGraphicObjectsToResize.First().Location._Top + oGraphicObjectsToResize.First().Size._Height;

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var oGraphicObjectToResize in oGraphicObjectsToResize)
            {
                if (oGraphicObjectToResize == oGraphicObjectsToResize.First())
                    continue;

                double dbTop = dbMinTop;

                if (oGraphicObjectToResize is AbstractGObjectWithPoints)
                    oGraphicObjectToResize.Location._Top = dbTop;
                else
                    Canvas.SetTop(oGraphicObjectToResize.Component, dbTop);

                if (oGraphicObjectToResize is not AbstractGObjectWithPoints)
                    oGraphicObjectToResize.Location._Top = dbTop;

                dbMinTop = dbTop + oGraphicObjectToResize.Size._Height;
            }

            m_oUndoRedoHistory.EndCompoundDo();

            m_bMoving = false;
        }

        private void AlignBottoms(IGraphicObject oGraphicObject)
        {
            // The bottom edge of the reference object is its top plus its height.
            double dbOGBottom = oGraphicObject.Location._Top + oGraphicObject.Size._Height; // Position of the og rectangle

            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var graph in GetObjectsToAlignResizeOrSpacing())
            {
                if (graph == oGraphicObject)
                    continue;

                // The object's size and location are recorded under its index in m_oGraphicsArray
                // before it is moved, so that the compound step can restore them.
                m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(m_oGraphicsArray.IndexOf(graph), graph.Size, graph.Location));
                double dbHeight = graph.Size._Height;

                // This is on purpose because there was some probleme while trying to directly move the rect (gros rectangle noir)
                if (graph is not AbstractGObjectWithPoints)
                    Canvas.SetTop(graph.Component, dbOGBottom - dbHeight);

                // Example: with a reference bottom of 140, an object of height 30 gets a top of
                // 110.
                graph.Location._Top = dbOGBottom - dbHeight;
            }

            m_oUndoRedoHistory.EndCompoundDo();
        }
    }
}
