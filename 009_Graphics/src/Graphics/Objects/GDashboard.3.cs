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
        /// Preview handler on a resize frame: pressing the frame body starts a move of the adorned
        /// control, not a resize.
        /// </summary>
        private void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position;
            ResizeAdornerContent resize = null;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            // Position is taken relative to El0Z8QSbZW; negative coordinates mean the press lies
            // left of or above it and is ignored.
            position = Mouse.GetPosition(El0Z8QSbZW);

            if (position.X < 0 || position.Y < 0)
            {
                return;
            }

            // While HZRZ3iDKqi is set, presses start nothing.
            if (HZRZ3iDKqi)
            {
                return;
            }

            resize = sender as ResizeAdornerContent;

            if (resize == null)
            {
                return;
            }

            // The frame sits inside a FrameworkElementAdorner whose adorned element is the
            // AdornedControl being moved.
            adorn = ((resize.Parent as Graphics.Objects.Adorners.FrameworkElementAdorner).AdornedElement as Graphics.Objects.Adorners.AdornedControl);

            userObject = GetUserObject(adorn.Content as FrameworkElement);

            // Content that maps to no user object is passed to element_MouseDownUnhandled instead
            // of starting a drag.
            if (userObject == null)
            {
                element_MouseDownUnhandled(sender, e);
                return;
            }

            E54Zeso3Fw = userObject;
            eLTZW4US7T = adorn;
            MZ5ZC8CcQj = DragMode.move;

            // The press point and the control's Canvas offset are stored so later moves can be
            // applied as a delta from this start.
            hqhZkgQ2Oj = position;

            IvHZX17ZpT.Y = Canvas.GetTop(adorn);
            IvHZX17ZpT.X = Canvas.GetLeft(adorn);

            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollAll;
        }

        private void element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            position = Mouse.GetPosition(El0Z8QSbZW);

            if (position.X < 0 || position.Y < 0)
            {
                return;
            }

            if (HZRZ3iDKqi)
            {
                return;
            }

            adorn = sender as Graphics.Objects.Adorners.AdornedControl;

            if (adorn == null)
            {
                return;
            }

            // Only one adorner is visible at a time: the previously selected control loses its
            // frame before the new one shows it.
            if (EuUZ41OUos != null && adorn != EuUZ41OUos)
            {
                EuUZ41OUos.IsAdornerVisible = false;
            }

            EuUZ41OUos = adorn;
            EuUZ41OUos.IsAdornerVisible = true;

            userObject = GetUserObject(adorn.Content as FrameworkElement);

            if (userObject == null)
            {
                element_MouseDownUnhandled(sender, e);
                return;
            }

            E54Zeso3Fw = userObject;
            eLTZW4US7T = adorn;
            MZ5ZC8CcQj = DragMode.move;

            hqhZkgQ2Oj = position;

            IvHZX17ZpT.X = Canvas.GetLeft(adorn);
            IvHZX17ZpT.Y = Canvas.GetTop(adorn);

            Mouse.OverrideCursor = System.Windows.Input.Cursors.ScrollAll;
        }

        private void element_MouseDownLineResizeStart(object sender, MouseButtonEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            Graphics.Objects.Adorners.AdornedControl adorn = null;
            GUserObject userObject = null;

            if (rect != null)
            {
                // Edge handles are Rectangles in a Canvas inside the ResizeAdornerContent, so
                // three Parent steps reach the adorner.
                adorn = ((((rect.Parent as Canvas).Parent as ResizeAdornerContent).Parent as Graphics.Objects.Adorners.FrameworkElementAdorner).AdornedElement as Graphics.Objects.Adorners.AdornedControl);
            }
            else
            {
                return;
            }

            eLTZW4US7T = adorn;

            userObject = GetUserObject(adorn.Content as FrameworkElement);

            // The handle's Name keys WUNZM4gIE3; the same value, cast to int, indexes IOaZJgX3Ua
            // for the cursor.
            pBvZ11pmob = WUNZM4gIE3[rect.Name];

            MZ5ZC8CcQj = DragMode.resize;

            Mouse.OverrideCursor = IOaZJgX3Ua[(int)WUNZM4gIE3[rect.Name]];
            P4tZ70609a = Mouse.OverrideCursor;

            hqhZkgQ2Oj = Mouse.GetPosition(El0Z8QSbZW);

            // Start size, position and cursor are captured so the resize is computed relative to
            // them.
            Bo0ZltMg6s.X = userObject.Size._Width;
            Bo0ZltMg6s.Y = userObject.Size._Height;
            IvHZX17ZpT.X = Canvas.GetLeft(adorn);
            IvHZX17ZpT.Y = Canvas.GetTop(adorn);

            E54Zeso3Fw = userObject;

            // Marked handled so the press does not also reach the move handlers.
            e.Handled = true;
        }
    }
}
