namespace HistoryEditor
{
    public partial class HistoryDocument
    {
        /// <summary>
        /// Fills a view from the document (FillViewEvent, raised after the document changed outside the view).
        /// </summary>
        public delegate void FillView(HistoryDocument doc);
    }
}
