using AvalonDock;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of OutputTabs' OutputWindow (written from Main's calls, as BuildDock holds the BuildWindow).
    /// </summary>
    public class OutputDock : DockableContent
    {
        #region ATTRIBUTES
        private OutputTabs.OutputWindow m_wndOutput;
        public RefreshWindowDelegate m_refreshWindowHandler;
        #endregion

        #region PUBLIC METHODS
        public OutputDock()
        {
            m_wndOutput = new OutputTabs.OutputWindow();
            m_refreshWindowHandler = new RefreshWindowDelegate(m_wndOutput.RefreshWindow);
            Content = m_wndOutput;
        }

        public void ClearOutput()
        {
            m_wndOutput.ClearOutput();
        }

        public bool HasItemsToShow()
        {
            return m_wndOutput.HasItemsToShow();
        }
        #endregion
    }
}
