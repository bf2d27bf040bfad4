using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// Visual tree lookups and the dispatcher that background work hands its UI updates to.
    /// </summary>
    public static class UIHelper
    {
        private static Dispatcher auxDispatcher;

        /// <summary>
        /// The dispatcher of the user interface: the one set here, else the application's; null
        /// when there is no application (then callers fall back to the current thread's).
        /// </summary>
        public static Dispatcher AuxDispatcher
        {
            get { return auxDispatcher ?? Application.Current?.Dispatcher; }
            set { auxDispatcher = value; }
        }

        /// <summary>
        /// The nearest ancestor of the element in the visual tree (or, past the visual tree, the
        /// logical tree) that is a T; null when there is none.
        /// </summary>
        public static T FindVisualAncestorByType<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(current);
                if (parent is T found)
                    return found;
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// The first element under the given one in the visual tree (breadth first, nearest
        /// first) that is a T; null when there is none.
        /// </summary>
        public static T FindVisualDescendantByType<T>(DependencyObject element) where T : DependencyObject
        {
            if (element == null)
                return null;
            var pending = new System.Collections.Generic.Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                if (!(current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                    continue;
                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                        return found;
                    pending.Enqueue(child);
                }
            }
            return null;
        }
    }
}
