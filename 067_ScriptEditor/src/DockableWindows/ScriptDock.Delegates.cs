namespace ScriptEditor.DockableWindows
{
    public partial class ScriptDock
    {
        /// <summary>
        /// Of GotFocusEvent: the script view of the pane that was selected.
        /// </summary>
        public delegate void GotFocusHandler(SView view);
    }
}
