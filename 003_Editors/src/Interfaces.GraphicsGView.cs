using System;
using System.Collections.Generic;

namespace Editors
{
    // Members of the editor interfaces that the screen designer (009 GView) calls through them (the grid step
    // of the screen, its logical objects for the script view and the object tree's icon); AbstractDocument and
    // AbstractEditor hold them.

    public partial interface IDocument
    {
        int GridSize { get; }

        IList<object> getLogicalObjects();
    }

    public partial interface IEditor
    {
        Uri DocumentIconUri { get; }
    }
}
