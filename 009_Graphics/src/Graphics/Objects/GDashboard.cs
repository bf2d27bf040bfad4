/*
 * Starts move and resize drags for dashboard elements shown inside adorned controls. Each
 * mouse-down handler maps the pressed adorner back to its GUserObject through FindUserObject. It
 * then records shared drag state (selectedObject, adornedControl, dragMode, dragOrigin,
 * elementPosition, and for resizing activeHandle and startSize) for the handlers that run while
 * the mouse moves. Presses left of or above the canvas origin, or made while isDragAllowed is
 * true, are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Graphics.Objects.Adorners;
using Graphics.Resources;

namespace Graphics.Objects
{
    public partial class GDashboard : AbstractGObjectWithoutAction
    { 
        /// <summary>
        /// Searches linearly by reference equality with each object's Component, so the first match
        /// wins. Returns null for a null element or when nothing matches.
        /// </summary>
        GUserObject FindUserObject(FrameworkElement element)
        {
            if (element != null)
            {
                foreach (GUserObject userObject in userObjects)
                {
                    if (userObject.Component == element)
                    {
                        return userObject;
                    }
                }
            }
            return null;
        }

        void OnDragStarted(object sender, MouseButtonEventArgs e)
        {
            Point p = Mouse.GetPosition(DashboardCanvas);
            // The position is relative to DashboardCanvas, so a negative coordinate means the
            // pointer is outside its left or top edge.
            if (p.X < 0) return;
            if (p.Y < 0) return;
            if (isDragAllowed)
                return;
            ResizeAdornerContent content = sender as ResizeAdornerContent;
            if (content == null)
            {
                return;
            }
            // Climbs from the adorner content to its FrameworkElementAdorner and on to the
            // AdornedControl it decorates. That control's Content is the user object's component.
            AdornedControl control = (((sender as ResizeAdornerContent).Parent as FrameworkElementAdorner).AdornedElement as AdornedControl);
            GUserObject userObject = FindUserObject(control.Content as FrameworkElement);
            if (userObject == null)
            {
                // An adorner with no matching object ends the gesture through the button-up
                // handler.
                OnMouseLeftButtonUp(sender, e);
                return;
            }
            selectedObject = userObject;
            adornedControl = control;
            dragMode = DragMode.Move;
            dragOrigin = p;
            // The control's canvas offsets at the press are stored with dragOrigin as the starting
            // point of the move.
            elementPosition.X = Canvas.GetLeft(control);
            elementPosition.Y = Canvas.GetTop(control);
            Mouse.OverrideCursor = Cursors.ScrollAll;
        }

        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point p = Mouse.GetPosition(DashboardCanvas);
            if (p.X < 0) return;
            if (p.Y < 0) return;
            if (isDragAllowed)
                return;
            AdornedControl control = (sender as AdornedControl);
            if (control == null)
                return;
            // Hides the previously hovered adorner first, so only one stays visible.
            if (hoveredAdorner != null && hoveredAdorner != control)
            {
                hoveredAdorner.IsAdornerVisible = false;
            }
            hoveredAdorner = control;
            hoveredAdorner.IsAdornerVisible = true;
            GUserObject userObject = FindUserObject(control.Content as FrameworkElement);
            if (userObject == null)
            {
                OnMouseLeftButtonUp(sender, e);
                return;
            }
            selectedObject = userObject;
            adornedControl = control;
            dragMode = DragMode.Move;
            dragOrigin = p;
            elementPosition.X = Canvas.GetLeft(control);
            elementPosition.Y = Canvas.GetTop(control);
            Mouse.OverrideCursor = Cursors.ScrollAll;
        }

        void OnResizeHandleMouseDown(object sender, MouseButtonEventArgs args)
        {
            Rectangle rectangle = sender as Rectangle;
            if (rectangle == null)
                return;
            // The handle rectangle sits in a Canvas inside ResizeAdornerContent, three parents
            // below the adorner. The hard casts throw if that nesting differs.
            AdornedControl control = (((ResizeAdornerContent)((Canvas)rectangle.Parent).Parent).Parent as FrameworkElementAdorner).AdornedElement as AdornedControl;
            adornedControl = control;
            GUserObject userObject = FindUserObject(control.Content as FrameworkElement);
            if (userObject == null)
                return;
            // The rectangle's Name selects the handle, and the handle's numeric value indexes
            // resizeCursors. The cursor array order must therefore follow the handle values.
            activeHandle = handleLookup[rectangle.Name];
            dragMode = DragMode.Resize;
            Mouse.OverrideCursor = resizeCursors[(int)handleLookup[rectangle.Name]];
            previousCursor = Mouse.OverrideCursor;
            dragOrigin = Mouse.GetPosition(DashboardCanvas);
            // Records the starting width and height that the resize is measured against.
            startSize.X = userObject.Size._Width;
            startSize.Y = userObject.Size._Height;
            elementPosition.X = Canvas.GetLeft(control);
            elementPosition.Y = Canvas.GetTop(control);
            selectedObject = userObject;
            // Marks the press handled so later handlers on its route ignore it.
            args.Handled = true;
        }
    }
}
