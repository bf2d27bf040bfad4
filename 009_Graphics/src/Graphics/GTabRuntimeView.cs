using System;
using System.Windows.Controls;
using Editors;

namespace Graphics
{
    /// <summary>
    /// The runtime view of a screen shown inside a tab of a GTab (the content of the tab's ScrollViewer):
    /// declared nowhere in the first commit. Written here with what the core's script base
    /// (ScriptAbstracGObject) calls: the screen it shows and its release; the tab slice adds the rest its
    /// callers use (ScriptGTabWindow, GTab, the graphics engine).
    /// </summary>
    public partial class GTabRuntimeView : UserControl, IDisposable
    {
        private bool disposed;

        /// <summary>
        /// The screen shown in the tab.
        /// </summary>
        public IDocument Document { get; set; }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Content = null;
            Document = null;
            GC.SuppressFinalize(this);
        }
    }
}
