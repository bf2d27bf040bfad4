/*
 * Drags the selected graphic objects across the top canvas by a pointer offset and scrolls the
 * scroll viewer when the pointer is in an edge zone. MovingObjects first caps the scroll step to a
 * maximum speed. It then moves either the single selected object, whose position is checked by
 * offsetPanel.ValidateObjectLocation, or a multi-object selection, whose combined bounding box is
 * kept between minus one and two times the canvas size. Fields such as isMouseOutOfLimit, the
 * edges flags and _mouseInitialPoint persist between calls. Once an object hits a limit it stays
 * there until the pointer returns past its grab point, and then it jumps back under the pointer.
 * Finally the view is scrolled and the document is marked dirty.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Editors;
using Graphics.Controls;
using Can = WPFHelpers.Controls.Canvas;
using Point = System.Windows.Point;
using System.Windows.Controls;
using Graphics.Objects;
using ConfigSuite.ProjectSettings;
using Kernel;
using Frame = Graphics.Objects.GFrame;
using Point2ptObject = Graphics.Objects.AbstractGObjectWithPoints;
using System.Windows.Threading;

namespace Graphics
{
    public partial class GView : System.Windows.Controls.Grid, IView
    {
        //handling the movement of the objects on the top canvas

        #region Moving Area

        //main function to move the objects drawn
        private void MovingObjects(double offsetX, double offsetY)
        {
            // Raised for the duration of the call and lowered again at the very end.
            MouseMoving = true;

            // Records whether any object was actually repositioned, so the dirty flag can follow a
            // real move.
            bool hasMoved = false;

            //offsets used to scroll the view, limited by the maximum speed
            double dragDeltaX = offsetX;
            // dragDeltaX/Y are the values that get capped and passed to validation and scrolling,
            // while offsetX/Y are what objects are moved by; both start equal.
            double dragDeltaY = offsetY;

            //handles the movement on offset site
            ViewEdge edge = GetCurrentScrollViewerEdge(false);

            // Set on every call, so scrolling mode also turns off as soon as the pointer leaves
            // the edge zones.
            DynamicCanvas.IsScrolling = edge != ViewEdge.None;

            // Capping only matters when an edge is hit and the viewer can scroll along an axis the
            // offset moves on; with ScrollableWidth 0 and offsetY 0 nothing is capped.
            if (edge != ViewEdge.None
                && ((offsetX != 0 && scroll.ScrollableWidth > 0) || (offsetY != 0 && scroll.ScrollableHeight > 0)))
            {
                // ViewEdge is tested as a flags value, and both the outer and the inner zone of a
                // side count as scrolling toward that side.
                bool scrollRight = (edge & ViewEdge.Right) != 0 || (edge & ViewEdge.InnerRight) != 0;
                bool scrollLeft = (edge & ViewEdge.Left) != 0 || (edge & ViewEdge.InnerLeft) != 0;
                bool scrollBottom = (edge & ViewEdge.Bottom) != 0 || (edge & ViewEdge.InnerBottom) != 0;
                bool scrollTop = (edge & ViewEdge.Top) != 0 || (edge & ViewEdge.InnerTop) != 0;

                //maximum speed system can preview distance changes
                double maxDistance = 1.0;

                // Computes the selection's extent from each object's Location and Size; with an
                // empty list all four values stay null, the comparison below is false and
                // maxDistance stays 1.0.
                if (m_oSelectedObjects != null)
                {
                    double? lastObjLeft = null;
                    double? lastObjRight = null;
                    double? lastObjTop = null;
                    double? lastObjBottom = null;

                    //iterating and processing all the objects currently being moved
                    foreach (IGraphicObject obj in m_oSelectedObjects)
                    {
                        //leftest point among the all objects
                        lastObjLeft = lastObjLeft is null ? obj.Location._Left : System.Math.Min(lastObjLeft.Value, obj.Location._Left);
                        //the highest point among the all objects
                        lastObjTop = lastObjTop is null ? obj.Location._Top : System.Math.Min(lastObjTop.Value, obj.Location._Top);
                        //rightest point among the all objects
                        lastObjRight = lastObjRight is null ? obj.Location._Left + obj.Size._Width : System.Math.Max(lastObjRight.Value, obj.Location._Left + obj.Size._Width);
                        //the lowest point among the all objects
                        lastObjBottom = lastObjBottom is null ? obj.Location._Top + obj.Size._Height : System.Math.Max(lastObjBottom.Value, obj.Location._Top + obj.Size._Height);
                    }

                    // Lifted nullable arithmetic: the result is null if no object contributed.
                    double? selectionWidth = lastObjRight - lastObjLeft;
                    double? selectionHeight = lastObjBottom - lastObjTop;

                    //a selection bigger than the visible area scrolls slower
                    if (selectionWidth > scroll.ViewportWidth || selectionHeight > scroll.ViewportHeight)
                    {
                        // Example: a selection 1200 wide in an 800-wide viewport caps the step at
                        // 0.8 instead of 1.0.
                        maxDistance = 0.8;
                    }
                }

                //limiting the scrolling speed of the canvas
                if (scrollRight && offsetX > maxDistance)
                {
                    // Example: offsetX 5 while scrolling right gives dragDeltaX 1.0; offsetX
                    // itself is left unchanged here.
                    dragDeltaX = maxDistance;
                }

                // Mirror of the right-hand cap for negative offsets; the sign of the step is kept.
                if (scrollLeft && offsetX < -maxDistance)
                {
                    dragDeltaX = -maxDistance;
                }

                if (scrollBottom && offsetY > maxDistance)
                {
                    dragDeltaY = maxDistance;
                }

                if (scrollTop && offsetY < -maxDistance)
                {
                    dragDeltaY = -maxDistance;
                }
            }

            // Single-object path; the object's own validation decides the limits.
            if (m_oSelectedObjects.Count == 1)
            {
                // A GViewElement is turned into null, so this path never moves it.
                AbstractGObject abstractObj = m_oSelectedObjects[0] is GViewElement
                    ? null
                    : m_oSelectedObjects[0] as AbstractGObject;

                if (abstractObj != null)
                {
                    if (abstractObj.Draggable == false)
                    {
                        // An undraggable object is left where it is; the flag is never cleared in
                        // this path.
                        isMovingUndraggable = true;
                    }
                    //the groupings are locked, when groupings are locked,
                    //cannot move the objects within
                    else if (!(abstractObj is GGrouping gObj && gObj.IsLocked == true))
                    {
                        // ValidateObjectLocation may rewrite the deltas and edges through ref; a
                        // false result freezes the object via the out-of-limit branch below.
                        if (!offsetPanel.ValidateObjectLocation(abstractObj, ref dragDeltaX, ref dragDeltaY, ref edges))
                        {
                            isMouseOutOfLimit = true;
                        }

                        if (!isMouseOutOfLimit)
                        {
                            //decrease the handler speed depending in how much it moved in offset
                            updateOffsetMovingObjects(ref offsetX, ref offsetY, dragDeltaX, dragDeltaY, edge);

                            //apply the change in the selected object
                            Point newPoint = SnapPointToGrid(
                                new(abstractObj.Location._Left + offsetX,
                                abstractObj.Location._Top + offsetY));

                            abstractObj.Location._Left = newPoint.X;
                            abstractObj.Location._Top = newPoint.Y;
                        }
                        else
                        {
                            // The grab point of the pointer relative to the object's component;
                            // this path expects an entry for the object.
                            Point mouseInit = _mouseInitialPoint[abstractObj];

                            // While pinned to a horizontal edge, the object moves horizontally
                            // only once the pointer comes back to or past its grab X; that step
                            // clears the edge flag.
                            if (edges[ViewEdge.Right] || edges[ViewEdge.Left])
                            {
                                if (edges[ViewEdge.Right] && Mouse.GetPosition(abstractObj.Component).X <= mouseInit.X)
                                {
                                    edges[ViewEdge.Right] = false;
                                    abstractObj.Location._Left += offsetX;
                                }
                                else if (edges[ViewEdge.Left] && Mouse.GetPosition(abstractObj.Component).X >= mouseInit.X)
                                {
                                    edges[ViewEdge.Left] = false;
                                    abstractObj.Location._Left += offsetX;
                                }
                            }
                            else
                            {
                                // No horizontal edge is pinned, so the object can still slide
                                // along a vertical edge.
                                abstractObj.Location._Left += offsetX;
                            }

                            // Same rule as the horizontal case, applied to the top and bottom
                            // edges with the grab Y.
                            if (edges[ViewEdge.Top] || edges[ViewEdge.Bottom])
                            {
                                if (edges[ViewEdge.Bottom] && Mouse.GetPosition(abstractObj.Component).Y <= mouseInit.Y)
                                {
                                    edges[ViewEdge.Bottom] = false;
                                    abstractObj.Location._Top += offsetY;
                                }
                                else if (edges[ViewEdge.Top] && Mouse.GetPosition(abstractObj.Component).Y >= mouseInit.Y)
                                {
                                    edges[ViewEdge.Top] = false;
                                    abstractObj.Location._Top += offsetY;
                                }
                            }
                            else
                            {
                                abstractObj.Location._Top += offsetY;
                            }

                            //back inside the limits, the object follows the mouse again
                            if (!edges.Values.Contains(true))
                            {
                                // With every edge flag cleared, the object is placed so the grab
                                // point sits under the pointer, e.g. pointer (300,200) and grab
                                // (20,10) give (280,190).
                                isMouseOutOfLimit = false;

                                abstractObj.Location._Left = Mouse.GetPosition(topCanvas).X - mouseInit.X;
                                abstractObj.Location._Top = Mouse.GetPosition(topCanvas).Y - mouseInit.Y;
                            }
                        }

                        // Point-based objects are not positioned through canvas attached
                        // properties here; only their Location changes.
                        if (abstractObj is not AbstractGObjectWithPoints)
                        {
                            Can.SetLeft(abstractObj.Component, abstractObj.Location._Left);
                            Can.SetTop(abstractObj.Component, abstractObj.Location._Top);

                            // The as cast passes null for any object that is not a GNetControl.
                            NetControlWrapperHelper(abstractObj as GNetControl);
                        }

                        hasMoved = true;
                    }
                }
            }
            else if (m_oSelectedObjects.Count > 1)
            {
                // Multi-object path; the limits apply to the union of the bounding boxes.
                double boundsTop = 0;
                double boundsBottom = 0;
                double boundsLeft = 0;
                double boundsRight = 0;

                int count = 0;

                // Starts true and is cleared by the first draggable object, so it stays true only
                // if every selected object is undraggable; locked groupings still clear it before
                // being skipped.
                isMovingUndraggable = true;

                //bounding box of all the objects being moved
                foreach (IGraphicObject obj in m_oSelectedObjects)
                {
                    if (obj is AbstractGObject abstractObj && abstractObj.Draggable == false)
                    {
                        continue;
                    }

                    isMovingUndraggable = false;

                    if (obj is GGrouping gObj && gObj.IsLocked == true)
                    {
                        continue;
                    }

                    // Bounds are measured by offsetPanel relative to topCanvas; undraggable
                    // objects and locked groupings are left out of the box.
                    Rect bounds = offsetPanel.GetElementBoundingBox(obj as AbstractGObject, topCanvas);

                    // The first box seeds all four values, so the zero start values never widen
                    // the union.
                    if (count == 0)
                    {
                        boundsRight = bounds.Right;
                        boundsLeft = bounds.Left;
                        boundsTop = bounds.Top;
                        boundsBottom = bounds.Bottom;
                    }
                    else
                    {
                        if (bounds.Right > boundsRight)
                        {
                            boundsRight = bounds.Right;
                        }

                        if (bounds.Left < boundsLeft)
                        {
                            boundsLeft = bounds.Left;
                        }

                        if (bounds.Top < boundsTop)
                        {
                            boundsTop = bounds.Top;
                        }

                        if (bounds.Bottom > boundsBottom)
                        {
                            boundsBottom = bounds.Bottom;
                        }
                    }

                    count++;
                }

                //limiting the selection to the canvas area
                if (boundsBottom + offsetY >= topCanvas.ActualHeight * 2)
                {
                    isMouseOutOfLimit = true;
                    edges[ViewEdge.Bottom] = true;
                    offsetY = topCanvas.ActualHeight * 2 - boundsBottom;
                }

                // Same truncation on the right edge against twice the canvas width.
                if (boundsRight + offsetX >= topCanvas.ActualWidth * 2)
                {
                    isMouseOutOfLimit = true;
                    edges[ViewEdge.Right] = true;
                    offsetX = topCanvas.ActualWidth * 2 - boundsRight;
                }

                // The top limit is one canvas height above the origin; offsetY is cut so the box
                // top lands on it.
                if (boundsTop + offsetY <= -topCanvas.ActualHeight)
                {
                    isMouseOutOfLimit = true;
                    edges[ViewEdge.Top] = true;
                    offsetY = -topCanvas.ActualHeight - boundsTop;
                }

                // The left limit is one canvas width left of the origin; offsetX is cut so the box
                // left lands on it.
                if (boundsLeft + offsetX <= -topCanvas.ActualWidth)
                {
                    isMouseOutOfLimit = true;
                    edges[ViewEdge.Left] = true;
                    offsetX = -topCanvas.ActualWidth - boundsLeft;
                }

                //iterating through the list of object being moved
                foreach (IGraphicObject obj in m_oSelectedObjects)
                {
                    // The same objects skipped in the bounding pass are skipped here, so only the
                    // measured objects move.
                    if (obj is AbstractGObject abstractObj && abstractObj.Draggable == false)
                    {
                        continue;
                    }

                    if (obj is GGrouping gObj && gObj.IsLocked == true)
                    {
                        continue;
                    }

                    // isMouseOutOfLimit can be cleared by one object further down, so later
                    // objects in the same pass take this normal branch, and the ref call may
                    // adjust the shared offsets again for each object.
                    if (!isMouseOutOfLimit)
                    {
                        //decrease the handler speed depending in how much it moved in offset
                        updateOffsetMovingObjects(ref offsetX, ref offsetY, dragDeltaX, dragDeltaY, edge);

                        obj.Location._Left += offsetX;
                        obj.Location._Top += offsetY;
                    }
                    else
                    {
                        // Each object uses its own grab point to decide when the edges release.
                        Point mouseInit = _mouseInitialPoint[obj];

                        if (edges[ViewEdge.Right] || edges[ViewEdge.Left])
                        {
                            if (edges[ViewEdge.Right] && Mouse.GetPosition(obj.Component).X <= mouseInit.X)
                            {
                                edges[ViewEdge.Right] = false;
                                obj.Location._Left += offsetX;
                            }
                            else if (edges[ViewEdge.Left] && Mouse.GetPosition(obj.Component).X >= mouseInit.X)
                            {
                                edges[ViewEdge.Left] = false;
                                obj.Location._Left += offsetX;
                            }
                        }
                        else
                        {
                            obj.Location._Left += offsetX;
                        }

                        if (edges[ViewEdge.Top] || edges[ViewEdge.Bottom])
                        {
                            if (edges[ViewEdge.Bottom] && Mouse.GetPosition(obj.Component).Y <= mouseInit.Y)
                            {
                                edges[ViewEdge.Bottom] = false;
                                obj.Location._Top += offsetY;
                            }
                            else if (edges[ViewEdge.Top] && Mouse.GetPosition(obj.Component).Y >= mouseInit.Y)
                            {
                                edges[ViewEdge.Top] = false;
                                obj.Location._Top += offsetY;
                            }
                        }
                        else
                        {
                            obj.Location._Top += offsetY;
                        }

                        //back inside the limits, the object follows the mouse again
                        if (!edges.Values.Contains(true))
                        {
                            isMouseOutOfLimit = false;

                            obj.Location._Left = Mouse.GetPosition(topCanvas).X - mouseInit.X;
                            obj.Location._Top = Mouse.GetPosition(topCanvas).Y - mouseInit.Y;
                        }
                    }

                    // As in the single path, only objects without point lists get Canvas.Left/Top
                    // updated.
                    if (obj is not AbstractGObjectWithPoints)
                    {
                        Can.SetLeft(obj.Component, obj.Location._Left);
                        Can.SetTop(obj.Component, obj.Location._Top);
                    }

                    hasMoved = true;
                }
            }

            if (edge != ViewEdge.None)
            {
                // The scroll step is scaled by the grid size when the grid is shown, e.g. 1.0 with
                // grid 10 scrolls 10; otherwise the factor is 1.
                int gridSize = ProjectSettingsHandler.ShowGrid ? Document.GridSize : 1;

                UpdateScrollViewerOffset(dragDeltaX * gridSize, dragDeltaY * gridSize, edge);
            }

            if (hasMoved)
            {
                // A real move marks the document as changed.
                _document.IsDirty = true;
            }

            if (!isMovingUndraggable)
            {
                // The document is also marked dirty whenever isMovingUndraggable is false, whether
                // or not hasMoved was set.
                _document.IsDirty = true;
            }

            // Lowered on the single exit path of the method.
            MouseMoving = false;
        }

        #endregion
    }
}
