namespace DriverEditor
{
    public partial class DriverView
    {
        /// <summary>
        /// Raised when the view is clicked, so its dock shows the document's properties.
        /// </summary>
        public delegate void SelectDocPropertiesHandler();

        /// <summary>
        /// The open driver views are to reload their grids (RefreshEvent).
        /// </summary>
        public delegate void Refresh();
    }
}
