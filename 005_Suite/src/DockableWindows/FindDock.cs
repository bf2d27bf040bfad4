using AvalonDock;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of OutputTabs' FindWindow (written from Main's calls, as BuildDock holds the BuildWindow).
    /// </summary>
    public class FindDock : DockableContent
    {
        #region ATTRIBUTES
        private OutputTabs.FindWindow m_wndFind;
        public RefreshWindowDelegate m_refreshWindowHandler;
        #endregion

        #region PUBLIC METHODS
        public FindDock()
        {
            m_wndFind = new OutputTabs.FindWindow();
            m_refreshWindowHandler = new RefreshWindowDelegate(m_wndFind.RefreshWindow);
            Content = m_wndFind;
        }

        public void ClearFind()
        {
            m_wndFind.ClearFind();
        }

        public bool HasItemsToShow()
        {
            return m_wndFind.HasItemsToShow();
        }
        #endregion
    }
}
