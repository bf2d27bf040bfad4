namespace HistoryEditor.DockableContent
{
    public partial class HistoryDock
    {
        /// <summary>
        /// The history view of a dock got the focus (GotFocusEvent).
        /// </summary>
        public delegate void GotFocusHandler(HistoryView view);
    }
}
