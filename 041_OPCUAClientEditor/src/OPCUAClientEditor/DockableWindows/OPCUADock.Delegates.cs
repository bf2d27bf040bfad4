namespace OPCUAClientEditor.DockableWindows
{
    /// <summary>
    /// The handler of the dock's GotFocusEvent, which its file raises with the view and declares
    /// nowhere (the OPC DA client dock declares its twin).
    /// </summary>
    public partial class OPCUADock
    {
        public delegate void GotFocusHandler(OPCUAView oView);
    }
}
