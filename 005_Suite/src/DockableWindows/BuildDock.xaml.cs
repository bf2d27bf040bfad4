using Kernel;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using System.Windows.Threading;

namespace Suite.DockableWindows
{
    public partial class BuildDock : DockableContent
    {
        #region ATTRIBUTES
        private OutputTabs.BuildWindow m_wndBuild;
        public RefreshWindowDelegate m_refreshWindowHandler;
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Constructor
        /// </summary>
        public BuildDock()
        {
            m_wndBuild = new OutputTabs.BuildWindow();
            InitializeComponent();
            // Callers refresh the build window through this delegate without holding the window
            // itself.
            m_refreshWindowHandler = new RefreshWindowDelegate(m_wndBuild.RefreshWindow);
            // gridBuild exists only after InitializeComponent, so the build window is added here
            // rather than before it.
            gridBuild.Children.Add(m_wndBuild);
        }

        /// <summary>
        /// Clear the build output
        /// </summary>
        public void ClearOutput()
        {
            // Calls the handler-shaped method with no sender or event arguments.
            m_wndBuild.ClearBuildOutput(null, null);
        }

        /// <summary>
        /// Obtains a value indicating if the build output contains errors, warning or messages to show
        /// </summary>
        public bool HasItemsToShow()
        {
            return m_wndBuild.HasItemsToShow();
        }
        #endregion
    }
}
