/*
 * Opens runtime screen windows in one of two ways: it revives a window held in the window cache,
 * or it loads the screen's document from the graphics folder and wraps it in a new GRuntimeView.
 * OpenGraphicView drives the work. It subscribes the document and its objects to the shared
 * engine, runs ApplyToGraphicObjects on each top-level item, and queues on-open actions through
 * GEngineHelper before calling ExecutePendingActions. It then wires window events and records the
 * window in LoadedViews. InitializeGraphicObject walks groups and tab containers to reset the
 * initial values of nested tab documents. ApplyGroupScreen resolves a group-screen selection to a
 * target screen and opens it, and the visibility and loaded handlers finish work that must wait
 * until a window appears.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Exceptions;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Utils;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        #region Helpers

        /// <summary>
        /// Recursively resets initial values for tab documents found anywhere under n. Branches are
        /// checked in the order GTab, GUserObject, GGrouping, and each returns, so an object
        /// matching several casts is handled only by the first. A GTab resets each tab page's
        /// document with SetObjectsInitValues, the other two only recurse into their children, and
        /// any other object is ignored.
        /// </summary>
        private static void InitializeGraphicObject(object n)
        {
            GUserObject undo = n as GUserObject;
            GGrouping grouping = n as GGrouping;
            GTab tabView = n as GTab;
            if (tabView != null)
            {
                if (tabView.m_oTab != null)
                {
                    // Each tab item is expected to hold a ScrollViewer wrapping a GTabRuntimeView;
                    // items of any other shape are skipped rather than stopping the loop.
                    foreach (TabItem item in tabView.m_oTab.Items)
                    {
                        ScrollViewer viewer = item.Content as ScrollViewer;
                        if (viewer == null)
                            continue;
                        GTabRuntimeView actualTabViewer = viewer.Content as GTabRuntimeView;
                        if (actualTabViewer == null)
                            continue;
                        GDocument actualDoc = actualTabViewer.Document;
                        if (actualDoc != null)
                            actualDoc.SetObjectsInitValues();
                    }
                }
                return;
            }

            if (undo != null)
            {
                foreach (  IGraphicObject gChild in undo.Children)
                    InitializeGraphicObject(gChild);
                return;
            }

            if (grouping != null)
            {
                foreach(  IGraphicObject gChild in grouping.Children)
                    InitializeGraphicObject(gChild);
                return;
            }
        }

        /// <summary>
        /// Event handler where sender is the GGroupScreen and e is the document that holds it. The
        /// target screen comes first from the selected screen's logical expression, which is
        /// executed to refresh Expression. Otherwise it comes from the initial screen list when an
        /// entry other than index 0 is chosen, and an empty result does nothing.
        /// </summary>
        static void ApplyGroupScreen(object sender, object e)
        {
            GGroupScreen combo = (GGroupScreen)sender;
            string expression = null;
            string path = string.Empty;
            GDocument curDoc = (GDocument)e;

            // While a document is being pre-cached, selections in it never switch screens.
            if (curDoc.IsCaching)
                return;

            if (combo.SelectedScreen.LogicalExpr != null && !string.IsNullOrEmpty(combo.SelectedScreen.Expr))
            {
                combo.SelectedScreen.LogicalExpr.Execute(null);
                expression = combo.SelectedScreen.Expression;
            }

            if (string.IsNullOrEmpty(expression) && combo.InitialScreenList.SelectedIndex != 0)
                expression = combo.InitialScreenList.SelectedValue;

            if (string.IsNullOrEmpty(expression))
                return;

            path = Paths.GetDocumentFullNameFromPath(curDoc.Path, curDoc.Editor.Path, curDoc.Editor.Extention);
            string filePath = string.Empty;
            // When CanSetScreen refuses the expression, the cross-reference grid is shown with the
            // filePath it reported, and no screen is opened.
            if (!GGroupScreen.CanSetScreen(expression, path, curDoc, ref filePath))
            {
                combo.SetCrossReferenceGrid(expression, filePath);
                return;
            }

            GEngine.openGraphicInScreen(combo, expression);
            WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();
        }

        /// <summary>
        /// Returns the window the caller should show, or null in these cases: empty name, missing
        /// file, a document that is not a GDocument, or a single-window screen that is already open
        /// and is activated instead. It also returns null on missing privilege, or when wResize
        /// applies and the window is shown here. With preCacheing the cache is not consulted,
        /// initial values are applied during setup, and no on-open action is queued.
        /// </summary>
        private GRuntimeView OpenGraphicView(
            string fileName, bool block, bool wResize, Dictionary<string, string> initialValues, bool standaloneWindow, bool preCacheing, GRuntimeView owner = null)
        {
            Cursor oActualCursor;
            
            oActualCursor = Mouse.OverrideCursor;
            // The wait cursor covers the whole call; the finally block restores the previous
            // override, even when it was null.
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                if (string.IsNullOrEmpty(fileName))
                    return null;

                GPropCache oCache = null;

                // When pre-caching, oCache stays null, so the window is neither taken from the
                // cache nor added to it later in this method.
                if (!preCacheing)
                {
                    oCache = CacheWindowsHelper.GetCachedWindowProperty(fileName);
                    if (oCache != null && oCache.IsEnable.Value)
                    {
                        GRuntimeView oCachedWindow = CacheWindowsHelper.GetCachedWindow(fileName);
                        if (oCachedWindow != null)
                        {
                            GEngine currentEngine = GetEngine as GEngine;
                            // Clearing IsCached and re-running the cache functions against the
                            // current active view revives the cached window. CenterOwner windows
                            // are re-centred on that view's current position and size.
                            oCachedWindow.IsCached = false;
                            oCachedWindow.InitializeCacheFunctions(currentEngine?.actualView);
                            if (oCachedWindow.WindowStartupLocation == WindowStartupLocation.CenterOwner && currentEngine != null)
                            {
                                IGWindow ownerView = currentEngine.actualView;
                                if (ownerView != null)
                                    oCachedWindow.CenterWindowOnOwner(ownerView.Top, ownerView.Left, ownerView.Width, ownerView.Height);
                            }

                            GDocument oDoc1 = oCachedWindow.Document as GDocument;

                            if (oDoc1 != null)
                            {
                                // Tabs with caching enabled only reinitialise the document of
                                // their selected page. Every other item, including tabs without
                                // caching, goes through ApplyToGraphicObjects.
                                foreach (IGraphicObject oObject in oDoc1.Items)
                                {
                                    if (oObject is GTab)
                                    {
                                        GTab tabGraphic = (GTab)oObject;
                                        if (tabGraphic.Cache.IsEnable.Value)
                                        {
                                            if (tabGraphic.m_oTab != null)
                                            {
                                                ScrollViewer tabItem = tabGraphic.m_oTab.SelectedContent as ScrollViewer;
                                                if (tabItem != null && tabItem.Content is GTabRuntimeView)
                                                {
                                                    GDocument actualTabDocument = ((GTabRuntimeView)tabItem.Content).Document;
                                                    if (actualTabDocument != null)
                                                    {
                                                        actualTabDocument.InitializeCacheFunctions();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            ApplyToGraphicObjects(oObject, oDoc1);

                                    }
                                    else
                                        ApplyToGraphicObjects(oObject, oDoc1);
                                }

                                oDoc1.InitializeCacheFunctions();

                                oDoc1.SetInitialScreenTags(initialValues);

                                // Entry logic (InitOnWhile) on view elements is skipped when the
                                // document wants it only in the foreground and the foreground
                                // can't be confirmed. That happens when there is no engine, no
                                // active view or selected tab, or the selected tab is not
                                // foregrounded. Timers are started on the view elements in every
                                // case.
                                GEngineHelper.AddOnOpenActionToExecute(oDoc1.FullName, () =>
                                {
                                    GEngine gEngine = (GEngine)GetEngine;

                                    bool executeEntry = true;
                                    if (oDoc1.ExecuteEntryOnlyOnForeground && (gEngine == null || gEngine.actualView == null
                                        || ((GEngine)this.GetEngine).actualView.SelectedTab == null || !((GEngine)this.GetEngine).actualView.SelectedTab.IsForegroundedView))
                                        executeEntry = false;

                                    if (executeEntry)
                                        oDoc1.Items
                                            .Where(d => d is GViewElement)
                                            .Select(d => d as GViewElement)
                                            .ToList()
                                            .ForEach(v => v.InitOnWhile());

                                    oDoc1.Items
                                            .Where(d => d is GViewElement)
                                            .Select(d => d as GViewElement)
                                            .ToList()
                                            .ForEach(v => v.StartTimer());
                                });
                                WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();

                                oDoc1.ExecuteTemplatesAllOnTagChanged();
                            }

                            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.GraphicsManager, string.Format(StringTable.GraphicsManager_ScreenOpened,
                                fileName,
                                NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));

                            // The handler activates the revived window the first time it becomes
                            // visible and then detaches itself; the cached window returns here
                            // without reaching the loading path below.
                            oCachedWindow.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.OnViewVisibilityChanged);
                            return oCachedWindow;
                        }
                    }
                }
                // Screen files carry the .gra extension under the graphics path, while fileName is
                // given without it.
                string fullFilename = Paths.FormPath(Paths.GraphicsPath, fileName);
                if (!Paths.Exists(fullFilename + ".gra"))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsManager, string.Format(StringTable.MsgError_GraphicDoesntExist,
                        fileName, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));
                    return null;
                }

                GEditor tempEditor = new GEditor();
                IDocument doc = tempEditor.CreateDocument(fullFilename);
                GDocument actualDocument = doc as GDocument;
                if (actualDocument == null)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.GraphicsManager, string.Format(StringTable.MsgError_GraphicDoesntExist,
                            fileName, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));

                    return null;
                }

                // For single-window screens, a loaded view whose document resolves to exactly
                // fileName is activated, and null is returned so no second copy opens.
                if(actualDocument.SingleWindow)
                {
                    GEditor aBufferEditor = new GEditor();
                    foreach (GRuntimeView actView in LoadedViews)
                    {
                        string aFilePath = Paths.GetDocumentFullNameFromPath(actView.Document.Path, aBufferEditor.Path, aBufferEditor.Extention);
                        if (aFilePath == fileName)
                        {
                            actView.Activate();
                            return null;
                        }
                    }
                }

                GRuntimeView newWindow = new GRuntimeView(actualDocument);

                // IsCaching stays set during setup, so ApplyGroupScreen ignores selections until
                // SetObjectsInitValues has run.
                if (preCacheing)
                    actualDocument.IsCaching = true;

                actualDocument.Subscribe(GraphicsManager.engine, true);
                if (LanguageHelper.IsLanguageEnabled)
                    newWindow.Title = LanguageHelper.GetLanguageValue(actualDocument.Title.Expression);
                else
                    newWindow.Title = actualDocument.Title.Expression;

                
                // MultiTagViewer items are hooked for dynamic updates before the document's
                // objects are subscribed to the engine.
                foreach (IGraphicObject o in actualDocument.Items.Where(d => d is MultiTagViewer).ToList())
                    ((GEngine)GraphicsManager.engine).HookUpdateMTVDynamic(o as MultiTagViewer);
                actualDocument.SubscribeObjects(GraphicsManager.engine, true);
                
                foreach (IGraphicObject o in actualDocument.Items)
                {
                    ApplyToGraphicObjects(o, actualDocument);

                    // In a normal open, InitializeGraphicObject runs only for GTab items with
                    // caching enabled. For example, a plain GGrouping is skipped, while a cached
                    // GTab is reset. When pre-caching, every item runs it.
                    if (!preCacheing && !((o is GTab tabGraphic) && tabGraphic.Cache.IsEnable.Value))
                        continue;
                    InitializeGraphicObject(o);
                }

                if (preCacheing)
                {
                    actualDocument.SetObjectsInitValues();
                    actualDocument.IsCaching = false;
                }

                // Initial tag values are applied in both paths. Only a normal open queues the
                // on-open action, which calls InitOnWhile on the first view element and then
                // OnOpenGraphic.
                actualDocument.SetInitialScreenTags(initialValues);
                if(!preCacheing)
                    GEngineHelper.AddOnOpenActionToExecute(actualDocument.FullName, () =>  
                    {
                        (actualDocument.Items.FirstOrDefault(d => d is GViewElement) as GViewElement)?.InitOnWhile();
                        actualDocument.OnOpenGraphic();
                    });
                WPFHelpers.Utils.GEngineHelper.ExecutePendingActions();

                Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                {
                }, DispatcherPriority.Send);

                if (ProjectSettingsHandler.KioskMode && Program.IsRuntime)  
                    RegisterKioskViews();

                // Standalone windows get no owner. A blocking open, or any open while no active
                // view exists, makes the new window activeView instead of giving it an owner.
                // Otherwise the explicit owner, or else the engine's active view, owns it unless
                // that view is closing. When the engine or its view is missing, the owner is
                // cleared.
                if (standaloneWindow)
                {
                    newWindow.Owner = null;
                }
                else
                {
                    if (block || this.activeView == null)
                        this.activeView = newWindow;
                    else
                    {
                        GEngine ownerEngine = GetEngine as GEngine;
                        if (ownerEngine != null && ownerEngine.actualView != null)
                        {
                            if (!ownerEngine.actualView.IsClosing)
                            {
                                if (owner != null)
                                    newWindow.Owner = owner;
                                else if (ownerEngine.actualView != null)
                                    newWindow.Owner = ((GEngine)GetEngine).actualView;
                            }
                        }
                        else
                            newWindow.Owner = null;
                    }
                }

                // Closing, closed and focus events tie the window back to the manager, so it can
                // track the active view and react when windows close.
                newWindow.Closed += new EventHandler(this.OnViewClosed);
                newWindow.Closing += new System.ComponentModel.CancelEventHandler(this.OnRuntimeViewClosing);
                newWindow.GotFocus += new RoutedEventHandler(this.OnActualViewChanged);
                newWindow.PreviewGotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnActualViewChanged);
                
                // The window is added to LoadedViews while holding a lock on that same list.
                lock (LoadedViews)
                {
                    LoadedViews.Add(newWindow);
                }


                if (!preCacheing)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.GraphicsManager, string.Format(StringTable.GraphicsManager_ScreenOpened,
                                fileName,
                                NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Program.RemotePort));
                }
                // Only a screen whose cache property was found enabled during the lookup has its
                // new window stored, for reuse on the next open of the same fileName.
                if (oCache != null && oCache.IsEnable.Value)
                {
                    CacheWindowsHelper.AddCachedWindow(fileName, newWindow);
                }

                // With wResize on a subscribed document, the window is shown here and OnViewLoaded
                // processes its objects once loading finishes. Returning null tells the caller not
                // to show it a second time.
                if (wResize && actualDocument.IsSubscribed)
                {
                    newWindow.Loaded += new RoutedEventHandler(this.OnViewLoaded);
                    newWindow.ShowWindow();
                    return null;
                }
                return newWindow;
            }
            catch (InsufficientPrivilegeException)
            {
                return null;
            }
            finally
            {
                Mouse.OverrideCursor = oActualCursor;
            }
        }
        /// <summary>
        /// Handler that runs once: it activates the window the first time it becomes visible, then
        /// unsubscribes. Removal with a new delegate works because delegates for the same method
        /// and target compare equal.
        /// </summary>
        private void OnViewVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GRuntimeView actualView = sender as GRuntimeView;

            if (actualView != null)
            {

                if(actualView.Visibility == Visibility.Visible)
                {
                    actualView.Activate();
                    actualView.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(this.OnViewVisibilityChanged);
                }
            }
        }

        /// <summary>
        /// Processes the window's graphic objects only after it has loaded; it is attached only on
        /// the wResize path of OpenGraphicView.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            this.ProcessGraphicObjects(sender);
        }
        #endregion
    }
}
