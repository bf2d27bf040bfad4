namespace OPCHDAClientEditor.DockableWindows
{
    public partial class OPCHDADock
    {
        /// <summary>
        /// A dock took the focus; oView is its view.
        /// </summary>
        public delegate void GotFocusHandler(OPCHDAView oView);
    }
}
