using System;
using Editors;

using RuleBasedSystemEditor.DockableWindows;

namespace RuleBasedSystemEditor
{
    public class RBSViewFactory : IViewFactory
    {
        #region Functions

            //--------------
            public IView Create(ref IDocument doc)
            {
                // Create the dockable window
                RBSDock rbsDock = new RBSDock();

                // Create the view for the dockable window
                RBSView rbsView = new RBSView(doc as RBSDocument);

                // Attach the view to the dockable window
                rbsDock.SetContent(rbsView);

                // Return the dockable window
                return rbsDock;
            }
        #endregion

        #region Properties

            //--------------
            public Type ViewType
            {
                // Reports the inner view type, although Create returns the RBSDock that wraps it.
                get { return typeof(RBSView); }
            }
        #endregion
    }
}
