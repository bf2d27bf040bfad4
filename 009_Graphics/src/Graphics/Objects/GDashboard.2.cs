/*
 * Lets a user drag and resize objects on a dashboard canvas, and handles the dashboard's save,
 * config and lock clicks, its teardown and its post-deserialization setup. Mouse-move reads drag
 * state that other code sets when a drag starts: dragMode, dragOrigin, elementPosition, startSize,
 * activeHandle, selectedObject and adornedControl. From that state it moves or resizes the
 * selected object within the dashboard's Size and marks the dashboard dirty. Button-up, or a move
 * seen with the button already released, clears that state to end the drag. Dispose detaches the
 * canvas handlers and property-change subscriptions before releasing the owned objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GDashboard :
        AbstractGObjectWithoutAction
    {
        /// <summary>
        /// Runs on every preview mouse move over the canvas. Positions are measured from
        /// dragOrigin, so each step is computed from the start of the drag and not from the
        /// previous move.
        /// </summary>
        private void OnDashboardMouseMove(object sender, MouseEventArgs e)
        {
            // While isDragAllowed is true, this handler does nothing at all.
            if (isDragAllowed)
            {
                return;
            }
            // If the button was released outside the canvas, button-up may never have reached it,
            // so the drag is ended here instead.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                Mouse.OverrideCursor = null;
                if (selectedObject != null)
                {
                    // Passing null is allowed because OnMouseLeftButtonUp checks its event args
                    // before using them.
                    OnMouseLeftButtonUp(sender, null);
                }
                return;
            }
            if (dragMode == DragMode.None)
            {
                Mouse.OverrideCursor = null;
                return;
            }
            if (dragMode == DragMode.Move)
            {
                // Mouse offset since the drag began, added to the element's start position to get
                // its new top-left corner.
                Point oPoint = Mouse.GetPosition(DashboardCanvas) - (Vector)dragOrigin;
                Point oNewLocation = elementPosition + (Vector)oPoint;
                Mouse.OverrideCursor = Cursors.ScrollAll;

                GSize oSize = selectedObject.Size;
                // Keeps the object inside the dashboard. With width 800 and object width 200, an X
                // of 700 clamps to 600. Math.Max stops the upper bound going below zero when the
                // object is wider than the dashboard.
                oNewLocation.X = Math.Clamp(oNewLocation.X, 0d, Math.Max(0d, Size._Width - oSize._Width));
                oNewLocation.Y = Math.Clamp(oNewLocation.Y, 0d, Math.Max(0d, Size._Height - oSize._Height));

                Canvas.SetLeft(adornedControl, oNewLocation.X);
                Canvas.SetTop(adornedControl, oNewLocation.Y);

                ChangeIsDirty(true);
                return;
            }
            if (dragMode != DragMode.Resize)
            {
                return;
            }

            Point vCanvasMove = Mouse.GetPosition(DashboardCanvas) - (Vector)dragOrigin;
            Mouse.OverrideCursor = previousCursor;
            if (vCanvasMove.X == 0d && vCanvasMove.Y == 0d)
            {
                return;
            }

            // Flips the sign of the delta on the axes where a handle grows the object by moving
            // left or up, so dragging outward always enlarges it. BottomRight keeps the raw delta.
            switch (activeHandle)
            {
                case ResizeHandle.TopLeft:
                    vCanvasMove.X = -vCanvasMove.X;
                    vCanvasMove.Y = -vCanvasMove.Y;
                    break;
                case ResizeHandle.TopRight:
                    vCanvasMove.Y = -vCanvasMove.Y;
                    break;
                case ResizeHandle.BottomLeft:
                    vCanvasMove.X = -vCanvasMove.X;
                    break;
            }

            Point vSize = startSize + (Vector)vCanvasMove;
            // Keeps the trial size positive so the ratios below stay meaningful.
            vSize.X = Math.Max(vSize.X, 1d);
            vSize.Y = Math.Max(vSize.Y, 1d);

            // Averages the two axis ratios so the aspect ratio stays fixed. From 100x50, a delta
            // of (20,0) gives ratios 1.2 and 1.0, a zoom of 1.1, and a size of 110x55.
            double dZoom = ((vSize.X / startSize.X) + (vSize.Y / startSize.Y)) / 2d;
            Point vNewSize = new Point(startSize.X * dZoom, startSize.Y * dZoom);
            // Rejects a step that would make either side smaller than 10. The last accepted size
            // stays in place.
            if (vNewSize.X < 10d || vNewSize.Y < 10d)
            {
                return;
            }

            // Change in size, subtracted from the start position. For the example above at
            // (200,100), the offset is (-10,-5) and moveVector is (190,95). It becomes the new
            // left and/or top for handles that keep the opposite edge fixed.
            Point offset = startSize - (Vector)vNewSize;
            Point moveVector = elementPosition + (Vector)offset;

            GUserObject oUserObject = selectedObject;
            if (!oUserObject.CanResize)
            {
                return;
            }

            // Each handle checks only the edges it moves. Any bound that would be crossed rejects
            // the whole step, so nothing is partly applied.
            switch (activeHandle)
            {
                case ResizeHandle.TopLeft:
                    if (moveVector.X < 0d)
                    {
                        return;
                    }
                    if (moveVector.Y < 0d)
                    {
                        return;
                    }
                    Canvas.SetLeft(adornedControl, moveVector.X);
                    Canvas.SetTop(adornedControl, moveVector.Y);
                    oUserObject.ForceUpdateSize(vNewSize.X, vNewSize.Y);
                    break;
                case ResizeHandle.TopRight:
                    // TopRight keeps the left edge, so only the new right edge is checked against
                    // the dashboard width.
                    if (elementPosition.X + vNewSize.X > Size._Width)
                    {
                        return;
                    }
                    if (moveVector.Y < 0d)
                    {
                        return;
                    }
                    Canvas.SetTop(adornedControl, moveVector.Y);
                    oUserObject.ForceUpdateSize(vNewSize.X, vNewSize.Y);
                    break;
                case ResizeHandle.BottomRight:
                    // BottomRight keeps the top-left corner, so only the new bottom-right corner
                    // is checked.
                    Point oBottomRight = elementPosition + (Vector)vNewSize;
                    if (oBottomRight.X > Size._Width)
                    {
                        return;
                    }
                    if (oBottomRight.Y > Size._Height)
                    {
                        return;
                    }
                    oUserObject.ForceUpdateSize(vNewSize.X, vNewSize.Y);
                    break;
                case ResizeHandle.BottomLeft:
                    if (moveVector.X < 0d)
                    {
                        return;
                    }
                    if (elementPosition.Y + vNewSize.Y > Size._Height)
                    {
                        return;
                    }
                    oUserObject.ForceUpdateSize(vNewSize.X, vNewSize.Y);
                    Canvas.SetLeft(adornedControl, moveVector.X);
                    break;
                default:
                    return;
            }
            // Reached only when a resize was applied. Every rejected step returns before this
            // line.
            ChangeIsDirty(true);
        }

        /// <summary>
        /// Ends any drag. It is called both as the canvas button-up handler and directly from
        /// mouse-move with null args.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragMode = DragMode.None;
            Mouse.OverrideCursor = null;
            selectedObject = null;
            adornedControl = null;
            if (e != null)
            {
                // Leaves the event unhandled so other handlers still receive it.
                e.Handled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                if (userObjects != null)
                {
                    // Loops over a copy, so the loop is not disturbed if RemoveUserObject changes
                    // userObjects.
                    List<GUserObject> lUserObjects = new List<GUserObject>(userObjects);
                    foreach (GUserObject oUserObject in lUserObjects)
                    {
                        RemoveUserObject(oUserObject, true);
                    }
                    userObjects.Clear();
                    lUserObjects.Clear();
                }

                if (BackgroundBrush != null)
                {
                    // Unsubscribes before disposing, so the brush and its expression no longer
                    // call back into this dashboard.
                    BackgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    BackgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (BackgroundBrush.Expression != null)
                    {
                        BackgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        BackgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        BackgroundBrush.Expression.Dispose();
                        BackgroundBrush.Expression = null;
                    }
                    BackgroundBrush.Dispose();
                    BackgroundBrush = null;
                }

                if (TagsDocuments != null)
                {
                    TagsDocuments.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    TagsDocuments.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    TagsDocuments.Dispose();
                    TagsDocuments = null;
                }

                if (DashboardCanvas != null)
                {
                    // Detaches the handlers attached to the canvas before the reference is
                    // dropped.
                    DashboardCanvas.PreviewMouseMove -= OnDashboardMouseMove;
                    DashboardCanvas.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
                    DashboardCanvas = null;
                }

                PrimaryImage = null;
                SecondaryImage = null;
            }
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext stContext)
        {
            // TagsDocuments can be null after deserialization, so an empty one is created to keep
            // later code from seeing null.
            if (TagsDocuments == null)
            {
                TagsDocuments = new GDashboardTagsDocuments();
            }
            // The permission configs are rebuilt here on every deserialization instead of being
            // restored from the stream.
            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.DO_ACTION);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.ESIGN);
        }

        private void OnSaveClick(object sender, MouseButtonEventArgs e)
        {
            // ChangeSaving is called once before and once after SaveTemplates. The dirty flag is
            // cleared only after both calls.
            ChangeSaving();
            SaveTemplates();
            ChangeSaving();
            ChangeIsDirty(false);
        }

        private void OnConfigClick(object sender, MouseButtonEventArgs e)
        {
            ShowConfigDialog(true);
        }

        private void OnLockClick(object sender, MouseButtonEventArgs e)
        {
            ChangeLock();
        }
    }
}
