/*
 * A dockable pane that creates one log window as its content and forwards clearing, the has-items
 * check and project changes to it. m_refreshWindowHandler is a delegate bound to that same
 * window's RefreshWindow, so callers can refresh the log without reaching the window itself.
 */
using AvalonDock;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of OutputTabs' LogWindow (written from Main's calls, as BuildDock holds the BuildWindow).
    /// </summary>
    public class LogDock : DockableContent
    {
        #region ATTRIBUTES
        private OutputTabs.LogWindow m_wndLog;
        public RefreshWindowDelegate m_refreshWindowHandler;
        #endregion

        #region PUBLIC METHODS
        public LogDock()
        {
            m_wndLog = new OutputTabs.LogWindow();
            m_refreshWindowHandler = new RefreshWindowDelegate(m_wndLog.RefreshWindow);
            Content = m_wndLog;
        }

        public void ClearLog()
        {
            m_wndLog.ClearLog();
        }

        public bool HasItemsToShow()
        {
            return m_wndLog.HasItemsToShow();
        }

        public void ProjectChanged()
        {
            m_wndLog.ProjectChanged();
        }
        #endregion
    }
}
