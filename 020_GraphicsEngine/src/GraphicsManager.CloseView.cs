/*
 * Tears down a runtime view that is being closed. It returns early unless the closing window is a
 * GRuntimeView in the manager's LoadedViews list. Otherwise it unhooks the view's document from
 * the engine, removes the view from that list, chooses a new active view, detaches the manager's
 * window handlers and disposes the view. The other loaded views carry a true Tag while this runs,
 * and it is reset to null near the end. An InvalidOperationException thrown at any step is
 * swallowed, and the steps after it are skipped.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics;
using Graphics.Objects;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        private sealed partial class DispatchState
        {
            internal void CloseView()
            {
                try
                {
                    // Check the type of the closed window.
                    GRuntimeView? closingView = ClosingView as GRuntimeView;
                    // Windows of any other type return here and leave all manager state unchanged.
                    if (closingView is null)
                    {
                        return;
                    }

                    // A view missing from LoadedViews returns here, so its teardown and Dispose
                    // are not run a second time.
                    if (!Manager.LoadedViews.Contains(closingView))
                    {
                        return;
                    }

                    foreach (GRuntimeView view in Manager.LoadedViews)
                    {
                        if (view != closingView)
                        {
                            // Flags every other loaded view for the duration of the teardown. The
                            // loop near the end clears these flags.
                            view.Tag = true;
                        }
                    }

                    GDocument? closedDocument = closingView.Document as GDocument;

                    if (ClosingView is GRuntimeView gruntimeView)
                    {
                        GEngine? graphicsEngine = engine as GEngine;

                        // Graphics engine loaded?
                        if (graphicsEngine is not null)
                        {
                            // The engine-specific cleanup below runs only when engine is a
                            // GEngine.
                            graphicsEngine.CleanOpenedScreens(closedDocument);

                            // Unsubscribe for all items.
                            foreach (GTab tab in closedDocument.Items.Where(DelegateCache.Instance.IsTabFive))
                            {
                                // Tabs are passed to UpdateGTabItems with false flags and an empty
                                // string before the manager disposes them.
                                UpdateGTabItems(tab, engine, false, "", false);
                                Manager.DisposeGTab(tab);
                            }

                            // Tabs nested one level inside user objects get the same treatment as
                            // top-level tabs.
                            foreach (GUserObject userObject in closedDocument.Items.Where(DelegateCache.Instance.IsUserObjectThree))
                            {
                                foreach (GTab tab in userObject.Children.Where(DelegateCache.Instance.IsTabSix))
                                {
                                    UpdateGTabItems(tab, engine, false, "", false);
                                    Manager.DisposeGTab(tab);
                                }
                            }

                            // Remove the graphical configuration.
                            graphicsEngine.RemoveGraphicsConfig(gruntimeView);
                        }
                    }

                    // The removal runs under a lock on the list itself, so it is serialized with
                    // any other code that locks LoadedViews.
                    lock (Manager.LoadedViews)
                    {
                        Manager.LoadedViews.Remove(closingView);
                    }

                    // Activating the owner window hands focus back to it after this view goes
                    // away.
                    if (closingView.Owner != null)
                    {
                        closingView.Owner.Activate();
                    }

                    closedDocument?.SubscribeObjects(engine, false);

                    var multiTagViewers = closedDocument.Items.Where(DelegateCache.Instance.IsTagViewerFive).ToList();
                    foreach (IGraphicObject tagViewer in multiTagViewers)
                    {
                        ((GEngine)engine).UnhookUpdateMTVDynamic(tagViewer as MultiTagViewer);
                    }

                    closedDocument?.Subscribe(engine, false);

                    // Only the first item that matches the exact-type predicate receives the close
                    // notification, and only if it is a GViewElement.
                    if (closedDocument.Items.FirstOrDefault(DelegateCache.Instance.MatchesExactTypeE) is GViewElement mainView)
                    {
                        mainView.GRuntimeView_OnClose();
                    }

                    // The log entry records the document name, the local machine name, the local
                    // IP address and the remote port.
                    RuntimeLogger.Log(MessageSeverity.INF, RuntimeSource.GRAPHICS, string.Format(StringTable.GraphicsManager_ScreenClosed, closedDocument?.Name, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));

                    if (Manager.activeView == ClosingView)
                    {
                        // With views A, B and C loaded and active A closing, B becomes the active
                        // view. When no views remain, the active view becomes null.
                        if (Manager.LoadedViews.Count == 0)
                        {
                            Manager.activeView = null;
                        }
                        else
                        {
                            // If there are other free views one of them is set as active view.
                            Manager.activeView = Manager.LoadedViews.ElementAt(0);
                        }
                    }

                    // The closed view is already out of the list, so only the views flagged
                    // earlier are cleared here.
                    foreach (GRuntimeView view in Manager.LoadedViews)
                    {
                        view.Tag = null;
                    }

                    // Detaching these handlers before Dispose means the disposed window no longer
                    // holds the manager's handlers.
                    closingView.Closed -= Manager.OnViewClosed;
                    closingView.Closing -= Manager.OnRuntimeViewClosing;
                    closingView.Loaded -= Manager.OnViewLoaded;

                    // Dispose the window.
                    closingView.Dispose();
                }
                catch (InvalidOperationException) { }
            }
        }
    }
}
