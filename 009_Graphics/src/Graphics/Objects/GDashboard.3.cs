/*
 * Mouse-down handlers that start a drag on the dashboard canvas. A press on the resize adorner
 * content or on the adorned control starts a move, and a press on a handle rectangle starts a
 * resize. Each handler sets shared fields such as selectedObject, adornedControl, dragMode,
 * dragOrigin and elementPosition, and a resize also sets activeHandle and startSize. For a move, a
 * control with no user object behind it goes to element_MouseDownUnhandled. A resize in that case
 * simply stops.
 */
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Resources;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GDashboard : AbstractGObjectWithoutAction
    {
        /// <summary>
        /// Starts a move when the press lands on a ResizeAdornerContent, walking up through its
        /// FrameworkElementAdorner to the AdornedControl it decorates.
        /// </summary>
        private void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position;
            ResizeAdornerContent resize = null;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            // Position is taken relative to DashboardCanvas; negative coordinates mean the press lies
            // left of or above it and is ignored.
            position = Mouse.GetPosition(DashboardCanvas);

            if (position.X < 0 || position.Y < 0)
            {
                return;
            }

            // While isDragAllowed is set, presses start nothing.
            if (isDragAllowed)
            {
                return;
            }

            resize = sender as ResizeAdornerContent;

            if (resize == null)
            {
                return;
            }

            adorn = ((resize.Parent as Graphics.Objects.Adorners.FrameworkElementAdorner).AdornedElement as Graphics.Objects.Adorners.AdornedControl);

            userObject = GetUserObject(adorn.Content as FrameworkElement);

            if (userObject == null)
            {
                // With no user object behind the adorner, the press goes to
                // element_MouseDownUnhandled instead of starting a move.
                element_MouseDownUnhandled(sender, e);
                return;
            }

            selectedObject = userObject;
            adornedControl = adorn;
            dragMode = DragMode.move;

            // The press point and the control's Canvas Left/Top are stored together, so a later
            // pointer offset can be applied to the starting position.
            dragOrigin = position;

            elementPosition.Y = Canvas.GetTop(adorn);
            elementPosition.X = Canvas.GetLeft(adorn);

            // OverrideCursor applies across the application until it is reset, not just over this
            // element.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollAll;
        }

        /// <summary>
        /// Does the same move start as element_PreviewMouseDown, but the sender is the
        /// AdornedControl itself, and it also updates which adorner is shown.
        /// </summary>
        private void element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            position = Mouse.GetPosition(DashboardCanvas);

            if (position.X < 0 || position.Y < 0)
            {
                return;
            }

            if (isDragAllowed)
            {
                return;
            }

            adorn = sender as Graphics.Objects.Adorners.AdornedControl;

            if (adorn == null)
            {
                return;
            }

            // Only one adorner is visible at a time, so the previously hovered one is hidden
            // unless it is this same control.
            if (hoveredAdorner != null && adorn != hoveredAdorner)
            {
                hoveredAdorner.IsAdornerVisible = false;
            }

            hoveredAdorner = adorn;
            hoveredAdorner.IsAdornerVisible = true;

            userObject = GetUserObject(adorn.Content as FrameworkElement);

            if (userObject == null)
            {
                element_MouseDownUnhandled(sender, e);
                return;
            }

            selectedObject = userObject;
            adornedControl = adorn;
            dragMode = DragMode.move;

            dragOrigin = position;

            elementPosition.X = Canvas.GetLeft(adorn);
            elementPosition.Y = Canvas.GetTop(adorn);

            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollAll;
        }

        /// <summary>
        /// Begins a resize from a handle Rectangle. The AdornedControl is reached through
        /// Rectangle, Canvas, ResizeAdornerContent and FrameworkElementAdorner.
        /// </summary>
        private void element_MouseDownLineResizeStart(object sender, MouseButtonEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            if (rect != null)
            {
                adorn = ((((rect.Parent as Canvas).Parent as ResizeAdornerContent).Parent as Graphics.Objects.Adorners.FrameworkElementAdorner).AdornedElement as Graphics.Objects.Adorners.AdornedControl);
            }
            else
            {
                return;
            }

            adornedControl = adorn;

            userObject = GetUserObject(adorn.Content as FrameworkElement);
            if (userObject == null)
            {
                // adornedControl has already been replaced at this point, even though the resize
                // is abandoned.
                return;
            }

            // The handle's Name keys handleLookup; the same value, cast to int, indexes resizeCursors
            // for the cursor.
            activeHandle = handleLookup[rect.Name];

            dragMode = DragMode.resize;

            Mouse.OverrideCursor = resizeCursors[(int)handleLookup[rect.Name]];
            // previousCursor keeps the resize cursor just chosen for this handle.
            previousCursor = Mouse.OverrideCursor;

            dragOrigin = Mouse.GetPosition(DashboardCanvas);

            // The width, height and Left/Top at press time are the baseline for the resize.
            startSize.X = userObject.Size._Width;
            startSize.Y = userObject.Size._Height;
            elementPosition.X = Canvas.GetLeft(adorn);
            elementPosition.Y = Canvas.GetTop(adorn);

            selectedObject = userObject;

            // Marking the event handled stops later handlers on the route from acting on this
            // press.
            e.Handled = true;
        }
    }
}
