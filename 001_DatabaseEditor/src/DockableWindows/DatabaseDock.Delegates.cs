namespace DatabaseEditor.DockableWindows
{
    public partial class DatabaseDock
    {
        /// <summary>
        /// Raised with the dock's view when the dock is selected.
        /// </summary>
        public delegate void GotFocusHandler(DBView oView);
    }
}
