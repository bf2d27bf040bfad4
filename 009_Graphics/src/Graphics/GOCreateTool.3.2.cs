using Graphics;
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom;

using System.Windows;

namespace Graphics
{
    public partial class GOCreateTool
    {
#if false // repeat of GOCreateTool.cs
        GView currentView;
#endif
        private System.Windows.Style Obj_GetObjectStyleEvent(String styleName)
        {
            // Only lookups through an open view can resolve a named style.
            if (currentView != null)
            {
                return currentView.Gobj_GetObjectStyleEvent(styleName);
            }
            // A new Style has no setters, so callers get an unstyled default instead of null when
            // no view is open.
            return new Style();
        }
    }
}
