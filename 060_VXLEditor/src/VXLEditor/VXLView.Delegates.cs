namespace VXLEditor
{
    public partial class VXLView
    {
        /// <summary>
        /// The view asks for its document's properties to be shown (SelectDocPropertiesEvent, which VXLDock relays).
        /// </summary>
        public delegate void SelectDocPropertiesHandler();
    }
}
