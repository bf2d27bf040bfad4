/*
 * Handles WPF events from runtime screen views for the graphics manager. A scroll viewer's load
 * handler detaches itself and runs pending engine actions. ProcessGraphicObjects walks a view's
 * document, descending into tabs and group screens, to refresh group box borders. The closing
 * handler either keeps a cached screen alive by cancelling its close or closes the windows it
 * owns. The view-changed handler records the active runtime view on the engine, which it casts to
 * GEngine.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers.Utils;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        /// <summary>
        /// Unsubscribing makes the handler act only on the first load of each scroll viewer;
        /// pending actions still run even when sender is not a ScrollViewer.
        /// </summary>
        private static void OnScrollViewerLoaded(object sender, RoutedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.Loaded -= OnScrollViewerLoaded;
            }
            GEngineHelper.ExecutePendingActions();
        }

        /// <summary>
        /// Sender must be a GRuntimeView or GTabRuntimeView with a GDocument, or nothing happens.
        /// Nested content is handled by recursion: a ScrollViewer's content is passed back in as
        /// the sender, so descent continues only when that content is itself one of those view
        /// types.
        /// </summary>
        private void ProcessGraphicObjects(object sender)
        {
            GDocument document = null;

            if (sender is GRuntimeView)
                document = (sender as GRuntimeView).Document as GDocument;
            else if (sender is GTabRuntimeView)
                document = (sender as GTabRuntimeView).Document as GDocument;

            if (document == null)
                return;

            foreach (var docObj in document.Items)
            {
                if (docObj is GGroupbox)
                {
                    ((GGroupbox) docObj).UpdateBorders();
                }
                else if (docObj is GTab)
                {
                    // Tab objects whose component is not a TabControl are skipped, along with
                    // their nested screens.
                    var tabControl = ((GTab) docObj).Component as TabControl;
                    if (tabControl == null)
                        continue;

                    foreach (var tt in tabControl.Items)
                    {
                        if (((TabItem) tt).Content is ScrollViewer)
                            ProcessGraphicObjects(((ScrollViewer)((TabItem)tt).Content).Content);
                    }
                }
                else if (docObj is GGroupScreen)
                {
                    // Only group screens whose content is a ScrollViewer are descended into.
                    var contentControl = ((GGroupScreen) docObj).ContentControl;
                    if (contentControl.Content is ScrollViewer)
                        ProcessGraphicObjects(((ScrollViewer) contentControl.Content).Content);
                }
            }
        }

        /// <summary>
        /// With document caching enabled, the window is reset to its initial values and kept by
        /// cancelling the close. Otherwise its owned windows are closed. Any exception is
        /// swallowed, so the close then goes ahead uncancelled.
        /// </summary>
        private void OnRuntimeViewClosing(object sender, CancelEventArgs e)
        {
            try
            {
                var window = sender as GRuntimeView;
                if (window != null)
                {
                    var document = window.Document as GDocument;
                    if (document != null)
                    {
                        if (document.Cache.IsEnable.Value)
                        {
                            // Focus is moved off any focused control onto the window and its
                            // content before initial values are restored.
                            System.Windows.Input.Keyboard.ClearFocus();
                            window.Focus();
                            var content = window.Content as FrameworkElement;
                            if (content != null)
                                content.Focus();
                            window.SetWindowInitValues();
                            document.SetObjectsInitValues();
                            window.IsCached = true;

                            // Only the first item matching the cached delegate receives the close
                            // notification.
                            var viewElement = document.Items.FirstOrDefault(DelegateCache.Instance.MatchesExactTypeB) as GViewElement;
                            if (viewElement != null)
                                viewElement.GRuntimeView_OnClose();

                            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Graphics,
                                string.Format(StringTable.GraphicsManager_ScreenClosed, document.Name,
                                NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress,
                                Program.RemotePort));

                            // Returns activation and focus to the owner because this window stays
                            // alive but is hidden from use.
                            if (window.Owner != null)
                            {
                                window.Owner.Activate();
                                window.Owner.Focus();
                            }
                            e.Cancel = true;
                        }
                        else if (window.OwnedWindows != null)
                        {
                            foreach (Window ownedWindow in window.OwnedWindows)
                            {
                                // Each owned window is detached from this window before it is
                                // closed.
                                ownedWindow.Owner = null;
                                ownedWindow.Close();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only GRuntimeView senders update the engine's actual view. The assignment is skipped
        /// when that view is already current.
        /// </summary>
        private void OnActualViewChanged(object sender, RoutedEventArgs e)
        {
            if (sender is GRuntimeView && ((GEngine) engine).actualView != sender as GRuntimeView)
                ((GEngine) engine).actualView = sender as GRuntimeView;
        }
    }
}
