using System.Windows;
using System.Windows.Input;

namespace Editors.Controls
{
    /// <summary>
    /// Answers the window that holds the given element (the studio's main window answers for the
    /// docked and floating panes).
    /// </summary>
    public delegate Window GetCurrentWindowHandler(object window);

    /// <summary>
    /// Opens the browsers of the communication editors for a cell of their tags grid: the studio
    /// registers how the owner window is found, the editors ask for an address.
    /// </summary>
    public static partial class Communication
    {
        private static event GetCurrentWindowHandler GetCurrentWindowEvent;

        public static void RegisterOnGetCurrentWindow(GetCurrentWindowHandler handler)
        {
            GetCurrentWindowEvent -= handler;
            GetCurrentWindowEvent += handler;
        }

        /// <summary>
        /// Shows the OPC UA browser on the server, starting at currentItem, owned by the window
        /// that has the keyboard focus. Returns the node chosen with OK, or currentItem when the
        /// browser is cancelled.
        /// </summary>
        public static string BrowseOpcUA(string serverName, string currentItem, string docName, bool isAnonymous, string username, string password, string securityMode, string securityPolicy)
        {
            OPCUABrowser browser = new OPCUABrowser(serverName, currentItem, docName, isAnonymous, username, password, securityMode, securityPolicy);

            Window owner = GetCurrentWindowEvent?.Invoke(Keyboard.FocusedElement) ?? Application.Current?.MainWindow;
            if (owner != null && owner != browser)
            {
                browser.Owner = owner;
                browser.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            return browser.ShowDialog() == true ? browser.SelectedNode : currentItem;
        }
    }
}
