/*
 * Resolves a named object style through the current view, or returns a new default Style when no
 * view is set.
 */
using Graphics.CreateTools;
using System.Windows;

namespace Graphics
{
    public partial class GOCreateTool
    {
        private System.Windows.Style Obj_GetObjectStyleEvent(string styleName)
        {
            // Without a view, every style name gets a fresh Style rather than null.
            if (currentView != null)
                return currentView.Gobj_GetObjectStyleEvent(styleName);
            else
                return new Style();
        }
    }
}
