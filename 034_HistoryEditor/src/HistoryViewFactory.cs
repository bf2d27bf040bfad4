/*
 * Builds the editor view for a history document by creating a HistoryDock, passing the document to
 * its CreateView, then filling its HistoryView, and returns the dock. ViewType reports
 * HistoryView.
 */
using Editors;

namespace HistoryEditor
{
    public class HistoryViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(ref IDocument doc)
        {
            var dock = new DockableContent.HistoryDock();
            dock.CreateView(doc as HistoryDocument);
            dock.HistoryView.FillView(doc as HistoryDocument);
            return dock;
        }

        #endregion

        #region IViewFactory Properties

        public System.Type ViewType
        {
            get { return typeof (HistoryView); }
        }

        #endregion
    }
}
